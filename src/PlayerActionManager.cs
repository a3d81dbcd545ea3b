/*
 * Turns one player's input into walking, pushing and dragging on a panel grid. The playerID setter
 * binds the matching UserInput's key and joystick events and hands that input to the
 * PlayerMoveController. Start wires the controller to the panel, spawns the next-tile marker and
 * then reapplies the ID, so binding happens once the controller is set. Joystick directions become
 * Move calls on either the player's own controller or, while dragging, the object behind it; a
 * static list holds every live player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerActionManager : MonoBehaviour
{
	public delegate void OnPlayerJoined(PlayerActionManager player);
	public delegate void PowerUpEvent(PlayerActionManager player, PowerUp powerUp);

	public static int hashedBool_Dragging = Animator.StringToHash("B_Dragging");
	public static int hashedBool_Pushing = Animator.StringToHash("B_Pushing");

	protected static List<PlayerActionManager> players = new List<PlayerActionManager>();

	protected Animator animator;

	[SerializeField, HideInInspector]
	protected int mPlayerID;
	public int playerID
	{
		get { return mPlayerID; }
		set
		{
			// Unsubscribing from the old input first keeps events for a previous ID from reaching
			// this player.
			if (userInput != null)
			{
				userInput.joystickListeners -= OnJoystickEvent;
				userInput.keyListeners -= OnKeyEvent;
			}

			mPlayerID = value;
			// Without a UserInputManager the previous input reference is kept, though its events
			// were just unsubscribed.
			if (UserInputManager.instance != null)
			{
				userInput = UserInputManager.instance.UserInputForID(mPlayerID);
				if (userInput != null)
				{
					userInput.joystickListeners += OnJoystickEvent;
					userInput.keyListeners += OnKeyEvent;
				}
				if (moveController != null)
				{ 
					moveController.userInput = userInput;
				}
			}
		}
	}

	protected bool mDragEnabled;
	public bool dragEnabled
	{
		// Dragging reads as off while the player stands on top of something, whatever the key
		// state.
		get { return mDragEnabled && !moveController.isOnTop; }
		set { mDragEnabled = value; }
	}

	protected Directions mFacingDirection;
	public Directions facingDirection
	{
		get { return mFacingDirection; }
		set { mFacingDirection = value; }
	}

	protected UserInput userInput;
	public PiecesPanel panel;

	[SerializeField]
	protected PlayerMoveController moveController;
	public PlayerMoveController playerMoveController
	{
		get { return moveController; }
	}

	public GameObject NextTileMarkerPrefab;

    [HideInInspector]
	public bool invertControls;

	protected PowerUp mPowerUp;
	public PowerUp powerUp
	{
		get { return mPowerUp; }
		set
		{
			// Reassigning the same power-up does nothing; a different one releases the old one
			// before listeners hear of the change.
			if (mPowerUp == value)
			{
				return;
			}

			if (mPowerUp != null)
			{
				mPowerUp.ReleaseFromPlayer();
			}

			mPowerUp = value;
			if (powerUpChanged != null)
			{
				powerUpChanged(this, mPowerUp);
			}
		}
	}
	public PowerUpEvent powerUpChanged;

	public static OnPlayerJoined joinListeners;

	public LayerMask draggableLayerMask;

	public static PlayerActionManager[] GetPlayers()
	{
		return players.ToArray();
	}

	void Awake()
	{ 
		animator = GetComponentInChildren<Animator>();
		if (animator == null)
		{
			Debug.LogError("AnimatorController not found in " + name);
		}
		
		players.Add(this);
	}
	
	void Start()
	{
		if (moveController == null)
		{
			moveController = GetComponent<PlayerMoveController>();
		}
		moveController.panel = panel;

		GameObject marker = Instantiate(NextTileMarkerPrefab);
		marker.transform.position = gameObject.transform.position;
		moveController.nextTileMarker = marker.GetComponent<NextTileMarker>();
		moveController.nextTileMarker.Initialize(panel);

		playerID = mPlayerID;

		if (joinListeners != null)
		{
			joinListeners(this);
		}
	}

	void OnDestroy()
	{
		// Setting -1 runs the setter, which unsubscribes from the current input's events.
		playerID = -1;
		players.Remove(this);
	}

	protected virtual void OnKeyEvent(ActionKeys actionKey, KeyState keyState, float downTime)
	{
		switch (actionKey)
		{
			case ActionKeys.Drag:
				// Drag and Jump act while held: any key state other than Up keeps them on.
				dragEnabled = (keyState != KeyState.Up);
				break;

			case ActionKeys.Jump:
				moveController.shouldGoOnTop = (keyState != KeyState.Up);
				break;

			case ActionKeys.Use:
				if (keyState == KeyState.Down && powerUp != null)
				{
					powerUp.Use();
				}
				break;

			default:
				break;
		}
	}

	protected virtual void OnJoystickEvent(Directions direction, Vector3 rawDirection, bool uiMove)
	{
		if (direction == Directions.None || uiMove)
		{
			return;
		}

		if (invertControls)
		{
			direction = DirectionUtilities.GetOpposite(direction);
		}

		MoveController controller = moveController;
		if (dragEnabled)
		{
			// Dragging takes the object on the side opposite the movement, found by a one-tile
			// raycast in that direction.
			Directions faceDirection = DirectionUtilities.GetOpposite(direction);
			MoveController nextController = null;
			// This assignment turns dragging off when nothing draggable is there, so the move
			// falls back to a plain push of the player.
			if (dragEnabled = CanDrag(faceDirection, out nextController))
			{
				controller = nextController;
				if (controller == null)
				{
					controller = moveController;
					dragEnabled = false;
				}
			}
		}

		bool moved = Move(controller, direction, dragEnabled);

		if (moved)
		{
			animator.SetBool(hashedBool_Dragging, dragEnabled);
		}
	}

	public UserInput GetUserInputForUI()
	{
		if (UserInputManager.instance == null)
		{
			return null;
		}

		return UserInputManager.instance.UserInputForID(playerID, true);
	}

	public MoveController GetMoveControllerFaced(Directions faceDirection)
	{
		MoveController controller = null;

		Vector3 direction = DirectionUtilities.DirectionToVector(faceDirection);
		// The ray starts a quarter unit above the player and reaches one tile width, hitting only
		// draggableLayerMask colliders.
		Ray ray = new Ray(transform.position + Vector3.up * 0.25f, direction);
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, panel.tileSize.x, draggableLayerMask))
		{
			controller = hitInfo.collider.GetComponent<MoveController>();
		}

		return controller;
	}

	public bool Move(MoveController controller, Directions direction, bool dragInstead = false)
	{
		bool moved = false;

		if (controller == null) {
			return moved;
		}

		if (dragInstead) {
			// When dragging, the tile next to the player in the move direction must be empty;
			// otherwise the marker flags that tile and nothing moves.
			if (panel.ControllerAt(panel.GetTileFromPosition(moveController.tile, direction)) != null)
			{
				moveController.nextTileMarker.ErrorTile(panel.GetTileFromPosition(moveController.tile, direction));
				return false;
			}

        	// The dragged controller is displaced as its own mover, while a plain move passes the
        	// player's controller as the mover.
        	moved = controller.Displace(DirectionUtilities.DirectionToVector(direction), controller);

        	if (moved) {
                playerMoveController.isDragging = true;
                // The marker moves to the tile one step from the dragged object in the move
                // direction.
                moveController.nextTileMarker.ChangeTile(panel.GetTileFromPosition(controller.tile, direction));
        	}
		} else {
            moved = controller.Displace(DirectionUtilities.DirectionToVector(direction), moveController);
            if (moved)
            {
                playerMoveController.isDragging = false;
            }
		}

		return moved;
    }

    public bool Push(Directions direction) {
		return Move(moveController, direction);
	}

	protected bool CanDrag(Directions faceDirection, out MoveController controllerInFront)
	{
		controllerInFront = null;

		// No drag is possible while on top, airborne or mid-move, or when the faced object is
		// missing or cannot be dragged.
		if (moveController.isOnTop || moveController.isOnTheAir || moveController.stillMoving)
		{
			return false;
		}

		controllerInFront = GetMoveControllerFaced(faceDirection);
		if (controllerInFront == null || !controllerInFront.canBeDragged)
		{
			return false;	
		}

		return true;
	}

	public IEnumerator MoveContinuos(float increment, Directions direction)
	{
		// Moves once by direction times increment times frame time, and then the coroutine ends.
		transform.Translate(DirectionUtilities.DirectionToVector(direction) * increment * Time.deltaTime);
		yield break;
	}
}
