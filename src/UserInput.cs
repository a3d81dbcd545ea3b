/*
 * Reads one Rewired player's input each frame and passes it on through delegates. The playerID
 * setter binds the Rewired player: the ID minus one, or the system player when forceUIOnly is set.
 * Start registers with UserInputManager and hooks controller connect and disconnect events. Update
 * reads either the UI axes or the gameplay axes, applies the dead zone, notifies joystickListeners
 * and then reports button states for the matching action list to keyListeners.
 * UpdateControllerStatus enables the controller maps that fit the stored keyboard or joystick
 * preference and whether a joystick is connected. It runs again whenever a relevant joystick
 * connects or disconnects.
 */
using UnityEngine;
using System.Collections.Generic;

using Rewired;

public class UserInput : MonoBehaviour 
{
	public const int INVALID_USER = -1;

	// PLAYER ID FOR THIS USER INPUT
	[HideInInspector]
	[SerializeField]
	protected int mPlayerID;
	/// <summary>
	/// Setting this rebinds player, normally to Rewired player mPlayerID - 1, so IDs here are one
	/// higher than Rewired's. With forceUIOnly the given value is ignored, and the system player
	/// and its id are stored instead.
	/// </summary>
	public int playerID
	{
		get
		{
			return mPlayerID;
		}
		set
		{
			if (forceUIOnly)
			{
				player = ReInput.players.SystemPlayer;
				mPlayerID = player.id;
				return;
			}

			mPlayerID = value;
			// If ReInput.players is null, the ID is stored but player keeps its previous binding.
			if (ReInput.players != null)
			{
				player = ReInput.players.GetPlayer(mPlayerID - 1);
			}
		}
	}
	protected Rewired.Player player;

	// INDICATES IF WILL USE UI INPUT BUTTONS OR NOT
	[HideInInspector]
	public bool mUseUIControls;
	/// <summary>
	/// forceUIOnly overrides the stored flag, so such an input reads as UI even after useUIControls
	/// is set to false.
	/// </summary>
	public bool useUIControls
	{
		get
		{
			return mUseUIControls || forceUIOnly;
		}

		set
		{
			mUseUIControls = value;
		}
	}

	public bool forceUIOnly = false;

	public float threshold = 0.1f;

	protected Vector3 mDirectionalInput = Vector3.zero;
	public Vector3 directionalInput
	{
		get
		{
			return mDirectionalInput;
		}
		protected set
		{
			mDirectionalInput = value;
		}
	}

	/// <summary>
	/// Actions polled each frame in gameplay mode and in UI mode; an empty array means no key
	/// events for that mode.
	/// </summary>
	public ActionKeys[] actions = new ActionKeys[0];
	public ActionKeys[] uiActions = new ActionKeys[0];
	protected float mLastKeyInputTime = 0;
	public float lastKeyInputTime
	{
		get
		{
			return mLastKeyInputTime;
		}
		protected set
		{
			mLastKeyInputTime = value;
		}
	}

	// GLOBAL LISTENERS
	public delegate void KeyListeners(ActionKeys actionKey, KeyState keyState, float downTime);
	public KeyListeners keyListeners;

	public delegate void JoystickListeners(Directions direction, Vector3 rawMovement, bool uimove);
	public JoystickListeners joystickListeners;
	/// <summary>
	/// Shared by all instances: an axis magnitude below it is treated as zero.
	/// </summary>
	public static float deadZone = 0.84f;
	public bool joystickDisconnected
	{
		get;
		protected set;
	}

	void Start()
	{
		// Reassigning the serialized ID runs the setter, which binds player before Update reads
		// it.
		playerID = playerID;
		// Starting as disconnected means UpdateControllerStatus switches to joystick maps only
		// when it finds a connected joystick, so a missing pad falls back to the keyboard.
		joystickDisconnected = true;
		UpdateControllerStatus();

		UserInputManager.instance.SubscribeUserInput(this);

		// Removing first keeps this instance from holding two subscriptions of the same handlers.
		ReInput.ControllerConnectedEvent -= OnControllerConnected;
		ReInput.ControllerPreDisconnectEvent -= OnControllerDisconnected;

		ReInput.ControllerConnectedEvent += OnControllerConnected;
		ReInput.ControllerPreDisconnectEvent += OnControllerDisconnected;
	}

