/*
 * Passes while the player's move controller is moving and the player is dragging or standing on
 * top, as the enabled checks allow.
 */
using UnityEngine;
using UI.Panels;

public class ConditionPlayerInteraction : ICondition 
{
	public PlayerActionManager	player;
	public bool					checkDrag = true;
	public bool					checkJump = true;
	
	protected PlayerMoveController	moveController;
	
	public override void InitializeCondition()
	{
		if(player != null)
		{
			moveController = player.playerMoveController;
		}
		else
		{
			// Without an assigned player, the first player found is used and remembered.
			PlayerActionManager[] players = PlayerActionManager.GetPlayers();
			if(players.Length >= 1)
			{
				player = players[0];
				moveController = players[0].playerMoveController;
			}
		}
	}
	
	public override bool Test()
	{
		// Nothing counts unless the controller is still moving.
		if(moveController == null || player == null || !moveController.stillMoving)
			return false;
		
		bool test = false;
		if(checkDrag)
		{
			// A drag counts when dragging is enabled and the root pusher is some other controller.
			test |= (player.dragEnabled && moveController.rootPusher != moveController);
		}
		if(checkJump)
		{
			test |= (moveController.isOnTop);
		}
		
		return test;
	}
}
