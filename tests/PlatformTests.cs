/*
 * Exercises achievements, save files and version updates through a simulated engine host. Each
 * test starts a PlatformToolsManager for one platform, wires an AchievementsListener to a boss,
 * versus rules, survival rules or boards, and then fires game events by invoking their delegates
 * directly. Results are read back through Platform, through the dummy platform's PlayerPrefs keys,
 * or through SteamUserStats. The VersionUpdater tests build entries with Entry and record which
 * events run, and in what order, across scene loads.
 */
using System.Collections.Generic;
using System.IO;
using PlatformTools;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using A = PlatformTools.Achievements;

public class PlatformTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so the host is reset before every test. Tests that
	/// expect missing PlayerPrefs keys or zero counters depend on this.
	/// </summary>
	public PlatformTests()
	{
		EngineHost.Reset();
	}

	/// <summary>
	/// The object is created inactive so StandalonePlatform and Achievements are set before the
	/// manager's Awake and OnEnable run on SetActive(true). Two frames then let its startup finish.
	/// Some tests call this twice, and they expect the later call's platform to be the one in
	/// effect.
	/// </summary>
	static void StartPlatform(ExternalPlatforms platform, bool achievements = true)
	{
		GameObject go = new GameObject("PlatformTools");
		go.SetActive(false);
		PlatformToolsManager manager = go.AddComponent<PlatformToolsManager>();
		manager.StandalonePlatform = platform;
		manager.Achievements = achievements;
		go.SetActive(true);
		EngineHost.RunFrames(2);
	}

	/// <summary>
	/// Unlike the other builders, this object stays active, so PanelValidator's Awake runs before
	/// piecesPanel is assigned.
	/// </summary>
	static PanelValidator Board(string name)
	{
		GameObject go = new GameObject(name);
		PanelValidator validator = go.AddComponent<PanelValidator>();
		validator.piecesPanel = go.AddComponent<PiecesPanel>();
		return validator;
	}

	/// <summary>
	/// The listener is also built inactive so all of its references are in place when it enables. A
	/// null argument leaves that event source unwired. The params array becomes panelValidator as
	/// given, with the first board first.
	/// </summary>
	static AchievementsListener Listen(EnemyDamageable boss, VersusRules versus, SurvivalRules survival, params PanelValidator[] boards)
	{
		GameObject go = new GameObject("Achievements");
		go.SetActive(false);
		AchievementsListener listener = go.AddComponent<AchievementsListener>();
		listener.sceneEnemy = boss;
		listener.versusManager = versus;
		listener.survivalManager = survival;
		listener.panelValidator = boards;
		go.SetActive(true);
		EngineHost.RunFrames(1);
		return listener;
	}

	/// <summary>
	/// Calls the board's comboListeners delegate directly, as if the board had matched amount
	/// pieces of one type. For example, Combo(board, 5) is a five-piece Wood combo. The tests
	/// expect that combo to unlock REPOKER, and expect combos of 4 or 6 not to.
	/// </summary>
	static void Combo(PanelValidator board, int amount, Piece.PieceType type = Piece.PieceType.Wood)
	{
		List<Piece> pieces = new List<Piece>();
		for (int i = 0; i < amount; i++)
		{
			pieces.Add(PieceOf(type));
		}
		board.comboListeners(board, pieces, new ComboInfo(pieces, Piece.ComboResult.Type, board.piecesForCombo));
	}

	static Piece PieceOf(Piece.PieceType type)
	{
		Piece piece = new GameObject("Piece").AddComponent<Piece>();
		piece.type = type;
		return piece;
	}

	/// <summary>
	/// Left inactive so the player's own scripts never start. The BoxCollider is what the bomb test
	/// hands to the explode event as a hit target.
	/// </summary>
	static PlayerActionManager Player(int id)
	{
		GameObject go = new GameObject("Player" + id);
		go.SetActive(false);
		go.AddComponent<BoxCollider>();
		PlayerActionManager player = go.AddComponent<PlayerActionManager>();
		player.playerID = id;
		return player;
	}

	/// <summary>
	/// Unlocked asks whichever platform is active. Count reads the dummy platform's increment
	/// counter, keyed by the enum name (for example "AchDummyIncCountQUARRY"), and gives 0 when the
	/// key was never written.
	/// </summary>
	static bool Unlocked(A a) { return Platform.IsAchievementUnlocked(a); }
	static int Count(A a) { return PlayerPrefs.GetInt("AchDummyIncCount" + a); }

	/// <summary>
	/// The level stays inactive until VersusRules holds both players' panels. The listener then
	/// gets the rules and both boards, with P1 first.
	/// </summary>
	static (VersusRules, PanelValidator, PanelValidator) Versus()
	{
		PanelValidator p1 = Board("P1"), p2 = Board("P2");
		GameObject level = new GameObject("Level");
		level.SetActive(false);
		level.AddComponent<LevelManager>();
		VersusRules versus = level.AddComponent<VersusRules>();
		versus.panelP1 = p1.piecesPanel;
		versus.panelP2 = p2.piecesPanel;
		level.SetActive(true);
		Listen(null, versus, null, p1, p2);
		return (versus, p1, p2);
	}

	[Fact]
	public void PlayUnlocksAchievementsOnTheDummyPlatform()
	{
		// The tutorial-end prefab carries an UnlockAchievement for BIG_BANG. The checks at 0.4 s
		// and 0.6 s show that its unlock lands between those two times after it is instantiated.
		StartPlatform(ExternalPlatforms.PlayerprefsDummy);
		EnemyDamageable boss = new GameObject("Boss").AddComponent<EnemyDamageable>();
		PanelValidator board = Board("Board");
		Listen(boss, null, null, board);
		GameObject tutorialEnd = EngineHost.CreatePrefab("TutorialEnd");
		tutorialEnd.AddComponent<UnlockAchievement>().achievement = A.BIG_BANG;

		boss.Defeat();
		Combo(board, 5);
		Object.Instantiate(tutorialEnd);
		EngineHost.RunSeconds(0.4f);
		Assert.False(Unlocked(A.BIG_BANG));
		EngineHost.RunSeconds(0.2f);

		// The dummy platform marks each unlocked achievement with a 1 under "AchDummyAchieved"
		// plus its name. GIVE_ME_FIVE is incremental: one five-piece combo counts 1 but leaves it
		// locked.
		foreach (A a in new[] { A.BLACK_HAWK, A.BLACK_HAWK_M, A.REPOKER, A.BIG_BANG })
		{
			Assert.Equal(1, PlayerPrefs.GetInt("AchDummyAchieved" + a));
		}
		Assert.Equal(1, Count(A.GIVE_ME_FIVE));
		Assert.False(Unlocked(A.GIVE_ME_FIVE));
	}

	[Fact]
	public void PlayUnlocksAchievementsOnSteam()
	{
		// The Steam values are set before the platform starts, and the assert on BLACK_HAWK shows
		// that the start reads them. With REPOKERS at 99, one more five-piece combo brings it to
		// 100, and that is enough here for GIVE_ME_FIVE to read as unlocked.
		SteamUserStats.SetAchievement("BLACK_HAWK");
		SteamUserStats.SetStat("REPOKERS", 99);
		StartPlatform(ExternalPlatforms.Steam);
		Assert.True(Unlocked(A.BLACK_HAWK));
		Assert.False(Unlocked(A.BLACK_HAWK_M));
		EnemyDamageable boss = new GameObject("Boss").AddComponent<EnemyDamageable>();
		PanelValidator board = Board("Board");
		Listen(boss, null, null, board);

		boss.Defeat();
		Combo(board, 5);
		EngineHost.RunFrames(1);

		SteamUserStats.GetAchievement("BLACK_HAWK_M", out bool blackHawkM);
		SteamUserStats.GetAchievement("REPOKER", out bool repoker);
		SteamUserStats.GetStat("REPOKERS", out int fives);
		Assert.True(blackHawkM && repoker);
		Assert.Equal(100, fives);
		Assert.True(Unlocked(A.GIVE_ME_FIVE));
	}

	[Fact]
	public void SteamUserIsLoggedOnlyWhileTheApiRuns()
	{
		StartPlatform(ExternalPlatforms.Steam);
		// A fresh SteamPlatformManager reports the login state from the running SteamApiManager.
		// Unity destroys an object at the end of a frame, so one frame must pass before the state
		// reads false.
		SteamPlatformManager steam = new SteamPlatformManager();
		Assert.True(steam.UserIsLogged());
		Object.Destroy(Object.FindObjectOfType<SteamApiManager>().gameObject);
		EngineHost.RunFrames(1);
		Assert.False(steam.UserIsLogged());
	}

	[Fact]
	public void AchievementCallsDoNothingWhenOffOrWithoutAManager()
	{
		// With achievements turned off, both calls leave their keys absent. The default of -1
		// tells "never written" apart from a stored 0.
		StartPlatform(ExternalPlatforms.PlayerprefsDummy, false);
		Platform.UnlockAchievement(A.DUEL);
		Platform.IncrementAchievement(A.QUARRY);
		Assert.False(Unlocked(A.DUEL));
		Assert.Equal(-1, PlayerPrefs.GetInt("AchDummyAchievedDUEL", -1));
		Assert.Equal(-1, PlayerPrefs.GetInt("AchDummyIncCountQUARRY", -1));

		// Starting the dummy and then GooglePlay leaves no platform set. The dummy's keys stay
		// unwritten, so the earlier dummy start is not what takes the calls.
		StartPlatform(ExternalPlatforms.PlayerprefsDummy);
		StartPlatform(ExternalPlatforms.GooglePlay);
		Assert.False(Platform.IsPlatformSet());
		Platform.UnlockAchievement(A.DUEL);
		Platform.IncrementAchievement(A.QUARRY);
		Assert.False(Unlocked(A.DUEL));
		Assert.Equal(-1, PlayerPrefs.GetInt("AchDummyAchievedDUEL", -1));
	}

	[Fact]
	public void DummyIncrementsPersistAndUnlockAtTheirCount()
	{
		StartPlatform(ExternalPlatforms.PlayerprefsDummy);
		// The count of 19 is stored in PlayerPrefs, so it outlives the second manager. The
		// twentieth increment then unlocks RANDOM_FIGHTERS and writes its achieved flag.
		Platform.IncrementAchievement(A.RANDOM_FIGHTERS, 19);
		StartPlatform(ExternalPlatforms.PlayerprefsDummy);
		Assert.False(Unlocked(A.RANDOM_FIGHTERS));
		Platform.IncrementAchievement(A.RANDOM_FIGHTERS);
		Assert.True(Unlocked(A.RANDOM_FIGHTERS));
		Assert.Equal(1, PlayerPrefs.GetInt("AchDummyAchievedRANDOM_FIGHTERS"));
	}

	[Fact]
	public void DummySavesGoToFilesAndAMissingOneReadsAsFailed()
	{
		// The dummy manager is used without any manager object or frames, and the asserts follow
		// at once. The test therefore expects its callbacks to run before each call returns.
		// Reading a file that was never written reports ok as false.
		DummyPlatformManager dummy = new DummyPlatformManager();
		string file = Path.Combine(Application.persistentDataPath, "save.bin");
		bool written = false, found = true;
		byte[] read = null;
		dummy.WriteSaveGame(file, new byte[] { 1, 2 }, System.TimeSpan.Zero, ok => written = ok);
		dummy.ReadSaveGame(file, (ok, data) => read = data);
		dummy.ReadSaveGame(file + ".old", (ok, data) => found = ok);
		Assert.True(written);
		Assert.Equal(new byte[] { 1, 2 }, read);
		Assert.False(found);
	}

	[Fact]
	public void BossHitBeforeItsKillGivesOnlyBlackHawk()
	{
		StartPlatform(ExternalPlatforms.PlayerprefsDummy);
		EnemyDamageable boss = new GameObject("Boss").AddComponent<EnemyDamageable>();
		Listen(boss, null, null, Board("Board"));
		// A hit taken before the defeat unlocks nothing by itself. It keeps BLACK_HAWK_M locked,
		// while an unhit defeat (as in the first test) unlocks both.
		boss.OnHitReceived(1);
		Assert.False(Unlocked(A.BLACK_HAWK));
		boss.Defeat();
		Assert.True(Unlocked(A.BLACK_HAWK));
		Assert.False(Unlocked(A.BLACK_HAWK_M));
	}

	[Fact]
	public void VersusCleanWinUnlocksItsAchievements()
	{
		StartPlatform(ExternalPlatforms.PlayerprefsDummy);
		(VersusRules versus, PanelValidator p1, PanelValidator p2) = Versus();
		// P2 meets its requisites maxLevel times. P1 then makes a five-piece combo, and P2's panel
		// reports full. Together these give all four versus achievements and one RANDOM_FIGHTERS
		// count.
		for (int i = 0; i < versus.maxLevel; i++)
		{
			versus.OnRequisitesDone(null, p2.piecesPanel);
		}
		Combo(p1, 5);
		p2.piecesPanel.panelFullListeners(p2.piecesPanel);

		foreach (A a in new[] { A.TAKE_THIS, A.DUEL, A.NO_CHANCE, A.OVER_9000 })
		{
			Assert.True(Unlocked(a), a.ToString());
		}
		Assert.Equal(1, Count(A.RANDOM_FIGHTERS));
	}

	[Fact]
	public void NearMissesUnlockNothingExtra()
	{
		StartPlatform(ExternalPlatforms.PlayerprefsDummy);
		(VersusRules versus, PanelValidator p1, PanelValidator p2) = Versus();
		// Combos of 4 and 6 pieces miss REPOKER. A single challenge and a single requisites round
		// fall short of NO_CHANCE and OVER_9000. DUEL still unlocks when P2's panel fills.
		Combo(p1, 4);
		Combo(p1, 6);
		versus.OnChallengeDone(null, p1.piecesPanel);
		versus.OnRequisitesDone(null, p2.piecesPanel);
		p2.piecesPanel.panelFullListeners(p2.piecesPanel);

		Assert.True(Unlocked(A.DUEL));
		Assert.False(Unlocked(A.REPOKER));
		Assert.False(Unlocked(A.NO_CHANCE));
		Assert.False(Unlocked(A.OVER_9000));
	}

	[Fact]
	public void SurvivalTimeUnlocksEachTierPastItsThreshold()
	{
		StartPlatform(ExternalPlatforms.PlayerprefsDummy);
		PanelValidator board = Board("Board");
		GameObject level = new GameObject("Level");
		level.AddComponent<LevelManager>();
		SurvivalRules rules = level.AddComponent<SurvivalRules>();
		Listen(null, null, rules, board);
		// Each frame now lasts half a second. Subtracting Time.time brings the clock to about 302
		// s, whatever the startup frames used. The later 120 s, to about 422 s, shows that
		// DAMN_IM_GOOD's threshold lies between those two times.
		EngineHost.frameDeltaTime = 0.5f;

		EngineHost.RunSeconds(302f - Time.time);
		Assert.True(Unlocked(A.PIECE_OF_CAKE));
		Assert.True(Unlocked(A.LETS_ROCK));
		Assert.False(Unlocked(A.DAMN_IM_GOOD));
		EngineHost.RunSeconds(120f);
		Assert.True(Unlocked(A.DAMN_IM_GOOD));
	}

	[Fact]
	public void BombsCountByWhatTheyHitAndOnlyDynamitePlacementsCount()
	{
		StartPlatform(ExternalPlatforms.PlayerprefsDummy);
		Listen(null, null, null, Board("Board"));
		PlayerActionManager owner = Player(0), other = Player(1);
		GameObject go = new GameObject("Dynamite");
		go.SetActive(false);
		// The dynamite stays inactive, so only its player field matters when explodeListeners is
		// invoked by hand with a list of hit colliders and a count.
		PowerUp_Dynamite dynamite = go.AddComponent<PowerUp_Dynamite>();
		dynamite.player = owner;

		// Hitting only its owner with a count of 8 gives LABORAL_ACCIDENT alone. Hitting the other
		// player with a count of 9 gives AREA_OF_EFFECT and BIG_BANG.
		PowerUp_Dynamite.explodeListeners(dynamite, new Collider[] { owner.GetComponent<Collider>() }, 8);
		Assert.True(Unlocked(A.LABORAL_ACCIDENT));
		Assert.False(Unlocked(A.AREA_OF_EFFECT));
		Assert.False(Unlocked(A.BIG_BANG));
		PowerUp_Dynamite.explodeListeners(dynamite, new Collider[] { other.GetComponent<Collider>() }, 9);
		Assert.True(Unlocked(A.AREA_OF_EFFECT));
		Assert.True(Unlocked(A.BIG_BANG));

		// A hammer use and a dynamite use leave GRENADIER at 1, so the hammer use is not counted.
		PowerUp.useListeners(new GameObject("Hammer").AddComponent<PowerUp_Hammer>());
		PowerUp.useListeners(dynamite);
		Assert.Equal(1, Count(A.GRENADIER));
	}

	[Fact]
	public void HammerHitsCountTowardQuarryMulticolorAndFriendship()
	{
		StartPlatform(ExternalPlatforms.PlayerprefsDummy);
		Listen(null, null, null, Board("Board"));
		// The ints 0 to 6 are cast to the first seven PieceType values. MULTICOLOR stays locked
		// until the seventh type is hit, and every hit adds 1 to QUARRY.
		for (int t = 0; t < 7; t++)
		{
			Assert.False(Unlocked(A.MULTICOLOR));
			PowerUp_Hammer.hitListeners(null, PieceOf((Piece.PieceType)t).transform);
		}
		Assert.True(Unlocked(A.MULTICOLOR));
		Assert.Equal(7, Count(A.QUARRY));
		PowerUp_Hammer.hitListeners(null, Player(1).transform);
		Assert.Equal(1, Count(A.DANGEROUS_FRIENDSHIP));
	}

	[Fact]
	public void ListenerLeftWithItsSceneHearsNoMoreStaticEvents()
	{
		StartPlatform(ExternalPlatforms.PlayerprefsDummy);
		// The listener exists only in the Game scene, so loading Menu destroys it, and one frame
		// completes that. The null-conditional Invoke covers the delegate being left with no
		// subscribers. A count of 0 shows that the destroyed listener no longer reacts.
		EngineHost.RegisterScene("Game", () => Listen(null, null, null, Board("Board")));
		EngineHost.RegisterScene("Menu", null);
		Application.LoadLevel("Game");
		Application.LoadLevel("Menu");
		EngineHost.RunFrames(1);
		PowerUp_Hammer.hitListeners?.Invoke(null, Player(1).transform);
		Assert.Equal(0, Count(A.DANGEROUS_FRIENDSHIP));
	}

	/// <summary>
	/// Each entry gets its own UnityEvent with one runtime listener.
	/// </summary>
	static VersionUpdater.VersionToEvents Entry(int version, int major, int minor, UnityAction call)
	{
		VersionUpdater.VersionToEvents entry = new VersionUpdater.VersionToEvents { version = version, majorRevision = major, minorRevision = minor, events = new UnityEvent() };
		entry.events.AddListener(call);
		return entry;
	}

	[Theory]
	[InlineData(ExternalPlatforms.Steam)]
	[InlineData(ExternalPlatforms.PlayerprefsDummy)]
	public void VersionUpdateMirrorsProgressToTheUserFileAndBack(ExternalPlatforms platform)
	{
		// Runs once on Steam and once on the dummy platform. The Boot scene rebuilds
		// PlayerProgress with saveToFile on, plus a VersionUpdater whose 1.0.0 entry calls
		// UpdateInfo and then SaveInfo, the second listener added.
		StartPlatform(platform);
		int noUpdate = 0;
		EngineHost.RegisterScene("Boot", () =>
		{
			GameObject go = new GameObject("Version");
			go.SetActive(false);
			PlayerProgress progress = go.AddComponent<PlayerProgress>();
			progress.saveToFile = true;
			VersionUpdater updater = go.AddComponent<VersionUpdater>();
			updater.eventsByVersion = new[] { Entry(1, 0, 0, progress.UpdateInfo) };
			updater.eventsByVersion[0].events.AddListener(progress.SaveInfo);
			updater.noUpdateNeededEvents.AddListener(() => noUpdate++);
			go.SetActive(true);
		});
		// Three keys are seeded, but the file lines show that only the survival scores and the max
		// level are mirrored, in that order, and CTYPE_0 is not.
		PlayerPrefs.SetString(PlayerProgress.SURVIVAL_SCORES, "|300|120");
		PlayerPrefs.SetInt(PlayerProgress.MAX_LEVEL_UNLOCKED, 4);
		PlayerPrefs.SetInt("CTYPE_0", 1);

		Application.LoadLevel("Boot");
		EngineHost.RunFrames(3);
		// On Steam the file goes in a folder named by the user id under persistentDataPath; on the
		// dummy platform it goes in persistentDataPath itself.
		string folder = platform == ExternalPlatforms.Steam ? Path.Combine(Application.persistentDataPath, Platform.GetUserId()) : Application.persistentDataPath;
		string file = Path.Combine(folder, PlayerProgress.playerPrefsFileName);
		Assert.Equal(new[] { "SURVIVAL_SCORES;|300|120", "MaxUnlockedLevel;4" }, File.ReadAllLines(file));

		// With every pref wiped, the next boot restores both values from the file, and the
		// no-update event stays unfired. A third boot with the prefs intact fires
		// noUpdateNeededEvents once.
		PlayerPrefs.DeleteAll();
		Application.LoadLevel("Boot");
		EngineHost.RunFrames(3);
		Assert.Equal("|300|120", PlayerPrefs.GetString(PlayerProgress.SURVIVAL_SCORES));
		Assert.Equal(4, UnlockNextLevel.MaxUnlockedLevel());
		Assert.Equal(0, noUpdate);

		Application.LoadLevel("Boot");
		EngineHost.RunFrames(3);
		Assert.Equal(1, noUpdate);
	}

	[Fact]
	public void VersionUpdaterRunsEntriesUpToTheBuildThenCompletes()
	{
		// The entries bracket the build number: an older version with high revisions, this exact
		// build, a higher minor, a higher major and the next version. The expected order is that
		// the older entry and this build's entry run in array order, the three newer ones are
		// skipped, and updateCompleteListeners fire before completedEvents.
		int v = BuildVersionNumbering.version, major = BuildVersionNumbering.majorRevision, minor = BuildVersionNumbering.minorRevision;
		List<string> ran = new List<string>();
		GameObject go = new GameObject("Version");
		go.SetActive(false);
		VersionUpdater updater = go.AddComponent<VersionUpdater>();
		updater.eventsByVersion = new[]
		{
			Entry(v - 1, 9, 9, () => ran.Add("older")),
			Entry(v, major, minor, () => ran.Add("this")),
			Entry(v, major, minor + 1, () => ran.Add("minor")),
			Entry(v, major + 1, 0, () => ran.Add("major")),
			Entry(v + 1, 0, 0, () => ran.Add("next")),
		};
		updater.updateCompleteListeners += () => ran.Add("listeners");
		updater.completedEvents.AddListener(() => ran.Add("completed"));
		updater.noUpdateNeededEvents.AddListener(() => ran.Add("none"));
		go.SetActive(true);
		EngineHost.RunFrames(6);
		Assert.Equal(new[] { "older", "this", "listeners", "completed" }, ran);
	}
}
