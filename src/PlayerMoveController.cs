/*
 * Moves a player one grid tile at a time, either on free tiles or standing on top of movable
 * pieces, and mirrors each state change into Animator parameters. Displace turns an input vector
 * into a one-tile step along its dominant axis, then walks, jumps up onto a piece, crosses between
 * pieces or jumps down, depending on shouldGoOnTop and isOnTop. Standing on a piece goes through
 * targetPiece, which parents the player to that piece, subscribes to its destruction and registers
 * this controller as the piece's controllerOnTop. OnTargetReached runs after each step and either
 * continues a slide or keeps the walk animation going while input is still held.
 */
using UnityEngine;
using System.Collections;
using Rewired;

public class PlayerMoveController : MoveController
{
	public NextTileMarker nextTileMarker = null;
	public LayerMask piecesLayerMask = 0;

	/// <summary>
	/// The MoveController of targetPiece; it is set and cleared together with mTargetPiece in the
	/// targetPiece setter.
	/// </summary>
	protected MoveController targetController = null;
	protected Piece mTargetPiece = null;
	protected bool mIsOnTop = false;
	/// <summary>
	/// The first other PlayerMoveController found in Start, used so that two players never target
	/// the same piece.
	/// </summary>
	protected PlayerMoveController otherPlayer = null;

	/// <summary>
	/// Animator parameter hashes, computed once and shared by all instances.
	/// </summary>
	public static int hashedBool_Walking = Animator.StringToHash("B_Walking");
	public static int hashedBool_Dragging = Animator.StringToHash("B_Dragging");
	public static int hashedBool_Pushing = Animator.StringToHash("B_Pushing");
	public static int hashedBool_OverTiles = Animator.StringToHash("B_OverTiles");
	public static int hashedTrigger_Falling = Animator.StringToHash("TR_Falling");
	public static int hashedTrigger_Jumping = Animator.StringToHash("TR_Jumping");

	/// <summary>
	/// Combined with isOnTheAir in shouldGoOnTop.
	/// </summary>
	protected bool mShouldGoOnTop = false;

	protected Animator animator = null;
	protected LookAtPosition lookAtPosition = null;

	[HideInInspector]
	public UserInput userInput = null;
	public AudioSource audio = null;
	public AudioClip hitReceivedClip = null;
	public AudioClip recoverClip = null; //Used when the piece has recovered from the hit
	public float shakeOnHit = 0.15f;