	void OnDestroy()
	{
		if (UserInputManager.instance != null)
		{
			UserInputManager.instance.UnsubscribeUserInput(this);
		}

		ReInput.ControllerConnectedEvent -= OnControllerConnected;
		ReInput.ControllerPreDisconnectEvent -= OnControllerDisconnected;
	}
	
	void Update()
	{
		if (useUIControls)
		{
			directionalInput = new Vector3(player.GetAxis((int)ActionKeys.UIHorizontal),
			                               0,
			                               player.GetAxis((int)ActionKeys.UIVertical));
		}
		else
		{
			directionalInput = new Vector3(player.GetAxis((int)ActionKeys.PlayerHorizontal),
			                               0,
			                               player.GetAxis((int)ActionKeys.PlayerVertical));
		}

		// Each axis is cut separately: with deadZone 0.84, an input of (0.5, 0, 0.9) becomes (0,
		// 0, 0.9), so only near-full tilts count.
		if (Mathf.Abs(directionalInput.x) < deadZone)
		{
			directionalInput = new Vector3(0, 0, directionalInput.z);
		}
		if (Mathf.Abs(directionalInput.z) < deadZone)
		{
			directionalInput = new Vector3(directionalInput.x, 0, 0);
		}

		// mDirectionalInput is the backing field, so this reads the vector after the dead zone.
		Directions direction = DirectionUtilities.VectorToDirectionStrict(mDirectionalInput, 0f);

		if (joystickListeners != null)
		{
			joystickListeners(direction, directionalInput, useUIControls);
		}

		CheckInputs(useUIControls || forceUIOnly ? uiActions : actions);
	}

	/// <summary>
	/// These wrappers pass the enum value as the Rewired action ID, so ActionKeys values must match
	/// the action IDs.
	/// </summary>
	public bool GetButton(ActionKeys actionKey)
	{
		return player.GetButton( (int)actionKey );
	}

	public bool GetButtonUp(ActionKeys actionKey)
	{
		return player.GetButtonUp( (int)actionKey );
	}

	public bool GetButtonDown(ActionKeys actionKey)
	{
		return player.GetButtonDown((int)actionKey);
	}

	public float GetButtonTimePressed(ActionKeys actionKey)
	{
		return player.GetButtonTimePressed((int)actionKey);
	}

	private void CheckInputs(ActionKeys[] actions_)
	{
		for (int i = 0; i < actions_.Length; ++i )
		{
			// Without listeners nothing is polled, and lastKeyInputTime is not updated either.
			if (keyListeners == null)
			{
				return;
			}

			ActionKeys key_ = actions_[i];
			int actionID = (int)key_;
			// Each key reports only one state per frame, checked as Down, then held, then Up; a
			// held key reports how long it has been pressed, while Down and Up report 0.
			if (player.GetButtonDown(actionID))
			{
				// Every reported state refreshes lastKeyInputTime, which
				// UserInputManager.LastInputUsed compares across inputs.
				lastKeyInputTime = Time.time;
				keyListeners(key_, KeyState.Down, 0f);
			}
			else
			if (player.GetButton(actionID))
			{
				lastKeyInputTime = Time.time;
				keyListeners(key_, KeyState.Pressed, player.GetButtonTimePressed(actionID));
			}
			else
			if (player.GetButtonUp(actionID))
			{
				lastKeyInputTime = Time.time;
				keyListeners(key_, KeyState.Up, 0f);
			}
		}
	}

