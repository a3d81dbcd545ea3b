// The host's part: builds the level scene from the game's own classes, as the engine would load it from a
// scene file (no scene files exist here), and shows the board as text. Used by the start and by the tests.
using System.Collections.Generic;
using System.Text;
using Rewired;
using UnityEngine;

public static class LevelScene
{
	/// <summary>
	/// Register uses this key for the scene builder, and Program passes it to
	/// Application.LoadLevel, so both must name the same scene.
	/// </summary>
	public const string Name = "Level";
	/// <summary>
	/// These are layer numbers, not masks; the masks below are built as 1 &lt;&lt; layer, so
	/// TileLayer 8 gives 256 and PieceLayer 9 gives 512.
	/// </summary>
	public const int TileLayer = 8, PieceLayer = 9, PlayerLayer = 10;

	// Rewired's action table as the game's input setup names it (ActionKeys and InputMappings ids).
	public static void SetUpInput(int players)
	{
		// The player count is configured before any action is registered.
		InputHost.ConfigurePlayers(players);
		InputHost.RegisterAction(InputMappings.Horizontal, "Horizontal", InputActionType.Axis, true);
		InputHost.RegisterAction(InputMappings.Vertical, "Vertical", InputActionType.Axis, true);
		foreach (ActionKeys key in new[] { ActionKeys.Jump, ActionKeys.Drag, ActionKeys.Use, ActionKeys.Pause })
		{
			// The ActionKeys value itself is the Rewired action id, so UserInput can look actions
			// up by casting the enum.
			InputHost.RegisterAction((int)key, key.ToString(), InputActionType.Button, true);
		}
		// The UI axes get their own ids and go in CategoryUI, apart from the gameplay Horizontal
		// and Vertical.
		InputHost.RegisterAction(InputMappings.Horizontal_UI, "UIHorizontal", InputActionType.Axis, false, InputMappings.CategoryUI);
		InputHost.RegisterAction(InputMappings.Vertical_UI, "UIVertical", InputActionType.Axis, false, InputMappings.CategoryUI);
		foreach (ActionKeys key in new[] { ActionKeys.MenuSubmit, ActionKeys.MenuBack, ActionKeys.MenuMenu })
		{
			InputHost.RegisterAction((int)key, key.ToString(), InputActionType.Button, false, InputMappings.CategoryUI);
		}
	}

	// Registers the level scene; the start and the tests then load it with Application.LoadLevel.
	public static void Register(System.Action<GameObject> extra = null)
	{
		EngineHost.SetLayer(TileLayer, "Tiles");
		EngineHost.SetLayer(PieceLayer, "Pieces");
		EngineHost.SetLayer(PlayerLayer, "Players");
		// Only one input player is configured, which matches the single UserInput that Build
		// creates.
		SetUpInput(1);
		// Build sits in a lambda, so every load of the scene runs it again and builds a fresh
		// scene, with the same extra hook each time.
		EngineHost.RegisterScene(Name, () => Build(extra));
	}

	public static GameObject PiecePrefab()
	{
		// The default prefab carries a plain Piece; the generic overload lets a Piece subclass
		// reuse the same layout.
		return PiecePrefab<Piece>("Piece");
	}

	public static GameObject PiecePrefab<T>(string name) where T : Piece
	{
		GameObject piece = EngineHost.CreatePrefab(name);
		piece.layer = PieceLayer;
		// PieceParent and ItemParent are made before the script, so their transforms can be handed
		// to its fields below.
		Transform pieceParent = Child(piece, "PieceParent").transform;
		Transform itemParent = Child(piece, "ItemParent").transform;
		Child(piece, "Reaction").AddComponent<ReactToObjectFalling>();
		BoxCollider box = piece.AddComponent<BoxCollider>();
		// The box is 0.9 on each side and raised half a unit, so it sits on the object's origin.
		box.center = new Vector3(0, 0.5f, 0);
		box.size = new Vector3(0.9f, 0.9f, 0.9f);
		piece.AddComponent<AudioSource>();
		MoveController move = piece.AddComponent<MoveController>();
		move.canBeWalkedOver = true;
		T script = piece.AddComponent<T>();
		script.pieceParent = pieceParent;
		script.itemParent = itemParent;
		ObjectDropper dropper = piece.AddComponent<ObjectDropper>();
		// The dropper's mask holds only the tile layer (1 << 8 = 256), so it ignores pieces and
		// players when it looks for ground.
		dropper.tilesLayerMask = 1 << TileLayer;
		dropper.shakeOnLanding = 0;
		return piece;
	}

