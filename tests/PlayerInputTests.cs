/*
 * Loads the level scene through LevelScene with its PieceCreator made idle, so only pieces placed
 * by a test exist. It then drives player 0 through InputHost axes and buttons, reading grid
 * positions back through the panel's tile lookup. The shared panel and player fields are set by
 * Load, so At, Place and the movement helpers only make sense after it. The tests cover walking,
 * pushing, dragging, climbing, the next-tile marker, power-up use, UserInput events, pause,
 * controller maps and the action triggerers.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Xunit;

public class PlayerInputTests
{
	public PlayerInputTests()
	{
		EngineHost.Reset();
	}

	/// <summary>
	/// Static and set by each Load. Until then they hold whatever an earlier test left.
	/// </summary>
	static PiecesPanel panel;
	static PlayerMoveController player;

	/// <summary>
	/// The callback edits the scene root as it loads. Searching with includeInactive finds the
	/// creator even on an inactive object. No starting pieces plus a 1000 s spawn gap keep the
	/// board empty, and extra runs after those changes. Two frames let the scene start.
	/// </summary>
	static void Load(System.Action<GameObject> extra = null)
	{
		LevelScene.Register(root =>
		{
			root.GetComponentsInChildren<PieceCreator>(true)[0].startingPieces = 0;
			root.GetComponentsInChildren<PieceCreator>(true)[0].timeBetweenBlocks = 1000f;
			extra?.Invoke(root);
		});
		Application.LoadLevel(LevelScene.Name);
		EngineHost.RunFrames(2);
		panel = Object.FindObjectOfType<PiecesPanel>();
		player = Object.FindObjectOfType<PlayerMoveController>();
	}

	/// <summary>
	/// The item is always Saw, since these tests only care where a piece is and what type it has.
	/// </summary>
	static Piece Place(int x, int y, Piece.PieceType type)
	{
		return Object.FindObjectOfType<PieceCreator>().CreatePieceAt(x, y, type, Piece.PieceItem.Saw);
	}

	/// <summary>
	/// One frame at full deflection starts a one-tile move, then the axes are released and the move
	/// gets time to finish. The default 0.3 s is enough for a single tile in these tests, while
	/// shorter waits catch a move part way.
	/// </summary>
	static void Step(int x, int y, float seconds = 0.3f)
	{
		InputHost.SetAxis(0, InputMappings.Horizontal, x);
		InputHost.SetAxis(0, InputMappings.Vertical, y);
		EngineHost.RunFrames(1);
		InputHost.SetAxis(0, InputMappings.Horizontal, 0);
		InputHost.SetAxis(0, InputMappings.Vertical, 0);
		EngineHost.RunSeconds(seconds);
	}

	/// <summary>
	/// The button keeps this state until the next call, and the frame lets UserInput read the
	/// change.
	/// </summary>
	static void Hold(ActionKeys key, bool down)
	{
		InputHost.SetButton(0, (int)key, down);
		EngineHost.RunFrames(1);
	}

	static (int, int) At(MonoBehaviour mb)
	{
		// Maps the object's world position to the tile under it and returns that tile's grid
		// coordinates.
		PieceTile tile = panel.GetTileAt(mb.transform.position);
		return (tile.x, tile.y);
	}

	// Pieces B, W at (3,1), (4,1); the player from its corner (6,0) walks up, then left twice, pushing the row.
	static (Piece, Piece) PushedRow()
	{
		Load();
		Piece b = Place(3, 1, Piece.PieceType.Brick), w = Place(4, 1, Piece.PieceType.Water);
		EngineHost.RunSeconds(2f);
		Assert.Equal((6, 0), At(player));
		Step(0, 1);
		// Traced from (6,0): up goes to (6,1), the first left goes to (5,1), and the second left
		// walks into (4,1), pushing W to (3,1) and B to (2,1).
		Step(-1, 0);
		Step(-1, 0);
		return (b, w);
	}

	[Fact]
	public void PlayerWalksTileToTilePushingARowAndMarkingTheNextTile()
	{
		List<bool> moves = new List<bool>();
		// moveListeners is static and hears every mover, so only this player's events are kept.
		// Each move adds true at its start and false at its end, so the last six entries cover the
		// three steps. The handler is removed afterwards so it cannot outlive the test.
		MoveController.MoveEvent listener = (controller, moving) => { if (controller == player) moves.Add(moving); };
		MoveController.moveListeners += listener;
		(Piece b, Piece w) = PushedRow();
		MoveController.moveListeners -= listener;
		NextTileMarker marker = player.nextTileMarker;

		Assert.Equal((4, 1), At(player));
		Assert.Same(panel.GetTileAt(4, 1), player.tile);
		Assert.Equal((2, 1), At(b));
		Assert.Equal((3, 1), At(w));
		// The panel's controller registry follows the pushed piece to its new tile.
		Assert.Same(w.GetComponent<MoveController>(), panel.ControllerAt(3, 1));
		Assert.Equal(new[] { true, false, true, false, true, false }, moves.GetRange(moves.Count - 6, 6).ToArray());
		// The marker sits 0.05 units above the tile the player last entered.
		Assert.Equal(panel.GetTileAt(4, 1).transform.position + new Vector3(0, 0.05f, 0), marker.transform.position);
	}

	[Fact]
	public void NextTileMarkerFadesOutOverItsWholeFadeoutTime()
	{
		Load();
		NextTileMarker marker = player.nextTileMarker;
		// Still shown 0.35 s after the step starts, but disabled and below 0.05 opacity 0.25 s
		// later, so the fade runs within that window.
		Step(0, 1, 0.35f);
		bool shownLate = marker.tileMarkerMesh.enabled;
		EngineHost.RunSeconds(0.25f);

		Assert.True(shownLate);
		Assert.False(marker.tileMarkerMesh.enabled);
		Assert.True(marker.tileMarkerMesh.material.GetFloat("_Opacity") < 0.05f);
	}

	[Fact]
	public void BlockedPushMarksAnErrorThenDragPullsClimbAndJumpDown()
	{
		(Piece b, Piece w) = PushedRow();
		NextTileMarker marker = player.nextTileMarker;
		// After the earlier push, the first left moves the player to (3,1) and pushes W to (2,1)
		// and B to (1,1). The second push is refused, so the player stays, and the error mesh
		// replaces the normal marker over the tile it aimed at, (2,1).
		Step(-1, 0);
		Step(-1, 0, 0.05f);
		(int, int) blocked = At(player);
		bool error = marker.errorTileMarkerMesh.enabled && !marker.tileMarkerMesh.enabled;
		Vector3 errorAt = marker.transform.position;

		// Holding Drag while stepping right moves the player to (4,1) and pulls W from (2,1) back
		// to (3,1), leaving B at (1,1).
		Hold(ActionKeys.Drag, true);
		Step(1, 0);
		Hold(ActionKeys.Drag, false);
		(int, int) dragged = At(w);
		// With Jump held, stepping left climbs onto W. The player is parented to W and shares its
		// tile.
		Hold(ActionKeys.Jump, true);
		Step(-1, 0);
		bool onTop = player.isOnTop && player.transform.parent == w.transform && player.tile == w.tile;
		Hold(ActionKeys.Jump, false);
		// Stepping up from on top puts the player in the air, still over (3,1) after 0.2 s. After
		// landing it is unparented, stands on (3,2) and is registered there.
		Step(0, 1, 0.2f);
		bool inTheAir = player.isOnTheAir && At(player) == (3, 1);
		EngineHost.RunSeconds(0.4f);

		Assert.Equal((3, 1), blocked);
		Assert.True(error);
		Assert.Equal(panel.GetTileAt(2, 1).transform.position + new Vector3(0, 0.05f, 0), errorAt);
		Assert.Equal((3, 1), dragged);
		Assert.Equal((1, 1), At(b));
		Assert.True(onTop);
		Assert.True(inTheAir);
		Assert.False(player.isOnTop || player.isOnTheAir);
		Assert.Null(player.transform.parent);
		Assert.Equal((3, 2), At(player));
		Assert.Same(player, panel.ControllerAt(3, 2));
	}

	[Fact]
	public void ThePlayerWalksWithTheChosenCharactersLookAsItsModel()
	{
		GameObject look = EngineHost.CreatePrefab("Fox");
		Load(root =>
		{
			// Moves the player prefab's first child into the Fox prefab, and makes Fox the only
			// appearance. The spawned player's last child is then the Fox clone, whose Animator
			// gets the walking flag during a step.
			GameSetupManager.instance.playerPrefab.transform.GetChild(0).SetParent(look.transform, false);
			CharacterAppearanceManager.instance.appearances = new[] { new CharacterAppearanceManager.CharacterAppearanceInfo { characterPrefab = look } };
		});
		Transform model = player.transform.GetChild(player.transform.childCount - 1);

		Step(0, 1, 0.1f);
		Assert.Equal("Fox(Clone)", model.name);
		Assert.True(model.GetComponentInChildren<Animator>().GetBool(PlayerMoveController.hashedBool_Walking));
	}

	[Fact]
	public void UseSpendsThePlayersPowerUp()
	{
		Load();
		// The power-up is linked in both directions by hand. Press, release and press again give
		// one use event. The player's slot is cleared, and the PowerUp object itself is not
		// destroyed, as Unity's overloaded != shows.
		PlayerActionManager actions = player.GetComponent<PlayerActionManager>();
		PowerUp powerUp = new GameObject("PowerUp").AddComponent<PowerUp>();
		powerUp.player = actions;
		actions.powerUp = powerUp;
		int used = 0;
		PowerUp.PowerUpEvent count = p => used++;
		PowerUp.useListeners += count;

		Hold(ActionKeys.Use, true);
		Hold(ActionKeys.Use, false);
		Hold(ActionKeys.Use, true);
		PowerUp.useListeners -= count;

		Assert.Equal(1, used);
		Assert.Null(actions.powerUp);
		Assert.True(powerUp != null);
	}

	[Fact]
	public void PlayerHitByAFallingPieceGoesToAFreeCorner()
	{
		Load();
		Step(0, 1);
		Step(-1, 0);
		// The stone lands on (5,1), where the player stands. The player is then moved to one of
		// the four corners and registered there, while the piece keeps (5,1).
		Piece piece = Place(5, 1, Piece.PieceType.Stone);
		EngineHost.RunSeconds(2f);

		Assert.Contains(At(player), new[] { (0, 0), (0, 6), (6, 0), (6, 6) });
		Assert.Same(player, panel.ControllerAt(At(player).Item1, At(player).Item2));
		Assert.Equal((5, 1), At(piece));
		Assert.Same(piece.GetComponent<MoveController>(), panel.ControllerAt(5, 1));
	}

	[Fact]
	public void UserInputSendsStrictDirectionsPastTheDeadZoneAndKeyStates()
	{
		Load();
		UserInput input = Object.FindObjectOfType<UserInput>();
		List<(Directions, Vector3, bool)> directions = new List<(Directions, Vector3, bool)>();
		List<string> events = new List<string>();
		input.joystickListeners += (direction, raw, ui) => directions.Add((direction, raw, ui));
		input.keyListeners += (key, state, time) => events.Add(key + " " + state + " " + time.ToString("0.0"));

		// The first frame sends (0.5, -0.9). The horizontal 0.5 is zeroed as under the dead zone,
		// giving Down with a raw vector of (0,0,-0.9), where horizontal maps to x and vertical to
		// z. Then -1 horizontally outweighs -0.9, giving Left with (-1,0,-0.9). Releasing both
		// sends None with a zero vector, and none of them are UI input.
		InputHost.SetAxis(0, InputMappings.Horizontal, 0.5f);
		InputHost.SetAxis(0, InputMappings.Vertical, -0.9f);
		EngineHost.RunFrames(1);
		InputHost.SetAxis(0, InputMappings.Horizontal, -1f);
		EngineHost.RunFrames(1);
		InputHost.SetAxis(0, InputMappings.Horizontal, 0);
		InputHost.SetAxis(0, InputMappings.Vertical, 0);
		// The key events carry the held time, to one decimal: Down at 0.0, Pressed at about 0.5 s
		// while held, and a last Up.
		Hold(ActionKeys.Drag, true);
		EngineHost.RunSeconds(0.5f);
		Hold(ActionKeys.Drag, false);

		Assert.Equal((Directions.Down, new Vector3(0, 0, -0.9f), false), directions[0]);
		Assert.Equal((Directions.Left, new Vector3(-1, 0, -0.9f), false), directions[1]);
		Assert.Equal((Directions.None, Vector3.zero, false), directions[2]);
		Assert.Equal("Drag Down 0.0", events[0]);
		Assert.Contains("Drag Pressed 0.5", events);
		Assert.Equal("Drag Up 0.0", events[events.Count - 1]);
	}

	[Fact]
	public void PauseKeySwitchesInputToUIControlsUntilPressedAgain()
	{
		Load();
		UserInput input = Object.FindObjectOfType<UserInput>();
		(int, int) start = At(player);
		List<string> events = new List<string>();
		input.keyListeners += (key, state, time) => { if (state == KeyState.Down) events.Add(key.ToString()); };
		Directions uiDirection = Directions.None;
		input.joystickListeners += (direction, raw, ui) => { if (ui && direction != Directions.None) uiDirection = direction; };

		// Pause stops time and switches UserInput to UI controls. While paused, Horizontal_UI -1
		// reports a UI Left, the gameplay axis and Jump do not move the player, and Jump raises no
		// Down event. A second Pause restores timeScale 1 and gameplay controls.
		Hold(ActionKeys.Pause, true);
		Hold(ActionKeys.Pause, false);
		InputHost.SetAxis(0, InputMappings.Horizontal_UI, -1f);
		InputHost.SetAxis(0, InputMappings.Vertical, 1f);
		Hold(ActionKeys.Jump, true);
		Hold(ActionKeys.MenuSubmit, true);
		EngineHost.RunFrames(20);
		bool paused = Time.timeScale == 0f && input.useUIControls;
		InputHost.SetAxis(0, InputMappings.Vertical, 0f);
		Hold(ActionKeys.Pause, true);

		Assert.True(paused);
		Assert.Equal(Directions.Left, uiDirection);
		Assert.Equal(new[] { "Pause", "MenuSubmit", "Pause" }, events.ToArray());
		Assert.Equal(start, At(player));
		Assert.Equal(1f, Time.timeScale);
		Assert.False(input.useUIControls);

		// With user inputs disabled, a step leaves the player in place. After enabling them, the
		// same step moves it.
		UserInputManager.instance.DisableUserInputs();
		Step(0, 1);
		Assert.Equal(start, At(player));
		UserInputManager.instance.EnableUserInputs();
		Step(0, 1);
		Assert.NotEqual(start, At(player));
	}

	/// <summary>
	/// Lists player 0's category-0 maps as the controller type plus "+" when enabled or "-" when
	/// disabled, for example "Keyboard- Joystick+".
	/// </summary>
	static string Maps()
	{
		string maps = "";
		foreach (ControllerMap map in ReInput.players.GetPlayer(0).controllers.maps.GetAllMaps())
		{
			maps += map.categoryId == 0 ? map.controllerType + (map.enabled ? "+ " : "- ") : "";
		}
		return maps.Trim();
	}

	[Fact]
	public void FirstRunWithAGamepadConnectedChoosesTheGamepad()
	{
		// With no saved choice and a gamepad already connected, the joystick map wins and the
		// choice is stored as 1 under the CONTROLLER_TYPE prefix plus the player number.
		InputHost.ConnectJoystick(0);
		Load();

		Assert.Equal("Keyboard- Joystick+", Maps());
		Assert.Equal(1, PlayerPrefs.GetInt(UserInputManager.CONTROLLER_TYPE_PREFIX + "0"));
	}

	[Fact]
	public void GamepadPreferenceFollowsConnectAndDisconnect()
	{
		// A stored choice of 1 with no gamepad present still gives the keyboard. Connecting
		// joystick 3 switches to it without raising joystickDisconnected. Disconnecting it returns
		// to the keyboard and sets the flag.
		PlayerPrefs.SetInt(UserInputManager.CONTROLLER_TYPE_PREFIX + "0", 1);
		Load();
		UserInput input = Object.FindObjectOfType<UserInput>();
		string before = Maps();

		InputHost.ConnectJoystick(3);
		string connected = Maps();
		bool wasDisconnected = input.joystickDisconnected;
		InputHost.DisconnectJoystick(3);

		Assert.Equal("Keyboard+", before);
		Assert.Equal("Keyboard- Joystick+", connected);
		Assert.False(wasDisconnected);
		Assert.Equal("Keyboard+", Maps());
		Assert.True(input.joystickDisconnected);
	}

	[Fact]
	public void TriggerersActOnTheirKeys()
	{
		Load();
		GameObject go = new GameObject("Triggerers");
		go.SetActive(false);
		ActionTriggererOnInput onInput = go.AddComponent<ActionTriggererOnInput>();
		// onInput reacts only to Up, so the first press gives nothing. The test expects two full
		// press-and-release cycles to give one action in total.
		onInput.actionKeys = new[] { ActionKeys.Use };
		onInput.statesToTrigger = KeyState.Up;
		ActionTriggererOnLongPress onLong = go.AddComponent<ActionTriggererOnLongPress>();
		onLong.actionKey = ActionKeys.Drag;
		onLong.sliderToUpdate = go.AddComponent<UISlider>();
		ActionTriggererOnKeyEvent onKey = go.AddComponent<ActionTriggererOnKeyEvent>();
		onKey.key = KeyCode.Escape;
		int inputActs = 0, longActs = 0, keyActs = 0;
		onInput.actionEvents.AddListener(() => inputActs++);
		onLong.actionEvents.AddListener(() => longActs++);
		onKey.actionEvents.AddListener(() => keyActs++);
		go.SetActive(true);
		EngineHost.RunFrames(1);

		Hold(ActionKeys.Use, true);
		int onDown = inputActs;
		Hold(ActionKeys.Use, false);
		Hold(ActionKeys.Use, true);
		Hold(ActionKeys.Use, false);
		// Half a second of holding Drag fills the slider to about 0.5 without firing. After 1.1 s
		// the long press has fired.
		Hold(ActionKeys.Drag, true);
		EngineHost.RunSeconds(0.5f);
		int shortPress = longActs;
		float half = onLong.sliderToUpdate.value;
		EngineHost.RunSeconds(0.6f);
		Hold(ActionKeys.Drag, false);
		// The Escape triggerer does not fire while the key is held for two frames. It fires once
		// after the release.
		EngineHost.SetKey(KeyCode.Escape, true);
		EngineHost.RunFrames(2);
		int held = keyActs;
		EngineHost.SetKey(KeyCode.Escape, false);
		EngineHost.RunFrames(1);

		Assert.Equal(0, onDown);
		Assert.Equal(1, inputActs);
		Assert.Equal(0, shortPress);
		Assert.InRange(half, 0.45f, 0.55f);
		Assert.True(longActs > 0);
		Assert.Equal(0, held);
		Assert.Equal(1, keyActs);
	}
}
