/*
 * Checks level goals, scoring, win and loss results, and highscore storage on the shared level
 * scene. Load registers any named target scenes and a scene callback that turns off automatic
 * drops and applies extra setup. It then loads the level, stores the PieceCreator in the static
 * creator and runs one frame. Row and FillWithoutCombos place pieces through that creator, so Load
 * must come first. The assertions read LevelScene.Status, UI labels, listener logs and
 * ScoreManager's stored scores.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Type = Piece.PieceType;

public class LevelScoreTests
{
	public LevelScoreTests()
	{
		// xUnit makes a new instance per test, so each test starts with a reset engine, including
		// the static creator's scene.
		EngineHost.Reset();
	}

	internal static PieceCreator creator;

	internal static void Load(System.Action<GameObject> extra = null, params string[] scenesBefore)
	{
		// Each named scene is registered with no setup, so a later scene load has a target to
		// switch to.
		foreach (string scene in scenesBefore)
		{
			EngineHost.RegisterScene(scene, null);
		}
		LevelScene.Register(root =>
		{
			Get<PieceCreator>(root).startingPieces = 0;
			Get<PieceCreator>(root).timeBetweenBlocks = 1000f;
			extra?.Invoke(root);
		});
		Application.LoadLevel(LevelScene.Name);
		// The creator is looked up before the first frame runs, so Row can use it right away.
		creator = Object.FindObjectOfType<PieceCreator>();
		EngineHost.RunFrames(1);
	}

	internal static T Get<T>(GameObject root) where T : Component
	{
		// Includes inactive children and takes the first match. With no match, indexing the empty
		// array throws.
		return root.GetComponentsInChildren<T>(true)[0];
	}

	internal static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	internal static T Add<T>(GameObject parent, string name = "UI") where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	// count pieces of one type on row y from x = 1, items all different; then runs the frames.
	internal static void Row(Type type, int y, int count, float wait = 3f)
	{
		for (int i = 0; i < count; i++)
		{
			// Items are cast from i, so every piece in a row differs: Row(Water, 1, 4) places
			// items 0 to 3 at x = 1 to 4.
			creator.CreatePieceAt(1 + i, y, type, (Piece.PieceItem)i);
		}
		EngineHost.RunSeconds(wait);
	}

	// A 3x3 board with one level asking for amount Water combos.
	static void SmallBoard(GameObject root, int amount)
	{
		PiecesPanel panel = Get<PiecesPanel>(root);
		// A 3 by 3 board is filled by nine pieces, which is what the loss test relies on.
		panel.rows = panel.columns = 3;
		LevelManager levels = Get<LevelManager>(root);
		// The level list is cleared, so the scene has only this one level, with Water as its goal.
		levels.levelInfos.Clear();
		levels.levelInfos.Add(LevelScene.Level(levels.gameObject, Get<PanelValidator>(root), new[] { Type.Water, Type.Brick, Type.Stone },
			new[] { Piece.PieceItem.Shovel, Piece.PieceItem.PickAxe }, amount, Type.Water));
	}

	// Fills the 3x3 board with Brick and Stone, items alternating, so no combo is made.
	static void FillWithoutCombos()
	{
		for (int x = 1; x <= 3; x++)
		{
			for (int y = 1; y <= 3; y++)
			{
				// A checkerboard: (1,1) has an even sum and gets Brick with item 0, while (1,2)
				// gets Stone with item 1. Neighbours always differ in both type and item.
				creator.CreatePieceAt(x, y, (x + y) % 2 == 0 ? Type.Brick : Type.Stone, (Piece.PieceItem)((x + y) % 2));
			}
		}
		EngineHost.RunSeconds(3f);
	}

	[Fact]
	public void CampaignGoalsLeadThroughTheLevelsToTheWin()
	{
		UILabel levelLabel = null;
		Load(root =>
		{
			root.AddComponent<UnlockNextLevel>();
			LoadSceneOnLevelReached reached = root.AddComponent<LoadSceneOnLevelReached>();
			reached.targetLevel = 2;
			reached.levelName = "Next";
			LevelUI levelUI = Add<LevelUI>(root);
			levelUI.levelLabel = levelUI.gameObject.AddComponent<UILabel>();
			levelLabel = levelUI.levelLabel;
		}, "Menu");
		// Registered after Load but before any scene load, as the target for reaching level 2.
		EngineHost.RegisterScene("Next", null);
		LevelManager level = LevelManager.instance;
		List<string> log = new List<string>();
		level.levelEndListeners += l => log.Add("level " + l.id);
		level.gameResultListeners += v => log.Add("result " + v);

		// A water row of four scores 200 and moves on to the next level.
		Row(Type.Water, 1, 4);
		Assert.Equal("SCORE 200  LEVEL 1  GOALS Brick 2", LevelScene.Status());
		Row(Type.Brick, 2, 4);
		Assert.Equal("SCORE 400  LEVEL 2  GOALS Stone 4", LevelScene.Status());
		Assert.Equal("1", levelLabel.text);
		Assert.Contains(Type.Wood, level.pieceTypesAvailable);
		Assert.Contains(Piece.PieceItem.Saw, level.pieceItemsAvailable);
		// The third argument is the number of decimal places compared.
		Assert.Equal(1000f - 0.5f * PieceCreator.timeFactorSinglePlayer, creator.timeBetweenBlocks, 3);
		Assert.Equal(1, UnlockNextLevel.MaxUnlockedLevel());

		// No wait here, so both stone rows are on the board during the same 3 seconds.
		Row(Type.Stone, 3, 5, 0f);
		Row(Type.Stone, 4, 3);

		// Both levels end in order, then a single win is reported.
		Assert.Equal(new[] { "level 0", "level 1", "result True" }, log);
		Assert.Equal(2, UnlockNextLevel.MaxUnlockedLevel());
		Assert.Equal("Next", Application.loadedLevelName);
	}

	[Fact]
	public void WonSceneStopsDroppingAndStaysWon()
	{
		Load(root =>
		{
			SmallBoard(root, 1);
			// Drops come every half second, so the check below shows that winning stops new
			// pieces.
			Get<PieceCreator>(root).timeBetweenBlocks = 0.5f;
		});
		List<bool> results = new List<bool>();
		LevelManager.instance.gameResultListeners += v => results.Add(v);

		Row(Type.Water, 1, 3);
		int pieces = Object.FindObjectsOfType<Piece>().Length;
		// After 30 seconds the piece count must not have grown.
		EngineHost.RunSeconds(30f);
		Assert.True(Object.FindObjectsOfType<Piece>().Length <= pieces);
		FillWithoutCombos();

		// Filling the board after the win adds no loss result.
		Assert.Equal(new[] { true }, results);
	}

	[Fact]
	public void FullBoardShowsTheLossScreenWithTheScoreAndLoadsGameOver()
	{
		int ended = 0;
		Load(root =>
		{
			SmallBoard(root, 2);
			// Counts game-end events, so the test can show the loss fires them exactly once.
			Get<LevelManager>(root).onGameEndedEvents.AddListener(() => ended++);
			GameObject loss = EngineHost.CreatePrefab("Loss");
			loss.AddComponent<UISceneLoader>().animator = loss.AddComponent<Animator>();
			ResultUI result = loss.AddComponent<ResultUI>();
			result.scoreLabel = Add<UILabel>(loss, "Score");
			result.rankLabel = Add<UILabel>(loss, "Rank");
			Add<ShowUIOnLevelEnd>(root).lossPrefab = loss;
		}, "GameOver");
		bool? victory = null;
		LevelManager.instance.gameResultListeners += v => victory = v;

		Row(Type.Water, 1, 3);
		FillWithoutCombos();
		ResultUI shown = Object.FindObjectOfType<ResultUI>();

		// One water combo out of the two needed, then a full board, gives a loss.
		Assert.False(victory);
		Assert.Equal(1, ended);
		Assert.Equal(1, LevelManager.lastLevelPlayed);
		Assert.Equal("100", shown.scoreLabel.text);
		Assert.Equal("1", shown.rankLabel.text);
		// The first survival entry stays 0 after the loss.
		Assert.Equal(0f, ScoreManager.GetSurvivalScores()[0].score);
		// The fade-in end is called by hand, since the bare Animator plays nothing. One frame
		// later the GameOver scene is loaded.
		Object.FindObjectOfType<UISceneLoader>().OnFadeInCompleted();
		EngineHost.RunFrames(1);
		Assert.Equal("GameOver", Application.loadedLevelName);
	}

	[Fact]
	public void CombosFlyToTheirGoalsWhichCountDownAndPlayDone()
	{
		AudioSource audio = null;
		GameObject scenery = null;
		Load(root =>
		{
			Camera ui = Add<Camera>(root, "UICamera");
			ui.tag = "UICamera";
			ui.transform.position = new Vector3(100, 0, -10);
			ComboFeedbackUISystem feedback = Add<ComboFeedbackUISystem>(root);
			feedback.messagePrefab = EngineHost.CreatePrefab("Message");
			feedback.messagePrefab.AddComponent<ComboFeedbackUI>().messageLabel = feedback.messagePrefab.AddComponent<UnityEngine.UI.Text>();
			feedback.messagePrefab.AddComponent<TweenAlpha>().duration = 0.5f;
			feedback.requisiteFeedbackPrefab = EngineHost.CreatePrefab("Flying");
			GameObject flying = feedback.requisiteFeedbackPrefab;
			flying.AddComponent<RequisiteFeedbackUI>().messageLabel = flying.AddComponent<UnityEngine.UI.Text>();
			SteeringAgent agent = flying.AddComponent<SteeringAgent>();
			agent.steeringAlgorithm = flying.AddComponent<SteeringSeek>();
			((SteeringSeek)agent.steeringAlgorithm).radius = 0.5f;
			agent.useY = true;
			agent.faceMovementDirection = false;
			agent.maxSpeed = 30f;
			agent.maxAcceleration = 100f;

			LevelRequisitesUI goals = Add<LevelRequisitesUI>(root);
			goals.transform.position = new Vector3(101, 1, 0);
			goals.gameObject.AddComponent<Animator>();
			goals.requisitesParent = goals.transform;
			goals.requisiteUIPrefab = EngineHost.CreatePrefab("Goal");
			RequisiteUI goal = goals.requisiteUIPrefab.AddComponent<RequisiteUI>();
			goal.requisiteSprite = goal.gameObject.AddComponent<UISprite>();
			goal.requisiteLabel = Add<UILabel>(goal.gameObject, "Count");
			goal.animator = goal.gameObject.AddComponent<Animator>();

			ComboSounds sounds = Add<ComboSounds>(root);
			audio = sounds.audio = sounds.gameObject.AddComponent<AudioSource>();
			sounds.combo1Clip = new AudioClip { length = 1f };
			sounds.combo2Clip = new AudioClip { length = 2f };

			scenery = Child(root, "Tree");
			scenery.tag = "Poppable";
			scenery.transform.position = new Vector3(10, 0, 0);
			GameObject far = Child(root, "Far");
			far.tag = "Poppable";
			far.transform.position = new Vector3(99, 0, 0);
			PopWithLevel popper = Add<PopWithLevel>(root);
			popper.popPrefab = EngineHost.CreatePrefab("Pop");
			popper.popPrefab.AddComponent<PopObject>().transformPlaceholder = Child(popper.popPrefab, "Holder").transform;
			popper.popPrefab.AddComponent<Animation>();
		});
		LevelRequisitesUI list = Object.FindObjectOfType<LevelRequisitesUI>();
		// Both goals start with a count of 2.
		Assert.Equal(new[] { "2", "2" }, list.requisiteUIs.ConvertAll(r => r.requisiteLabel.text));
		// The tree's grandparent carries a PopObject, and only one PopObject exists, so the far
		// object at x = 99 got none.
		Assert.NotNull(scenery.transform.parent.parent.GetComponent<PopObject>());
		Assert.Single(Object.FindObjectsOfType<PopObject>());

		Row(Type.Water, 1, 4, 1.7f);
		// A row of four gives the "+2" message.
		Assert.Equal("+2", Object.FindObjectOfType<ComboFeedbackUI>().messageLabel.text);
		Assert.True(scenery.activeSelf);
		EngineHost.RunSeconds(1.5f);
		Assert.True(audio.isPlaying);
		EngineHost.RunSeconds(2f);
		RequisiteUI water = list.requisiteUIs[0];

		Assert.Null(Object.FindObjectOfType<RequisiteFeedbackUI>());
		Assert.True(water.animator.GetBool(RequisiteUI.hashedTrigger_RequisiteDone));
		// Ending the done animation removes the water goal, which leaves Brick with its count of
		// 2.
		water.OnAnimationEnd();
		Assert.Equal(new[] { "2" }, list.requisiteUIs.ConvertAll(r => r.requisiteLabel.text));
		Assert.Equal(Type.Brick, list.requisiteUIs[0].requisite.type);

		Row(Type.Brick, 1, 3, 4f);
		Assert.Equal("1", list.requisiteUIs[0].requisiteLabel.text);
		// A brick combo lowers that goal to 1 and sets the list's shake trigger.
		Assert.True(list.GetComponent<Animator>().GetBool(LevelRequisitesUI.hashed_TR_Shake));
	}

	[Fact]
	public void ScoreShowsTheNextTargetAndHighscoresAreListedByRank()
	{
		PlayerPrefs.SetString(ScoreManager.SURVIVAL_SCORES, "||500||250");
		UILabel current = null, next = null;
		Load(root =>
		{
			ScoreUI score = Add<ScoreUI>(root);
			current = score.currentScoreLabel = score.gameObject.AddComponent<UILabel>();
			next = score.nextScoreLabel = Add<UILabel>(score.gameObject, "Next");
		});
		ScoreManager scores = Object.FindObjectOfType<ScoreManager>();
		// The current score of 0 is shown with the next target above it, 250.
		Assert.Equal("0/ 250", current.text + " " + next.text);

		Row(Type.Water, 1, 3);
		Assert.Equal("100/ 250", current.text + " " + next.text);
		Row(Type.Brick, 2, 4);
		// Passing 250 moves the next target to 500.
		Assert.Equal("300/ 500", current.text + " " + next.text);
		Assert.Equal(2, scores.RankForScore(300));
		// Scores below zero get rank -1.
		Assert.Equal(-1, scores.RankForScore(-5));

		scores.StoreCurrentScore();
		scores.StoreSurvivalHighscore(119.6f);
		GameObject row = EngineHost.CreatePrefab("Row");
		HighscoreUI rowUI = row.AddComponent<HighscoreUI>();
		rowUI.rankLabel = row.AddComponent<UILabel>();
		rowUI.scoreLabel = Add<UILabel>(row, "Score");
		HighscoresUI table = Add<HighscoresUI>(new GameObject("Menu"));
		table.grid = table.gameObject.AddComponent<UIGrid>();
		table.highscorePrefab = row;
		EngineHost.RunFrames(3);

		List<string> shown = new List<string>();
		foreach (HighscoreUI line in table.GetComponentsInChildren<HighscoreUI>())
		{
			shown.Add(line.rankLabel.text + " " + line.scoreLabel.text);
		}
		// Scores are shown as minutes and seconds: 500 gives 08:20, 300 gives 05:00, 250 gives
		// 04:10, 119.6 gives 01:59 and 0 gives 00:00.
		Assert.Equal(new[] { "1 08:20", "2 05:00", "3 04:10", "4 01:59", "5 00:00" }, shown.GetRange(0, 5));
		// Storing the current score resets it to -1.
		Assert.Equal(-1f, scores.currentScore);
	}

	[Fact]
	public void SavingTheScoreKeepsTheSurvivalTimeStoredBefore()
	{
		Load();
		ScoreManager scores = Object.FindObjectOfType<ScoreManager>();
		Row(Type.Water, 1, 3);
		scores.StoreSurvivalHighscore(42f);
		GameObject screen = new GameObject("Result");
		ResultUI result = screen.AddComponent<ResultUI>();
		result.scoreLabel = screen.AddComponent<UILabel>();
		EngineHost.RunFrames(2);
		result.SaveCurrentScore();

		// The range [0..3] takes the first three entries: the saved score of 100 is added, and the
		// earlier 42 is kept.
		Assert.Equal(new[] { 100f, 42f, 0f }, System.Array.ConvertAll(ScoreManager.GetSurvivalScores(), s => s.score)[0..3]);
	}

	[Fact]
	public void SinglePlayerDropsAtItsOwnInterval()
	{
		Load(root => Get<PieceCreator>(root).singlePlayerTimeBetweenBlocks = 1f);
		EngineHost.RunSeconds(3.5f);
		// With one drop per second, three pieces are on the board after 3.5 seconds.
		Assert.Equal(3, Object.FindObjectsOfType<Piece>().Length);
	}
}