	public static GameObject PlayerPrefab()
	{
		// The tile marker is built first because PlayerActionManager keeps it as
		// NextTileMarkerPrefab.
		GameObject marker = EngineHost.CreatePrefab("NextTileMarker");
		NextTileMarker tileMarker = marker.AddComponent<NextTileMarker>();
		tileMarker.tileMarkerMesh = Child(marker, "Marker").AddComponent<MeshRenderer>();
		tileMarker.errorTileMarkerMesh = Child(marker, "Error").AddComponent<MeshRenderer>();

		GameObject player = EngineHost.CreatePrefab("Player");
		player.layer = PlayerLayer;
		Child(player, "Model").AddComponent<Animator>();
		Child(player, "Reaction").AddComponent<ReactToObjectFalling>();
		player.AddComponent<LookAtPosition>();
		// Walking checks the pieces layer, and dragging uses the same layer.
		player.AddComponent<PlayerMoveController>().piecesLayerMask = 1 << PieceLayer;
		PlayerActionManager actions = player.AddComponent<PlayerActionManager>();
		actions.NextTileMarkerPrefab = marker;
		actions.draggableLayerMask = 1 << PieceLayer;
		return player;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		// Passing false keeps the child's local position, rotation and scale, so it sits at its
		// parent's origin.
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// A level that unlocks the given types and items and asks for combos of the goal types (amount each).
	public static LevelInfo Level(GameObject root, PanelValidator validator, Piece.PieceType[] unlocked, Piece.PieceItem[] items, int amount, params Piece.PieceType[] goals)
	{
		// The name uses the current child count, so the first level made under root is "Level 0"
		// and the next "Level 1".
		GameObject go = Child(root, "Level " + root.transform.childCount);
		LevelInfo level = go.AddComponent<LevelInfo>();
		level.pieceTypesUnlocked.AddRange(unlocked);
		level.pieceItemsUnlocked.AddRange(items);
		level.requisites = go.AddComponent<LevelRequisites>();
		level.requisites.panelValidator = validator;
		foreach (Piece.PieceType type in goals)
		{
			LevelRequisites.Requisite goal = new LevelRequisites.Requisite();
			goal.type = type;
			// Each goal uses PieceItem.Last as its item; goals differ only in type, and all of
			// them share the same amount.
			goal.item = Piece.PieceItem.Last;
			goal.amount = amount;
			level.requisites.requisites.Add(goal);
		}
		level.timeDifference = 0.5f;
		return level;
	}

	// The level scene: board, validator, piece creator, levels with goals, game setup with a player, input, score,
	// camera and audio. Everything is wired under an inactive root, then woken, as a scene load does.
	public static void Build(System.Action<GameObject> extra = null)
	{
		GameObject root = new GameObject("Scene");
		// Components added to an inactive object do not get Awake yet, so every field set below is
		// in place when root wakes at the end.
		root.SetActive(false);

		Camera camera = Child(root, "Main Camera").AddComponent<Camera>();
		camera.gameObject.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 12, -8);
		camera.transform.LookAt(Vector3.zero);
		Child(root, "Audio").AddComponent<AudioManager>();

		// The existing GameSetupManager is kept when the scene is loaded again, so a new one,
		// outside root, is built only the first time.
		if (GameSetupManager.instance == null)
		{
			GameObject setup = new GameObject("GameSetup");
			// The setup object stays inactive until playerPrefab is set, so the manager's Awake
			// runs with the prefab in place.
			setup.SetActive(false);
			GameSetupManager manager = setup.AddComponent<GameSetupManager>();
			manager.playerPrefab = PlayerPrefab();
			setup.AddComponent<CharacterAppearanceManager>();
			setup.SetActive(true);
		}

		GameObject inputs = Child(root, "Input");
		GameObject rewired = EngineHost.CreatePrefab("Rewired Input Manager");
		inputs.AddComponent<UserInputManager>().inputManagerPrefab = rewired.AddComponent<InputManager>();
		UserInput input = Child(inputs, "Player1 Input").AddComponent<UserInput>();
		input.playerID = 1;
		input.actions = new[] { ActionKeys.Jump, ActionKeys.Drag, ActionKeys.Use, ActionKeys.Pause };
		// The UI action list ends with Pause rather than MenuMenu, unlike the actions registered
		// in SetUpInput.
		input.uiActions = new[] { ActionKeys.MenuSubmit, ActionKeys.MenuBack, ActionKeys.Pause };

		GameObject board = Child(root, "Board");
		PiecesPanel panel = board.AddComponent<PiecesPanel>();
		// The board is 5 by 5, and BoardView walks the same rows and columns.
		panel.rows = panel.columns = 5;
		panel.tileLayer = 1 << TileLayer;
		panel.tileAutoMapper = board.AddComponent<TileAutoMapper>();
		panel.borderAutoMapper = board.AddComponent<BorderTileAutoMapper>();
		PanelValidator validator = board.AddComponent<PanelValidator>();
		validator.piecesPanel = panel;
		PieceCreator creator = board.AddComponent<PieceCreator>();
		creator.panel = panel;
		creator.piecePrefab = PiecePrefab();
		creator.startingPieces = 4;
		creator.timeBetweenBlocks = 2f;

		GameObject levels = Child(root, "Levels");
		LevelManager levelManager = levels.AddComponent<LevelManager>();
		levelManager.startOnInitialize = true;
		// The first level unlocks Water, Brick and Stone and asks for 2 combos each of Water and
		// Brick.
		levelManager.levelInfos.Add(Level(levels, validator, new[] { Piece.PieceType.Water, Piece.PieceType.Brick, Piece.PieceType.Stone },
			new[] { Piece.PieceItem.Shovel, Piece.PieceItem.PickAxe, Piece.PieceItem.Mallet }, 2, Piece.PieceType.Water, Piece.PieceType.Brick));
		levelManager.levelInfos.Add(Level(levels, validator, new[] { Piece.PieceType.Wood }, new[] { Piece.PieceItem.Saw }, 4, Piece.PieceType.Stone));
		Child(root, "Score").AddComponent<ScoreManager>();

		// The pause key toggles the pause, as the scene's input triggerer does.
		GameObject pause = Child(root, "Pause");
		PauseInGame pauseInGame = pause.AddComponent<PauseInGame>();
		ActionTriggererOnInput onPause = pause.AddComponent<ActionTriggererOnInput>();
		onPause.userInput = input;
		onPause.actionKeys = new[] { ActionKeys.Pause };
		onPause.statesToTrigger = KeyState.Down;
		onPause.disableOnAct = false;
		onPause.actionEvents.AddListener(pauseInGame.InstanceToggle);

		// The hook runs while root is still inactive, so tests can add or change objects before
		// anything wakes.
		if (extra != null)
		{
			extra(root);
		}
		root.SetActive(true);
	}

