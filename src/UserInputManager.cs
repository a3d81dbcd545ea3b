/*
 * Keeps a static registry of UserInput components and switches them as a group. Awake sets the
 * instance and spawns the Rewired input manager prefab if Rewired is not ready. Start points
 * DEFAULT_UI_PLAYER_ID at the Rewired system player and listens for pause. Inputs add themselves
 * in their Start and remove themselves in OnDestroy. The manager moves them between UI and
 * gameplay mode, looks them up by ID or most recent use, enables or disables them and refreshes
 * their controller maps. Static helpers choose which joystick a Rewired player can use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Rewired;

public class UserInputManager : MonoBehaviour
{
	public const string CONTROLLER_TYPE_PREFIX = "CTYPE_";

	public Rewired.InputManager inputManagerPrefab;

	/// <summary>
	/// Static, so its value outlives instances; Start replaces the default 1 with the system
	/// player's id when Rewired is ready.
	/// </summary>
	public static int DEFAULT_UI_PLAYER_ID = 1;
	public List<UserInput> inputs = new List<UserInput>();
	/// <summary>
	/// Builds a new array on each read, so callers get a snapshot that later subscriptions don't
	/// change.
	/// </summary>
	public UserInput[] inputsArray
	{
		get
		{
			return inputs.ToArray();
		}
	}

	protected static UserInputManager mInstance;
	public static UserInputManager instance
	{
		get
		{
			return mInstance;
		}
	}

	void Awake()
	{
		// The last instance to run Awake overwrites the static reference.
		mInstance = this;
		if (!ReInput.isReady)
		{
			GameObjectUtils.Instantiate(inputManagerPrefab.gameObject);
		}
	}

	void Start()
	{
		if (ReInput.isReady)
		{
			// ASSING SYSTEM PLAYER AS DEFAULT UI INDEX
			DEFAULT_UI_PLAYER_ID = ReInput.players.SystemPlayer.id;
		}

		// LISTEN TO THE PAUSE ACTION IN ORDER TO UNLOAD USER INPUTS
		PauseInGame.listeners += OnGamePaused;
	}

	void OnDestroy()
	{
		// Clears the static only when it still points here, so destroying an older instance
		// doesn't erase a newer one.
		if (mInstance == this )
		{
			mInstance = null;
		}

		PauseInGame.listeners -= OnGamePaused;
	}

	/// <summary>
	/// Duplicates are ignored, so each input appears at most once.
	/// </summary>
	public void SubscribeUserInput(UserInput input)
	{
		if (inputs.Contains(input))
		{
			return;
		}
		inputs.Add(input);
	}

	public void UnsubscribeUserInput(UserInput input)
	{
		if (!inputs.Contains(input))
		{
			return;
		}
		inputs.Remove(input);
	}

	public void UnsubscribeAllUserInputsForPlayer(int playerID)
	{
		for (int i = 0; i < inputs.Count; ++i)
		{
			if (inputs[i].playerID == playerID)
			{
				inputs.RemoveAt(i);
				// Stepping back after RemoveAt keeps the next item, which has shifted into slot i,
				// from being skipped: with IDs [2, 2, 3] and playerID 2, both 2s are removed.
				--i;
			}
		}
	}

	/// <summary>
	/// true puts every input in gameplay mode; false puts every input in UI mode.
	/// </summary>
	public void LoadUIControls(bool unloadInstead)
	{
		int limit = inputs.Count;
		for (int i = 0; i < limit; ++i )
		{
			inputs[i].useUIControls = !unloadInstead;
		}
	}

	public UserInput UserInputForID(int playerID, bool useForMenus = false)
	{
		// Every input is switched to the requested mode first, so one lookup changes all inputs.
		// The test uses useUIControls, which is always true for forceUIOnly inputs, so those
		// inputs match only when useForMenus is true.
		LoadUIControls(!useForMenus);

		int limit = inputs.Count;
		for (int i = 0; i < limit; ++i)
		{
			UserInput inp = inputs[i];
			if (inp.playerID == playerID && inp.useUIControls == useForMenus)
			{
				return inp;
			}
		}
		return null;
	}

	public UserInput LastInputUsed()
	{
		if (inputs.Count == 0)
		{
			return null;
		}

		// Starts from the lowest playerID, the first one on ties, then moves to any input with a
		// later lastKeyInputTime; if no input has been pressed yet, the lowest-ID input is
		// returned.
		UserInput last = inputs[0];
		int limit = inputs.Count;

		for (int j = 1; j < limit; ++j)
		{
			if (last.playerID > inputs[j].playerID)
			{
				last = inputs[j];
			}
		}

		for (int j = 0; j < limit; ++j)
		{
			if (last.lastKeyInputTime < inputs[j].lastKeyInputTime)
			{
				last = inputs[j];
			}
		}

		return last;
	}

	public UserInput DefaultUIUserInput()
	{
		return UserInputForID(DEFAULT_UI_PLAYER_ID, true);
	}

	/// <summary>
	/// Pausing puts every input on UI controls, and unpausing returns them to gameplay controls.
	/// </summary>
	protected void OnGamePaused(bool paused)
	{
		int limit = inputs.Count;
		for (int i = 0; i < limit; ++i)
		{
			UserInput inp = inputs[i];
			inp.useUIControls = paused;
		}
	}

	public void EnableUserInputs(bool uiInputs = false)
	{
		int limit = inputs.Count;
		for (int i = 0; i < limit; ++i)
		{
			UserInput inp = inputs[i];

			// Only inputs whose current mode equals uiInputs are touched; forceUIOnly inputs count
			// as UI.
			if (inp.useUIControls == uiInputs)
			{
				inp.enabled = true;
			}
		}
	}

	public void DisableUserInputs(bool uiInputs = false)
	{
		int limit = inputs.Count;
		for(int i = 0; i < limit; ++i)
		{
			UserInput inp = inputs[i];

			if (inp.useUIControls == uiInputs)
			{
				inp.enabled = false;
			}
		}
	}

	public void UpdateInputsStatus()
	{
		int limit = inputs.Count;
		for (int i = 0; i < limit; ++i)
		{
			UserInput inp = inputs[i];
			inp.UpdateControllerStatus();
		}
	}

	/// <summary>
	/// Returns, in order of preference, a joystick already assigned to the player, else the first
	/// joystick that is unassigned or held only by the system player, else -1.
	/// </summary>
	public static int AvailableControllerIdForPlayer(Player player)
	{
		if (player == null)
		{
			return -1;
		}

		Controller[] joysticks = ReInput.controllers.GetControllers(ControllerType.Joystick);
		if (joysticks == null)
		{
			return -1;
		}

		int freeJoy = -1;
		for (int i = 0; i < joysticks.Length; ++i)
		{
			Controller j = joysticks[i];
			// An assigned joystick returns at once, even if a free one was found earlier in the
			// array.
			if (ReInput.controllers.IsControllerAssignedToPlayer(j.type, j.id, player.id))
			{
				return j.id;
			}
			else
			if(freeJoy == -1)
			{
				if (!ReInput.controllers.IsControllerAssigned(j.type, j.id))
				{
					freeJoy = j.id;
				}
				else
				if (IsControllerAssignedToSystemPlayerOnly(j))
				{
					freeJoy = j.id;
				}
			}
		}
		return freeJoy;
	}

	/// <summary>
	/// True only when the system player holds the controller and no player from GetPlayers(false)
	/// has it assigned; null gives false.
	/// </summary>
	public static bool IsControllerAssignedToSystemPlayerOnly(Controller controller)
	{
		if (controller == null)
		{
			return false;
		}

		Player sys = ReInput.players.GetSystemPlayer();
		IList<Player> players = ReInput.players.GetPlayers(false);

		if (!sys.controllers.ContainsController(controller))
		{
			return false;
		}

		for (int i = 0; i < players.Count; ++i)
		{
			Player p = players[i];
			if (ReInput.controllers.IsControllerAssignedToPlayer(controller.type, controller.id, p.id))
			{
				return false;
			}
		}
		return true;
	}
}