	public void UpdateControllerStatus()
	{
		// UI-only inputs take every joystick Rewired reports and return before any map is enabled
		// or disabled.
		if (forceUIOnly)
		{
			// ASSIGN ALL JOYSTICKS LEFT
			Joystick[] js = ReInput.controllers.GetJoysticks();
			if (js != null)
			{
				for (int i = 0; i < js.Length; ++i)
				{
					player.controllers.AddController<Joystick>(js[i].id, false);
				}
			}
			return;
		}

		// SEE IF THERE IS ANY PREFERENCE FOR THIS PLAYER
		int preferredType = PlayerPrefs.GetInt(UserInputManager.CONTROLLER_TYPE_PREFIX + player.id.ToString(), -1);

		// PREFERENCE 0 MEANS KEYBOARD, 1 OR NONE YET MEANS CONTROLLER...
		ControllerType prefTypeN = preferredType != 0 ? ControllerType.Joystick : ControllerType.Keyboard;
		// BUT IF NO JOYSTICK IS CONNECTED, THEN DEFAULT TYPE SHOULD BE THE KEYBOARD
		ControllerType myType = joystickDisconnected ? ControllerType.Keyboard : prefTypeN;

		// FOR EVERY CONTROLLER MAP ASSIGNED TO A PLAYER
		IEnumerator<ControllerMap> maps = player.controllers.maps.GetAllMaps().GetEnumerator();
		// Category 1 maps stay on, maps of myType are enabled and all other maps are disabled.
		while (maps.MoveNext())
		{
			ControllerMap map = maps.Current;
			if (map.categoryId == 1)
			{
				// ENABLE IF IS A UI USER
				map.enabled = true;
			}
			else if (map.controllerType == myType)
			{
				// IF TYPE IN MAP IS SAME AS PREFERENCE
				map.enabled = true;
			}
			else
			{
				// When a joystick is preferred but flagged disconnected, a map whose controller is
				// actually connected flips the state to joystick. joystickDisconnected is then
				// false, so this restart happens at most once per call.
				if (prefTypeN == ControllerType.Joystick && joystickDisconnected)
				{
					Controller c = ReInput.controllers.GetController(map.controllerType, map.controllerId);
					if (c != null && c.isConnected)
					{
						joystickDisconnected = false;
						myType = ControllerType.Joystick;
						// START OVER SO EVERY MAP IS CHECKED AGAIN WITH THE JOYSTICK TYPE
						maps = player.controllers.maps.GetAllMaps().GetEnumerator();
						// Continue skips disabling this map; on the fresh pass, keyboard maps
						// enabled before the flip are disabled.
						continue;
					}
				}
				// IF NOT, DISABLE IT
				map.enabled = false;
			}
		}

		// A preference is written only when none is stored. A player who starts with no pad
		// connected gets 0 (keyboard) saved, and from then on keeps keyboard maps even after a
		// joystick appears.
		if (preferredType == -1)
		{
			// WHEN WE REALIZE THE JOYSTICK IS CONNEDTED, SAVE IT FOR NEXT RUNS (AKA... UNTIL PLAYER DECIDES OTHER THING)
			preferredType = (myType == ControllerType.Joystick) ? 1 : 0;
			PlayerPrefs.SetInt(UserInputManager.CONTROLLER_TYPE_PREFIX + player.id.ToString(), preferredType);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Only joysticks matter here. A joystick counts when this input is UI-only or Rewired has it
	/// assigned to this input's player (playerID - 1), and the map state is then rebuilt.
	/// </summary>
	protected void OnControllerConnected(ControllerStatusChangedEventArgs args)
	{
		ControllerType type = args.controllerType;
		if (type != ControllerType.Joystick)
		{
			return;
		}

		int id = args.controllerId;
		if (forceUIOnly || ReInput.controllers.IsControllerAssignedToPlayer(type, id, playerID - 1))
		{
			joystickDisconnected = false;
			UpdateControllerStatus();
		}
	}

	/// <summary>
	/// Marking the joystick disconnected makes UpdateControllerStatus use keyboard maps, unless
	/// another joystick map's controller is still connected.
	/// </summary>
	protected void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
	{
		ControllerType type = args.controllerType;
		if (type != ControllerType.Joystick)
		{
			return;
		}

		int id = args.controllerId;
		if (forceUIOnly || ReInput.controllers.IsControllerAssignedToPlayer(type, id, playerID - 1))
		{
			joystickDisconnected = true;
			UpdateControllerStatus();
		}
	}
}