	/// <summary>
	/// Wood and Sand take 'O' and 'A' because 'W' and 'S' are already used; any type missing from
	/// the table prints '?'.
	/// </summary>
	static readonly Dictionary<Piece.PieceType, char> letters = new Dictionary<Piece.PieceType, char>
	{
		{ Piece.PieceType.Water, 'W' }, { Piece.PieceType.Brick, 'B' }, { Piece.PieceType.Stone, 'S' },
		{ Piece.PieceType.Wood, 'O' }, { Piece.PieceType.Sand, 'A' }, { Piece.PieceType.Grass, 'G' }, { Piece.PieceType.Gem, 'E' }
	};

	// One line a row, top row first: '#' border, '.' free tile, 'P' the player, a piece's type letter (lower case
	// while it falls), '?' any other piece.
	public static string BoardView(PiecesPanel panel)
	{
		StringBuilder text = new StringBuilder();
		// y counts down from rows - 1, so the highest row is printed first.
		for (int y = panel.rows - 1; y >= 0; y--)
		{
			for (int x = 0; x < panel.columns; x++)
			{
				MoveController controller = panel.ControllerAt(x, y);
				Piece piece = controller != null ? controller.GetComponent<Piece>() : null;
				// The border or free mark is only the default; an occupant found below replaces
				// it.
				char c = panel.TileIsInBorder(x, y) ? '#' : '.';
				// The player test comes first, so a player object always shows as 'P'.
				if (controller is PlayerMoveController)
				{
					c = 'P';
				}
				else if (piece != null)
				{
					c = letters.TryGetValue(piece.type, out char letter) ? letter : '?';
					// A Water piece still in the air prints as 'w', and 'W' once it lands.
					c = controller.isOnTheAir ? char.ToLower(c) : c;
				}
				text.Append(c);
			}
			text.AppendLine();
		}
		return text.ToString();
	}

	public static string Status()
	{
		StringBuilder text = new StringBuilder();
		ScoreManager score = Object.FindObjectOfType<ScoreManager>();
		LevelManager level = LevelManager.instance;
		// With no ScoreManager in the scene, the score reads 0.
		text.Append("SCORE ").Append(score != null ? score.currentScore : 0);
		if (level != null && level.currentLevelInfo != null)
		{
			// The id is shifted by one, so a level with id 0 prints as LEVEL 1.
			text.Append("  LEVEL ").Append(level.currentLevelInfo.id + 1).Append("  GOALS");
			foreach (LevelRequisites.Requisite goal in level.currentLevelInfo.requisites.requisites)
			{
				// Each goal adds its type and current amount, for example " Water 1 Brick 0".
				text.Append(' ').Append(goal.type).Append(' ').Append(goal.currentAmount);
			}
		}
		// This check is separate from the one above, so LEVEL ENDED still prints when there is no
		// current level info.
		if (level != null && level.isEnded)
		{
			text.Append("  LEVEL ENDED");
		}
		return text.ToString();
	}
}