	/// <summary>
	/// Null unless the player is on top or should go on top. Otherwise it casts a 2-unit ray down
	/// from one unit above the player, covering one unit above to one unit below, and returns the
	/// Piece that owns the first collider hit on piecesLayerMask.
	/// </summary>
	public Piece pieceBelow
	{
		get
		{
			if (!isOnTop && !shouldGoOnTop)
				return null;

			RaycastHit hit;

			if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 2.0f, piecesLayerMask.value))
			{
				return hit.collider.GetComponentInParent<Piece>();
			}
			return null;
		}
	}
	public Piece targetPiece
	{
		get
		{
			return mTargetPiece;
		}
		// The order matters: unparent first, then detach from the old piece, clearing its
		// controllerOnTop only while it still points to this player, then attach to the new piece
		// and aim targetPosition at its itemParent.
		set
		{
			if (mTargetPiece == value)
				return;

			transform.parent = null;

			if (mTargetPiece != null)
			{
				mTargetPiece.destroyListeners -= OnPieceDestroyed;
				if (targetController.controllerOnTop == this)
					targetController.controllerOnTop = null;
				targetController = null;
			}
			
			mTargetPiece = value;
			
			if (mTargetPiece != null)
			{
				mTargetPiece.destroyListeners += OnPieceDestroyed;
				transform.parent = mTargetPiece.transform;
				targetPosition = mTargetPiece.itemParent.transform.position;
				targetController = mTargetPiece.GetComponent<MoveController>();
				if (targetController != null)
				{
					targetController.controllerOnTop = this;
				}
			}
		}
	}
	/// <summary>
	/// While on top, the tile is that of the piece found below by raycast, or null if no piece is
	/// hit.
	/// </summary>
	public override PieceTile tile
	{
		get
		{
			if (!isOnTop)
				return base.tile;
			
			if (pieceBelow != null)
				return pieceBelow.tile;
			else
				return null;
		}
	}
	public override MoveController pushed
	{
		get
		{
			return base.pushed;
		}
		// Keeps the Pushing animator bool in step with whether anything is being pushed.
		protected set
		{
			base.pushed = value;
			isPushing = value != null;
		}
	}
	public override bool stillMoving
	{
		get
		{
			return base.stillMoving;
		}
		// Refreshes the Walking bool from mStillMoving after the base setter has run.
		protected set
		{
			base.stillMoving = value;
			animator.SetBool(hashedBool_Walking, mStillMoving);
		}
	}
	public bool isPushing
	{
		set
		{
			animator.SetBool(hashedBool_Pushing, value);
		}
	}
	/// <summary>
	/// Has no effect without a LookAtPosition. When true and a pusher exists, the player faces the
	/// pusher; otherwise the look target is cleared.
	/// </summary>
	public bool isDragging
	{
		set
		{
			if (lookAtPosition == null)
				return;
			if (value && pusher != null)
			{
				lookAtPosition.targetTransform = pusher.transform;
			}
			else
			{
				lookAtPosition.targetTransform = null;
			}
		}
	}
	public bool isOnTop
	{
		get
		{
			return mIsOnTop;
		}
		// The OverTiles bool is written only when the value actually changes.
		set
		{
			if (mIsOnTop == value)
				return;
			mIsOnTop = value;
			animator.SetBool(hashedBool_OverTiles, mIsOnTop);
		}
	}
	public bool shouldGoOnTop
	{
		get
		{
			// Also true while isOnTheAir, so a player falling after JumpDown still counts as
			// wanting to be on top.
			return mShouldGoOnTop || isOnTheAir;
		}
		set
		{
			mShouldGoOnTop = value;
		}
	}
	protected override void Awake()
	{
		// The property setters call animator directly, so a missing Animator is reported here.
		animator = GetComponentInChildren<Animator>();
		if (animator == null)
			Debug.LogError("AnimatorController not found in " + name);

		base.Awake();
		lookAtPosition = GetComponent<LookAtPosition>();
	}
	/// <summary>
	/// With more than two players, only the first other one found is tracked. The player is then
	/// placed on a random free corner of the panel, and the static and instance move listeners are
	/// told with false as the second argument.
	/// </summary>
	void Start()
	{
		PlayerMoveController[] players  = FindObjectsOfType<PlayerMoveController>();

		for(int i = 0; i < players.Length; ++i)
		{
			if (players[i] != this)
			{
				otherPlayer = players[i];
				break;
			}
		}

		if (panel == null)
		{
			panel = FindObjectOfType<PiecesPanel>();
		}

		if (panel != null)
		{
			PieceTile [] freeCorners = panel.GetFreeCorners();
			if (freeCorners.Length > 0)
			{
				PieceTile freeTile = freeCorners[Random.Range(0, freeCorners.Length)];
				targetTile = freeTile;
				transform.position = targetTile.transform.position;
				if (MoveController.moveListeners != null)
				{
					MoveController.moveListeners(this, false);
				}
				if (instanceMoveListeners != null)
				{
					instanceMoveListeners(this, false);
				}
			}
		}
	}

	protected override void OnDestroy()
	{
		// Clearing targetPiece unsubscribes from the piece's destruction and releases its
		// controllerOnTop before base cleanup.
		targetPiece = null;
		base.OnDestroy();
	}
	/// <summary>
	/// Refuses input while a step is still running, and without a LookAtPosition it defers entirely
	/// to the base class.
	/// </summary>
	public override bool Displace (Vector3 delta, MoveController pusher_)
	{
		if (stillMoving)
			return false;
		
		int x = 0;
		int y = 0;

		if (lookAtPosition != null)
		{
			lookAtPosition.target = transform.position + delta;

			// faceDir is zero when delta matches the current forward. Example: forward (0,0,1) and
			// delta (1,0,0) give (-1,0,1) with sqrMagnitude 2, so a piece within one unit makes
			// the player only turn toward it and not move.
			Vector3 faceDir = transform.forward - delta;
			RaycastHit hit;
			if (faceDir != Vector3.zero &&faceDir.sqrMagnitude > 0.1f && Physics.Raycast(transform.position, delta, out hit, 1.0f, piecesLayerMask.value))
			{
				lookAtPosition.targetTransform = hit.transform;
				return false;
			}
		}
		else
		{
			return base.Displace(delta, pusher_);
		}

		if (!canBeMoved)
			return false;
		
		// Only the dominant axis is kept, and ties go to z. Example: delta (0.7,0,-0.3) gives x =
		// 1 and y = 0.
		if (Mathf.Abs(delta.x) > Mathf.Abs(delta.z))
		{
			x = delta.x < 0.0f ? -1 : delta.x > 0.0f ? 1 : 0;
		}
		else
		{
			y = delta.z < 0.0f ? -1 : delta.z > 0.0f ? 1 : 0;
		}

		PieceTile nextTile = panel.GetTileFromPosition(tile, x, y);
		if (nextTile == null)
		{
			return false;
		}
		MoveController controllerNext = panel.ControllerAt(nextTile);
		
		
		// Decision table: on a piece, step to an empty tile by jumping down or onto a climbable
		// piece. From free space, climb if possible, otherwise walk only into an empty tile.
		if (shouldGoOnTop) //Should be on piece
		{
			if (isOnTop) //Is on piece
			{
				if (controllerNext == null) //There's nothing on the next piece
				{
					nextTileMarker.ChangeTile(nextTile, false);
					return JumpDown(nextTile, controllerNext, x, y, pusher_);
				}
				else if (controllerNext.canHaveObjectsOnTop)
				{
					nextTileMarker.ChangeTile(nextTile, true);
					return MoveOnTop(controllerNext, x, y, pusher_);
				}
				else
				{
					nextTileMarker.ErrorTile(nextTile, true);
					return false;
				}
			}
			else //Is on free space
			{
				// JumpUp fails both on an empty tile and on a piece that cannot carry objects; the
				// two cases are told apart below.
				bool result = JumpUp(controllerNext, x, y, pusher_);
				if (result)
				{
					nextTileMarker.ChangeTile(nextTile, true);
					return result;
				}

				if (controllerNext == null)
				{
					bool resultDisplace = TryToDisplace(x, y, pusher_);
					if (resultDisplace)
					{
						nextTileMarker.ChangeTile(nextTile, false);
					}
					else
					{
						nextTileMarker.ErrorTile(nextTile, false);
					}

					return resultDisplace;
				}
				else
				{
					nextTileMarker.ErrorTile(nextTile, true);
					return false;
				}
			}
		}
		else //Should be free
		{
			if (isOnTop) //Is on piece
			{
				// JumpDown also falls back to MoveOnTop when the ground move fails.
				return JumpDown(nextTile, controllerNext, x, y, pusher_);
			}
			else //Is on free
			{
				bool result = TryToDisplace(x, y, pusher_);

				if(result)
					nextTileMarker.ChangeTile(nextTile, false);
				else
					nextTileMarker.ErrorTile(nextTile, false);

				// Clears Walking explicitly so a blocked step does not keep the walk animation
				// running.
				if (!result && animator != null)
				{
					animator.SetBool(hashedBool_Walking, false);
				}
				return result;
			}
		}
	}
	/// <summary>
	/// The player never reports itself as pinched.
	/// </summary>
	protected override bool Pinched(MoveController otherController)
	{
		return false;
	}
	/// <summary>
	/// Succeeds only if MoveOnTop does; it then swaps walking for the jump trigger and marks the
	/// player as on top.
	/// </summary>
	protected bool JumpUp(MoveController controllerNext, int x, int y, MoveController pusher_)
	{
		bool result = MoveOnTop(controllerNext, x, y, pusher_);
		if (result)
		{
			animator.SetBool(hashedBool_Walking, false);
			animator.SetTrigger(hashedTrigger_Jumping);
			isOnTop = true;
		}
		return result;
	}
	/// <summary>
	/// Rejects empty tiles, pieces that cannot carry objects (marking the error tile only for the
	/// latter) and pieces the other player is already targeting. On success targetTile is cleared,
	/// so movement follows targetPiece, whose setter has aimed targetPosition at the piece.
	/// </summary>
	protected bool MoveOnTop(MoveController controllerNext, int x, int y, MoveController pusher_)
	{
		if (controllerNext == null || !controllerNext.canHaveObjectsOnTop)
		{
			if (controllerNext != null && !controllerNext.canHaveObjectsOnTop)
				nextTileMarker.ErrorTile(controllerNext.tile, true);
			return false;
		}
		Piece playerPiece = controllerNext.GetComponent<Piece>();

		if (OtherPlayerWillOccupy(playerPiece))
			return false;

		targetTile = null;
		targetPiece = playerPiece;
		stillMoving = true;
		nextTileMarker.ChangeTile(controllerNext.tile, true);
		return true;
	}

	/// <summary>
	/// When the step off the piece succeeds, the player detaches, becomes airborne and plays the
	/// fall, and ResetOnTheAir ends the airborne state after moveTime.
	/// </summary>
	protected bool JumpDown(PieceTile nextTile, MoveController controllerNext, int x, int y, MoveController pusher_)
	{
		bool result = TryToDisplace(x, y, pusher_);
		if (result)
		{
			targetPiece = null;
			targetTile = targetTile;
			isOnTop = false;
			isOnTheAir = true;
			stillMoving = true;
			animator.SetTrigger(hashedTrigger_Falling);
			animator.SetBool(hashedBool_Walking, false);
			StartCoroutine(ResetOnTheAir(moveTime));
			
			nextTileMarker.ChangeTile(nextTile, false);
			return result;
		}
		else
		{
			return  MoveOnTop(controllerNext, x, y, pusher_);
		}
	}
	/// <summary>
	/// Waits moveTime and clears isOnTheAir only if the player has not landed on top of a piece in
	/// the meantime.
	/// </summary>
	IEnumerator ResetOnTheAir(float moveTime_)
	{
		yield return new WaitForSeconds(moveTime);
		if (isOnTheAir && !isOnTop)
			isOnTheAir = false;
	}

	protected bool OtherPlayerWillOccupy(Piece playerPiece)
	{
		if (playerPiece == null || otherPlayer == null)
			return false;

		return otherPlayer.targetPiece == playerPiece;
	}
	/// <summary>
	/// Any existing tile counts as valid.
	/// </summary>
	protected override bool TileIsValidToGo(PieceTile tile_)
	{
		return tile_ != null;
	}
	/// <summary>
	/// Snaps to the target and ends the step. A slide retries the same direction and keeps sliding
	/// only while that Displace succeeds.
	/// </summary>
	protected	override void OnTargetReached (Vector3 directionToMove, Vector3 targetPosition)
	{
		transform.position = targetPosition;
		stillMoving = false;
		if (shouldSlide)
		{
			shouldSlide = Displace (directionToMove, pusher);
		}
		else if (userInput != null) //Still holding the button
		{
			// While a direction is held, the next tile is checked the same way as in Displace, and
			// Walking is set back to true, after stillMoving = false cleared it, only when that
			// tile is free or holds this player.
			Directions directionToDisplace = DirectionUtilities.VectorToDirectionStrict(userInput.directionalInput);
			if (directionToDisplace != Directions.None)
			{
				int x = 0;
				int y = 0;
				Vector3 directionVector = directionToDisplace.DirectionToVector();
				if (Mathf.Abs (directionVector.x) > Mathf.Abs (directionVector.z))
				{
					x = directionVector.x < 0.0f ? -1 : directionVector.x > 0.0f ? 1 : 0;
				}
				else
				{
					y = directionVector.z < 0.0f ? -1 : directionVector.z > 0.0f ? 1 : 0;
				}
				PieceTile nextTile = panel.GetTileFromPosition(tile, x, y);
				if (nextTile == null)
				{
					return;
				}
				MoveController controller = panel.ControllerAt(nextTile);
				bool shouldMove = false;
				if (controller == null || controller == this)
					shouldMove = TileIsValidToGo(nextTile);

				if (shouldMove)
				{
					animator.SetBool (hashedBool_Walking, true);
				}
				// Re-running the pushed setter refreshes the Pushing bool.
				pushed = pushed;
			}
			else
			{
				pushed = null;
				animator.SetBool(hashedBool_Dragging, false);
			}
		}
	}

	/// <summary>
	/// Adds an ObjectDropper if none exists (or reuses the existing one) to drop the player onto
	/// the destroyed piece's tile. targetPiece is cleared only if the destroyed piece is the
	/// current target.
	/// </summary>
	protected void OnPieceDestroyed(Piece piece_)
	{
		ObjectDropper objectDropper = NGUITools.AddMissingComponent<ObjectDropper>(gameObject);

		objectDropper.enabled = true;
		objectDropper.targetTile = piece_.tile;
		objectDropper.StartFalling();
		isOnTop = false;
		if (piece_ == targetPiece)
			targetPiece = null;
	}

	/// <summary>
	/// Respawns on a random free corner when one exists and resets every movement flag. The recover
	/// clip plays right after the hit clip, and only if a hit clip is set.
	/// </summary>
	public override void ObjectFellOnTop(Transform objectFalling)
	{
		PieceTile[] freeCorners = panel.GetFreeCorners();
		if (freeCorners.Length > 0)
		{
			PieceTile freeTile = freeCorners[Random.Range(0, freeCorners.Length)];
			transform.position = freeTile.transform.position;
			targetTile = freeTile;
			stillMoving = !stillMoving;
			stillMoving = false;
		}
		shouldSlide = false;
		shouldGoOnTop = false;
		isOnTop = false;
		isOnTheAir = false;
		targetPiece = null;
		if (audio != null && hitReceivedClip != null)
		{
			audio.PlayOneShot(hitReceivedClip);
			if (recoverClip != null)
				audio.PlayOneShot(recoverClip);
		}
		Shake.StartCameraShake(shakeOnHit);
	}
}
