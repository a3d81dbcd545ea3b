/*
 * Runs the survival and versus modes end to end on scenes built from LevelScene and the helpers
 * brought in by the static LevelScoreTests import. Versus registers and loads a scene with two
 * boards whose DelegatedPieceCreators hang off one PieceCreatorDelegate. It stores them in the
 * static p1Creator and p2Creator fields so tests can place pieces directly with Combo and count
 * them with Pieces. Each test resets EngineHost in the constructor and then advances frames or
 * seconds before checking the rules, UI and stored scores.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Xunit;
using static LevelScoreTests;
using Type = Piece.PieceType;

public class ModesTests
{
	public ModesTests()
	{
		EngineHost.Reset();
	}

	[Fact]
	public void SurvivalRunsDownHarderUntilTimeOutAndStoresTheTime()
	{
		// Stored survival scores whose 30.6 entry shows as the "00:30" record and is later rounded
		// to 31 in the score list.
		PlayerPrefs.SetString(ScoreManager.SURVIVAL_SCORES, "||30.6");
		SurvivalRules rules = null;
		TimeAttackUI clock = null;
		Load(root =>
		{
			LevelManager levels = Get<LevelManager>(root);
			// One level is kept, without requisites. It starts at 20 seconds and raises the
			// difficulty every 5 seconds.
			levels.levelInfos.RemoveAt(1);
			levels.levelInfos[0].requisites = null;
			rules = Add<SurvivalRules>(root, "Survival");
			rules.panel = Get<PiecesPanel>(root);
			rules.loseWithTimeOut = true;
			rules.initialSeconds = 20f;
			rules.secondsToIncreaseDifficulty = 5f;
			SurvivalComboListener combos = rules.gameObject.AddComponent<SurvivalComboListener>();
			combos.panel = rules.panel;
			combos.survivalRules = rules;
			clock = Add<TimeAttackUI>(root, "Clock");
			clock.timeLabel = clock.gameObject.AddComponent<UILabel>();
			clock.totalTimeLabel = Add<UILabel>(clock.gameObject, "Total");
			clock.recordLabel = Add<UILabel>(clock.gameObject, "Record");
		});
		LevelManager level = LevelManager.instance;
		float end = -1f;
		// Captures the survival total time at the moment the result is reported.
		level.gameResultListeners += v => end = rules.totalTime;
		EngineHost.RunFrames(1);
		Assert.Equal("00:30", clock.recordLabel.text);

		// A Water row raises the difficulty: four types and four items become available, and the
		// creator's interval drops from 1000 by timeDifferenceBetweenLevels.
		Row(Type.Water, 1, 4, 15.5f);
		Assert.Equal(4, level.pieceItemsAvailable.Count);
		Assert.Equal(4, level.pieceTypesAvailable.Count);
		Assert.Equal(1000f - rules.timeDifferenceBetweenLevels, creator.timeBetweenBlocks, 3);
		// Frames run until the total passes 59.6. The game times out near 40 s, and the stored
		// scores become 40, 31, 0.
		while (rules.totalTime < 59.6f)
		{
			EngineHost.RunFrames(1);
		}

		Assert.True(level.isEnded);
		Assert.InRange(end, 39.9f, 40.1f);
		Assert.Equal(new[] { 40f, 31f, 0f }, System.Array.ConvertAll(ScoreManager.GetSurvivalScores(), s => (float)System.Math.Round(s.score))[0..3]);
		Assert.Equal("00.00 00:59 00:59", clock.timeLabel.text + " " + clock.totalTimeLabel.text + " " + clock.recordLabel.text);
	}

	/// <summary>
	/// These are static so the scene-build callback in Versus can hand the two creators to the
	/// tests.
	/// </summary>
	static DelegatedPieceCreator p1Creator, p2Creator;

	static PiecesPanel Board(GameObject root, GameObject piece, float x, out DelegatedPieceCreator creator)
	{
		GameObject board = Child(root, "Board " + x);
		board.transform.position = new Vector3(x, 0, 0);
		PiecesPanel panel = board.AddComponent<PiecesPanel>();
		// The layer index is turned into a one-bit mask.
		panel.tileLayer = 1 << LevelScene.TileLayer;
		panel.tileAutoMapper = board.AddComponent<TileAutoMapper>();
		panel.borderAutoMapper = board.AddComponent<BorderTileAutoMapper>();
		board.AddComponent<PanelValidator>().piecesPanel = panel;
		creator = board.AddComponent<DelegatedPieceCreator>();
		creator.panel = panel;
		creator.piecePrefab = piece;
		creator.startingPieces = 3;
		return panel;
	}

	// Two boards fed by one queue, one player and one input each, the versus rules and goals.
	static VersusRules Versus(System.Action<GameObject> extra = null)
	{
		LevelScene.Register();
		LevelScene.SetUpInput(2);
		// The scene is built when it is loaded. Its root stays inactive until every field and the
		// optional extra setup are in place.
		EngineHost.RegisterScene("Versus", () =>
		{
			GameObject root = new GameObject("Versus");
			root.SetActive(false);
			GameSetupManager setup = new GameObject("GameSetup").AddComponent<GameSetupManager>();
			setup.playerPrefab = LevelScene.PlayerPrefab();
			setup.gameMode = GameSetupManager.GameMode.Versus;
			setup.numberOfPlayers = 2;
			GameObject inputs = Child(root, "Input");
			inputs.AddComponent<UserInputManager>().inputManagerPrefab = EngineHost.CreatePrefab("Rewired").AddComponent<InputManager>();
			// There is one input per player, for ids 1 and 2.
			for (int id = 1; id <= 2; id++)
			{
				UserInput input = Add<UserInput>(inputs, "Input " + id);
				input.playerID = id;
				input.actions = new[] { ActionKeys.Jump, ActionKeys.Drag, ActionKeys.Use };
			}
			PieceCreatorDelegate queue = Add<PieceCreatorDelegate>(root, "Queue");
			GameObject piece = LevelScene.PiecePrefab();
			// The out arguments fill the queue's creator fields directly.
			PiecesPanel p1 = Board(root, piece, 0f, out queue.creatorForPlayer1);
			PiecesPanel p2 = Board(root, piece, 20f, out queue.creatorForPlayer2);
			VersusRules rules = Add<VersusRules>(root, "Rules");
			rules.panelP1 = p1;
			rules.panelP2 = p2;
			rules.minTimeBetweenPieces = 0f;
			rules.maxTimeBetweenPieces = 1000f;
			rules.versusRequisites = Add<VersusRequisites>(root, "Goals");
			// Each player gets one goal of amount 1, and the challenge interval is 10 s.
			rules.versusRequisites.minRequisites = rules.versusRequisites.maxRequisites = 1;
			rules.versusRequisites.maxAmountPerRequisite = 1;
			rules.versusRequisites.timeBetweenChallenges = 10f;
			Add<LevelManager>(root, "Levels").startOnInitialize = true;
			Add<UIStack>(root, "UI Stack");
			p1Creator = queue.creatorForPlayer1;
			p2Creator = queue.creatorForPlayer2;
			extra?.Invoke(root);
			root.SetActive(true);
		});
		Application.LoadLevel("Versus");
		return Object.FindObjectOfType<VersusRules>();
	}

	// Three pieces on the first row with three free tiles, matching the goal's type or item.
	static void Combo(DelegatedPieceCreator creator, LevelRequisites.Requisite goal)
	{
		// Rows are scanned upward from 1 until columns 1 to 3 are all free.
		int y = 1;
		while (creator.panel.ControllerAt(1, y) != null || creator.panel.ControllerAt(2, y) != null || creator.panel.ControllerAt(3, y) != null)
		{
			y++;
		}
		for (int x = 1; x <= 3; x++)
		{
			Piece piece = creator.CreatePieceAt(x, y);
			// A goal type or item of None falls back to the column number, so the three pieces
			// still differ in that field.
			piece.type = goal.type != Type.None ? goal.type : (Type)x;
			piece.item = goal.item != Piece.PieceItem.None ? goal.item : (Piece.PieceItem)x;
		}
		// Three seconds are allowed for the combo to resolve.
		EngineHost.RunSeconds(3f);
	}

	static int Pieces(PiecesPanel panel)
	{
		int n = 0;
		foreach (Piece piece in Object.FindObjectsOfType<Piece>())
		{
			// A piece belongs to a board when its MoveController's panel is that board.
			n += piece.GetComponent<MoveController>().panel == panel ? 1 : 0;
		}
		return n;
	}

	[Fact]
	public void VersusBoardsShareTheDropsAndAFullBoardMakesTheOtherPlayerWin()
	{
		int ended = 0;
		VersusResultsScenery scenery = null;
		VersusRules rules = Versus(root =>
		{
			GameObject results = EngineHost.CreatePrefab("Results");
			results.AddComponent<VersusResultsUI>().winnerLabel = results.AddComponent<UILabel>();
			Get<VersusRules>(root).versusResultUIPrefab = results;
			Get<VersusRules>(root).endEvents.AddListener(() => ended++);
			scenery = Add<VersusResultsScenery>(root, "Scenery");
			scenery.animatorP1 = Add<Animator>(scenery.gameObject, "P1");
			scenery.animatorP2 = Add<Animator>(scenery.gameObject, "P2");
			scenery.triggerer = scenery.gameObject.AddComponent<ActionTriggerer>();
			scenery.triggerer.actionEvents.AddListener(() => ended += 10);
			scenery.enabled = false;
		});
		bool? victory = null;
		LevelManager.instance.gameResultListeners += v => victory = v;
		EngineHost.RunSeconds(4f);
		// After 4 s both boards are the same apart from where the players stand, and each holds
		// its 3 starting pieces.
		Assert.Equal(LevelScene.BoardView(rules.panelP1).Replace('P', '#'), LevelScene.BoardView(rules.panelP2).Replace('P', '#'));
		Assert.Equal(3, Pieces(rules.panelP2));

		PlayerMoveController[] players = System.Array.ConvertAll(PlayerActionManager.GetPlayers(), p => p.GetComponent<PlayerMoveController>());
		// Sorting by playerID makes index 0 the lower id.
		System.Array.Sort(players, (a, b) => a.GetComponent<PlayerActionManager>().playerID - b.GetComponent<PlayerActionManager>().playerID);
		PieceTile[] start = { players[0].tile, players[1].tile };
		// Vertical input on player 1's input moves only the second player in id order, and each
		// player stays on its own board.
		InputHost.SetAxis(1, InputMappings.Vertical, 1);
		EngineHost.RunSeconds(0.2f);
		InputHost.SetAxis(1, InputMappings.Vertical, 0);
		EngineHost.RunSeconds(0.3f);
		Assert.Equal(new[] { rules.panelP1, rules.panelP2 }, System.Array.ConvertAll(players, p => p.panel));
		Assert.Equal(start[0], players[0].tile);
		Assert.NotEqual(start[1], players[1].tile);

		// A combo on board 1 adds one piece to board 2 and none to board 1.
		Combo(p1Creator, new LevelRequisites.Requisite { type = Type.Water, item = Piece.PieceItem.None });
		Assert.Equal(4, Pieces(rules.panelP2));
		Assert.Equal(3, Pieces(rules.panelP1));

		// Only the types and items that are unavailable remain, and the free tiles are filled with
		// two of them in alternation. The last placement waits 3 s.
		List<Type> types = new List<Type> { Type.Water, Type.Brick, Type.Stone, Type.Wood, Type.Sand, Type.Grass, Type.Gem };
		List<Piece.PieceItem> items = new List<Piece.PieceItem> { Piece.PieceItem.Shovel, Piece.PieceItem.PickAxe, Piece.PieceItem.Mallet, Piece.PieceItem.Anvil, Piece.PieceItem.Saw, Piece.PieceItem.Ladder, Piece.PieceItem.Cube };
		types.RemoveAll(LevelManager.instance.pieceTypesAvailable.Contains);
		items.RemoveAll(LevelManager.instance.pieceItemsAvailable.Contains);
		List<int> free = new List<int>();
		for (int i = 0; i < 25; i++)
		{
			if (rules.panelP1.ControllerAt(1 + i / 5, 1 + i % 5) == null)
			{
				free.Add(i);
			}
		}
		foreach (int i in free)
		{
			EngineHost.RunSeconds(i == free[free.Count - 1] ? 3f : 0f);
			Piece piece = p1Creator.CreatePieceAt(1 + i / 5, 1 + i % 5);
			piece.type = types[i % 2];
			piece.item = items[i % 2];
		}
		EngineHost.RunSeconds(3f);

		// Filling board 1 makes player 2 the winner. The count of 11 comes from one endEvents call
		// plus 10 from the scenery triggerer.
		Assert.True(victory);
		Assert.Equal("Player 2", Object.FindObjectOfType<VersusResultsUI>().winnerLabel.text);
		Assert.True(scenery.animatorP2.GetBool(VersusResultsScenery.hashed_TR_Win));
		Assert.True(scenery.animatorP1.GetBool(VersusResultsScenery.hashed_TR_Lose));
		Assert.Equal(11, ended);
	}

	static VersusRequisitesUI GoalsUI(GameObject parent, string name)
	{
		VersusRequisitesUI ui = Add<VersusRequisitesUI>(parent, name);
		ui.requisitesParent = ui.transform;
		ui.requisiteUIPrefab = EngineHost.CreatePrefab("Goal");
		RequisiteUI goal = ui.requisiteUIPrefab.AddComponent<RequisiteUI>();
		goal.requisiteSprite = goal.gameObject.AddComponent<UISprite>();
		goal.requisiteLabel = goal.gameObject.AddComponent<UILabel>();
		return ui;
	}

	[Fact]
	public void VersusGoalsSpeedUpTheOpponentAndChallengesSlowYourOwn()
	{
		VersusUI ui = null;
		VersusRules rules = Versus(root =>
		{
			ui = Add<VersusUI>(root, "Versus UI");
			ui.p1RequisitesUI = GoalsUI(ui.gameObject, "P1");
			ui.p2RequisitesUI = GoalsUI(ui.gameObject, "P2");
			ui.challengeRequisitesUI = GoalsUI(ui.gameObject, "Challenge");
			ui.p1LevelSlider = Add<UISlider>(ui.gameObject, "P1 Level");
			ui.p2LevelSlider = Add<UISlider>(ui.gameObject, "P2 Level");
		});
		VersusRequisites goals = rules.versusRequisites;
		// After one second both players hold goals with the same type, item and amount, and the UI
		// shows them.
		EngineHost.RunSeconds(1f);
		LevelRequisites.Requisite p1Goal = goals.currentP1Requisites.requisites[0], p2Goal = goals.currentP2Requisites.requisites[0];
		Assert.Equal((p1Goal.type, p1Goal.item, p1Goal.amount), (p2Goal.type, p2Goal.item, p2Goal.amount));
		Assert.Same(p1Goal, ui.p1RequisitesUI.requisiteUIs[0].requisite);
		Assert.Equal("1", ui.p2RequisitesUI.requisiteUIs[0].requisiteLabel.text);

		// When P1 meets its goal, a new goal replaces it and P2's interval drops to 900, while
		// P1's stays at 1000.
		Combo(p1Creator, p1Goal);
		Assert.NotSame(p1Goal, goals.currentP1Requisites.requisites[0]);
		Assert.Equal(900f, p2Creator.timeBetweenBlocks, 2);
		Assert.Equal(1000f, p1Creator.timeBetweenBlocks, 2);
		// After 7 more seconds both players have the same challenge. P2's level slider reads 0.1
		// and P1's reads 0.
		EngineHost.RunSeconds(7f);
		LevelRequisites.Requisite challenge = goals.currentP2Challenge.requisites[0];
		Assert.Equal((challenge.type, challenge.item), (goals.currentP1Challenge.requisites[0].type, goals.currentP1Challenge.requisites[0].item));
		Assert.Equal(challenge.type, ui.challengeRequisitesUI.requisiteUIs[0].requisite.type);
		Assert.Equal(0.1f, ui.p2LevelSlider.value, 2);
		Assert.Equal(0f, ui.p1LevelSlider.value, 2);

		// P2 completing the challenge resets its ratio to 0 and its interval to 1000, and clears
		// the challenge and its UI.
		Combo(p2Creator, challenge);
		Assert.Equal(0f, rules.p2LevelRatio);
		Assert.Equal(1000f, p2Creator.timeBetweenBlocks, 2);
		Assert.Null(goals.currentP1Challenge);
		Assert.Null(ui.challengeRequisitesUI.currentRequisites);
	}
}
