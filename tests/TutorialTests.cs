using Rewired;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	public TutorialTests()
	{
		EngineHost.Reset();
	}

	/// <summary>
	/// Creates a named child of `parent` and adds the component, so everything built here is
	/// parented under the test root.
	/// </summary>
	static T Add<T>(GameObject parent, string name) where T : Component
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g.AddComponent<T>();
	}

	/// <summary>
	/// The `UserInputManager` gets the `InputManager` of the "Rewired" prefab. The returned
	/// `UserInput` uses player id 1.
	/// </summary>
	internal static UserInput Inputs(GameObject root)
	{
		GameObject rewired = EngineHost.CreatePrefab("Rewired");
		rewired.AddComponent<InputManager>();
		Add<UserInputManager>(root, "Inputs").inputManagerPrefab = rewired.GetComponent<InputManager>();
		UserInput input = Add<UserInput>(root, "Input1");
		input.playerID = 1;
		return input;
	}

	internal static HelpWidgetUI Help(GameObject root)
	{
		// With a null root the widget is created standalone, without a parent.
		HelpWidgetUI help = root == null ? new GameObject("Help").AddComponent<HelpWidgetUI>() : Add<HelpWidgetUI>(root, "Help");
		help.messageLabel = Add<UILabel>(help.gameObject, "Label");
		help.messageParent = help.messageLabel.gameObject;
		return help;
	}

	internal static (PiecesPanel panel, LevelManager level) Board(GameObject root)
	{
		EngineHost.SetLayer(LevelScene.TileLayer, "Tiles");
		GameObject piece = EngineHost.CreatePrefab("Piece");
		piece.AddComponent<MoveController>();
		piece.AddComponent<Piece>();
		piece.AddComponent<ObjectDropper>();
		PiecesPanel panel = Add<PiecesPanel>(root, "Board");
		// 3×3 board. The tile layer mask is built by shifting 1 by the layer index that `SetLayer`
		// named "Tiles" just above.
		panel.rows = panel.columns = 3;
		panel.tileLayer = 1 << LevelScene.TileLayer;
		panel.tileAutoMapper = panel.gameObject.AddComponent<TileAutoMapper>();
		panel.borderAutoMapper = panel.gameObject.AddComponent<BorderTileAutoMapper>();
		Add<PanelValidator>(root, "Validator").piecesPanel = panel;
		PieceCreator creator = Add<PieceCreator>(root, "Creator");
		creator.panel = panel;
		creator.piecePrefab = piece;
		// No starting pieces and a 1000-second interval between blocks.
		creator.startingPieces = 0;
		creator.timeBetweenBlocks = 1000f;
		LevelManager level = Add<LevelManager>(root, "Level");
		Inputs(root);
		GameObject player = EngineHost.CreatePrefab("Player");
		Add<Animator>(player, "Model");
		player.AddComponent<PlayerMoveController>();
		GameObject marker = EngineHost.CreatePrefab("Marker");
		marker.AddComponent<NextTileMarker>();
		player.AddComponent<PlayerActionManager>().NextTileMarkerPrefab = marker;
		Add<GameSetupManager>(root, "Setup").playerPrefab = player;
		level.pieceTypesAvailable.Add(Piece.PieceType.Brick);
		level.pieceItemsAvailable.Add(Piece.PieceItem.Cube);
		return (panel, level);
	}

	[Fact]
	public void TutorialRunsItsStepsThenItsEnd()
	{
		GameObject root = new GameObject("Scene");
		// Kept inactive until every component is wired, so their startup code sees complete
		// fields.
		root.SetActive(false);
		var (panel, level) = Board(root);
		HelpWidgetUI help = Help(root);
		Tutorial tutorial = Add<Tutorial>(root, "Tutorial");
		ConditionTriggerable[] done = new ConditionTriggerable[2];
		tutorial.steps = new TutorialStep[2];
		for (int i = 0; i < 2; i++)
		{
			TutorialStep step = tutorial.steps[i] = Add<TutorialStep>(tutorial.gameObject, "Step" + i);
			step.introMessage = "STEP" + i;
			// Step i drops a stone with a saw at x = 1 + i, y = 2. Each step finishes when its own
			// `ConditionTriggerable` is triggered.
			step.pieceDropInfos = new[] { new TutorialStep.PieceDropInfo { x = 1 + i, y = 2, pieceType = Piece.PieceType.Stone, pieceItem = Piece.PieceItem.Saw } };
			step.finishActionTriggerer = step.gameObject.AddComponent<ActionTriggererOnCondition>();
			step.finishActionTriggerer.condition = done[i] = step.gameObject.AddComponent<ConditionTriggerable>();
		}
		tutorial.triggererOnEnd = Add<ActionTriggerer>(root, "End");
		GameObject ending = new GameObject("Ending");
		ending.SetActive(false);
		var activate = tutorial.triggererOnEnd.gameObject.AddComponent<ActionActivateGameObject>();
		activate.objectToActivate = ending;
		tutorial.triggererOnEnd.actions = new IAction[] { activate };
		root.SetActive(true);
		EngineHost.RunFrames(2);
		// Nothing is shown until `StartLevel`, which is expected to display the first step's
		// message at once.
		Assert.Equal("", help.messageLabel.text);
		level.StartLevel();
		Assert.Equal("STEP0", help.messageLabel.text);
		UserInput input = Object.FindObjectOfType<UserInput>();
		EngineHost.RunFrames(1);
		// Input is expected to be off on the next frame and back on within three seconds, by which
		// time the step's stone stands at (1,2).
		Assert.False(input.enabled);
		EngineHost.RunSeconds(3f);
		Assert.True(input.enabled);
		Assert.Equal(Piece.PieceType.Stone, panel.PieceAt(1, 2).type);
		// Triggering step 0's condition moves on to step 1. Triggering step 1's condition is
		// expected to run the end action, which activates `ending`.
		done[0].Trigger();
		EngineHost.RunFrames(1);
		Assert.Equal("STEP1", help.messageLabel.text);
		Assert.False(ending.activeSelf);
		done[1].Trigger();
		EngineHost.RunFrames(1);
		Assert.True(ending.activeSelf);
		// A second tutorial added later is expected to take over the help label with its own first
		// message.
		Tutorial late = Add<Tutorial>(root, "Late");
		late.steps = new[] { Add<TutorialStep>(root, "Step2") };
		late.steps[0].introMessage = "STEP2";
		EngineHost.RunFrames(1);
		Assert.Equal("STEP2", help.messageLabel.text);
	}

	[Fact]
	public void FirstRunGoesThroughTheTutorialThenStraightToTheFirstLevel()
	{
		ActionLoadScene play = null;
		// The Title and Tutorial scenes store their `ActionLoadScene` in `play`, and Level1 and
		// Menu clear it. The loop therefore acts when a scene offers a load action, and otherwise
		// loads the next scene directly.
		EngineHost.RegisterScene("Title", () =>
		{
			var check = new GameObject("Check").AddComponent<CheckMandatoryTutorial>();
			check.firstLevel = "Level1";
			check.tutorialLevel = "Tutorial";
			check.actionLoadScene = play = check.gameObject.AddComponent<ActionLoadScene>();
		});
		EngineHost.RegisterScene("Tutorial", () =>
		{
			var check = new GameObject("Check").AddComponent<CheckLevelAfterTutorial>();
			check.firstLevel = "Level1";
			check.menuLevel = "Menu";
			check.actionLoadScene = play = check.gameObject.AddComponent<ActionLoadScene>();
		});
		EngineHost.RegisterScene("Level1", () => play = null);
		EngineHost.RegisterScene("Menu", () => play = null);
		Application.LoadLevel("Title");
		EngineHost.RunFrames(1);
		// Expected sequence. Title acts into Tutorial on the first run. Tutorial acts into Level1.
		// Title is then loaded directly and acts straight into Level1. Tutorial is loaded again
		// and this time acts into Menu.
		foreach (string scene in new[] { "Tutorial", "Level1", "Title", "Level1", "Tutorial", "Menu" })
		{
			if (play != null) play.Act();
			else Application.LoadLevel(scene);
			EngineHost.RunFrames(1);
			Assert.Equal(scene, Application.loadedLevelName);
		}
		// After the run, the tutorial is expected to be marked as played, with no forced launch
		// left pending.
		Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_PLAYED", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("TUTORIAL_FORCED_LAUNCH", 0));
	}
}
