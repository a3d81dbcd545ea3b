/*
 * Tracks moves of one MoveController, or of every piece and/or player controller in the scene.
 * With numberOfMoves of 1 or less, it passes while a tracked controller is moving with nothing on
 * top. With more, it counts completed moves through the static moveListeners event and passes once
 * the count is reached.
 */
using UnityEngine;
using UI.Panels;
using System.Collections.Generic;

public class ConditionControllerMoved : ICondition 
{
	public MoveController	moveController;
	public bool				useAllMoveControllers;
	public bool				usePlayers = false;
	public bool				usePieces = true;
	public int				numberOfMoves = 1;
	
	protected int			currentMoves;
	/// <summary>
	/// Pairs each tracked controller with its own count of finished moves. It is filled only when
	/// useAllMoveControllers is set.
	/// </summary>
	protected List< Pair<MoveController, int> > controllersToMoves = new List<Pair<MoveController, int>>();
	
	void OnDestroy()
	{
		MoveController.moveListeners -= OnControllerMoved;
	}
	
	public override void InitializeCondition()
	{
		if(useAllMoveControllers)
		{
			controllersToMoves.Clear();
			MoveController[] moveControllers = FindObjectsOfType<MoveController>();
			for(int i=0; i < moveControllers.Length; i++)
			{
				bool existsInList = false;
				// existsInList stops a controller that has both a Piece and a PlayerActionManager
				// from being added twice.
				if(usePieces && moveControllers[i].GetComponent<Piece>() != null)
				{
					controllersToMoves.Add( new Pair<MoveController, int>(moveControllers[i], 0) );
					existsInList = true;
				}
				if(!existsInList && usePlayers && moveControllers[i].GetComponent<PlayerActionManager>() != null)
				{
					controllersToMoves.Add( new Pair<MoveController, int>(moveControllers[i], 0) );
				}
			}
		}
		else if(moveController == null)
		{
			// With no assigned controller, the first player's move controller is used, if any
			// player exists.
			PlayerActionManager[] players = PlayerActionManager.GetPlayers();
			if(players.Length >= 1)
				moveController = players[0].playerMoveController;
		}
		
		currentMoves = 0;
		if(numberOfMoves > 1)
		{
			// Removing before adding stops repeated initialization from subscribing the handler
			// twice.
			MoveController.moveListeners -= OnControllerMoved;	
			MoveController.moveListeners += OnControllerMoved;	
		}
	}
	
	public override bool Test()
	{
		if(numberOfMoves <= 1)
		{
			if(useAllMoveControllers)
			{
				bool test=false;
				for(int i=0; i < controllersToMoves.Count && !test; i++)
				{
					MoveController moveController = controllersToMoves[i].First;
					test = moveController.stillMoving && moveController.controllerOnTop == null;
					if(test)
						return true;
				}
			}
			else if(moveController != null)
			{
				return moveController.stillMoving && moveController.controllerOnTop == null;
			}
		}
		else
		{
			if(useAllMoveControllers)
			{
				for(int i=0; i < controllersToMoves.Count; i++)
				{
					// Passes as soon as any single tracked controller reaches numberOfMoves. For
					// example, with 3 required, two pieces with 2 moves each do not pass.
					if( controllersToMoves[i].Second >= numberOfMoves )
						return true;
				}
			}
			else
				return currentMoves >= numberOfMoves;
		}
		
		return false;
	}
	
	public override void FinalizeCondition()
	{
		MoveController.moveListeners -= OnControllerMoved;	
	}
	
	protected void OnControllerMoved(MoveController controller, bool willMove)
	{
		// Notifications with willMove true are ignored, so only the call with willMove false
		// counts as a move.
		if(willMove)
			return;
		
		for(int i=0; i < controllersToMoves.Count; i++)
		{
			if(controllersToMoves[i].First == controller)
			{
				controllersToMoves[i].Second++;
				break;
			}
		}
		
		// The single tracked controller is counted apart from the list, which lets both modes
		// share this handler.
		if(moveController != null && moveController == controller)
			currentMoves++;
	}
}
