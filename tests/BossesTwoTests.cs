/*
 * Runs the titan, twins and gyrocopter bosses in a simulated engine and checks each one's attacks,
 * damage and death. Each Load...Scene method hand-builds prefabs from bare GameObjects and
 * components. It then registers a setup callback with LevelScene, loads the level and runs one
 * frame, so every field the callback assigns is in place before the test starts stepping time. The
 * tests advance time with RunUntil or RunSeconds. They call OnAnimationEnded and similar hooks
 * directly, because the bare Animators they add play no clips. The fields titanPrefab,
 * magicPrefab, sun, gyro and screen carry objects made during loading to the helpers and asserts
 * that follow.
 */
using System;
using Rewired;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BossesTwoTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this reset runs before each test and clears
	/// scenes, objects and input left by the previous one.
	/// </summary>
	public BossesTwoTests()
	{
		EngineHost.Reset();
	}

	/// <summary>
	/// Passing false to SetParent keeps the new child's local transform at identity, so it sits
	/// exactly at the parent's position.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	/// <summary>
	/// Checks the condition before each frame at 60 frames per simulated second, then once more
	/// after the last frame. For example, 3 seconds means 180 checks inside the loop plus one final
	/// check. It returns false if the condition never held, and the caller's Assert.True then
	/// fails.
	/// </summary>
	static bool RunUntil(Func<bool> done, float seconds)
	{
		for (int i = 0; i < seconds * 60; i++)
		{
			if (done()) return true;
			EngineHost.RunFrames(1);
		}
		return done();
	}

	/// <summary>
	/// Holds the axis for player 0 for 0.2 s, then releases it and waits another 0.2 s, so one call
	/// moves the player by one step before the next input.
	/// </summary>
	static void Walk(int axis, float value)
	{
		InputHost.SetAxis(0, axis, value);
		EngineHost.RunSeconds(0.2f);
		InputHost.SetAxis(0, axis, 0);
		EngineHost.RunSeconds(0.2f);
	}

	/// <summary>
	/// Both properties search the scene on every read, so after each reset and level load they
	/// return that scene's panel and creator.
	/// </summary>
	static PiecesPanel Panel { get { return Object.FindObjectOfType<PiecesPanel>(); } }
	static PieceCreator Creator { get { return Object.FindObjectOfType<PieceCreator>(); } }

	/// <summary>
	/// Every piece prefab gets Head, Laser and Model children. Only a TitanPiece is also wired with
	/// its head as the rotation transform, an Animator for the laser, the model Animator and a
	/// trigger collider on the laser.
	/// </summary>
	static GameObject PiecePrefab<T>(string name) where T : Piece
	{
		GameObject piece = LevelScene.PiecePrefab<T>(name);
		GameObject head = Child(piece, "Head");
		GameObject laser = Child(head, "Laser");
		Animator model = Child(piece, "Model").AddComponent<Animator>();
		if (piece.GetComponent<T>() is TitanPiece titanPiece)
		{
			titanPiece.rotationTransform = head.transform;
			titanPiece.laserAnimator = head.AddComponent<Animator>();
			titanPiece.pieceAnimator = model;
			BoxCollider ray = laser.AddComponent<BoxCollider>();
			ray.isTrigger = true;
			// The trigger box is 20 by 20 across, so once the laser object is active it covers a
			// wide area of the board.
			ray.size = new Vector3(20, 1, 20);
			titanPiece.laser = laser.AddComponent<TitanLaser>();
			// The laser starts inactive, and the test turns it on itself when the attack flag is
			// set.
			laser.SetActive(false);
		}
		return piece;
	}

	GameObject titanPrefab;

	/// <summary>
	/// Sets the titan piece timers to 2 s between lasers and 1 s each for rotating and shooting. It
	/// also puts a TitanPieceNotifier on the model so tests can end overheat by hand. The titan
	/// local is filled in when the level load runs the callback.
	/// </summary>
	Titan LoadTitanScene(int lifes)
	{
		Titan titan = null;
		titanPrefab = PiecePrefab<TitanPiece>("TitanPiece");
		TitanPiece prefab = titanPrefab.GetComponent<TitanPiece>();
		prefab.secondsBetweenLasers = 2;
		prefab.secondsRotating = prefab.secondsShootingLaser = 1;
		prefab.pieceAnimator.gameObject.AddComponent<TitanPieceNotifier>().titanPiece = prefab;
		LevelScene.Register(root =>
		{
			PieceCreator creator = root.GetComponentsInChildren<PieceCreator>(true)[0];
			// No starting pieces and 1000 s between drops keep the board empty except for pieces
			// the test places.
			creator.startingPieces = 0;
			creator.timeBetweenBlocks = 1000;
			// Gives the player prefab a collider, so the laser's trigger box has something to
			// overlap.
			GameSetupManager.instance.playerPrefab.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1, 0.8f);
			GameObject go = Child(root, "Titan");
			Child(go, "Body").AddComponent<Animator>();
			titan = go.AddComponent<Titan>();
			titan.panel = creator.panel;
			titan.kingAnimator = Child(go, "King").AddComponent<Animator>();
			titan.shakeAttackAnimator = Child(go, "Shake").AddComponent<Animator>();
			titan.smokeAttackAnimator = Child(go, "Smoke").AddComponent<Animator>();
			titan.vulnerableSpot = Child(go, "Spot").transform;
			// The vulnerable spot sits at x = -30. The combo test checks that the pieces turn to
			// face this point.
			titan.vulnerableSpot.position = new Vector3(-30, 0, 0);
			titan.damageable = go.AddComponent<EnemyDamageable>();
			titan.damageable.lifes = lifes;
			titan.secondsIdle = 1;
		});
		Application.LoadLevel(LevelScene.Name);
		EngineHost.RunFrames(1);
		return titan;
	}

	TitanPiece[] Titans(int y, params Piece.PieceItem[] items)
	{
		// The column is 2 plus the item's index in items. Three items go to x = 2, 3 and 4 on row
		// y, and all use titanPrefab.
		return Array.ConvertAll(items, item => (TitanPiece)Creator.CreatePieceAt(2 + Array.IndexOf(items, item), y, Piece.PieceType.Titan, item, titanPrefab));
	}

	/// <summary>
	/// Returns the signed shortest turn from one yaw to another, in the range [-180, 180). C#'s %
	/// keeps the sign of the dividend, so adding 540 makes the value positive before the second %.
	/// Example: from 350 to 10 gives (-340 + 540) % 360 - 180 = 20.
	/// </summary>
	static float Turn(float from, float to) { return ((to - from) % 360 + 540) % 360 - 180; }

	[Fact]
	public void TitanAttacksInTurnItsPiecesShootThePlayerAndAComboKillsIt()
	{
		Titan titan = LoadTitanScene(1);
		// The titan object has no Animator of its own, and Body is its first child with one, so
		// this returns the body animator.
		Animator body = titan.GetComponentInChildren<Animator>();
		Assert.True(RunUntil(() => titan.state == Titan.State.Attacking, 3));
		Assert.True(body.GetBool(Titan.hashed_TR_Shake) && titan.kingAnimator.GetBool(Titan.hashed_TR_Shake));
		// The body's blend position must land on a quarter step between 0 and 1.
		Assert.Contains(body.GetFloat(Titan.hashed_BT_Position), new[] { 0f, 0.25f, 0.5f, 0.75f, 1f });
		titan.OnAnimationEnded();
		Assert.True(RunUntil(() => titan.currentAttack == Titan.TitanAttacks.Smoke, 3));
		Assert.True(body.GetBool(Titan.hashed_TR_Smoke) && titan.state == Titan.State.Positioning);

		PlayerMoveController player = Object.FindObjectOfType<PlayerMoveController>();
		// Stores the player's starting tile, to show later that the laser pushed the player off
		// it.
		PieceTile corner = player.tile;
		TitanPiece shooter = Titans(2, Piece.PieceItem.Saw)[0];
		Assert.True(RunUntil(() => shooter.state == TitanPiece.State.Rising, 5));
		Assert.True(shooter.pieceAnimator.GetBool(TitanPiece.hashed_B_Risen) && shooter.laserAnimator.GetBool(TitanPiece.hashed_B_Charge));
		// Stores the head's yaw before rotating, so the test can check for a 90-degree turn within
		// 3 degrees.
		float yaw = shooter.rotationTransform.eulerAngles.y;
		shooter.OnAnimationEnded();
		Assert.True(RunUntil(() => shooter.state == TitanPiece.State.Shooting, 2));
		Assert.InRange(Turn(yaw + 90, shooter.rotationTransform.eulerAngles.y), -3f, 3f);
		// Copies the laser animator's attack flag onto the laser object, which is what lets the
		// trigger box reach the player.
		shooter.laser.gameObject.SetActive(shooter.laserAnimator.GetBool(TitanPiece.hashed_B_Attack));
		EngineHost.RunFrames(3);
		Assert.NotEqual(corner, player.tile);
		// After the hit, the player must stand on a different tile that is one of the panel's
		// corners.
		Assert.Contains(player.tile, Panel.GetCorners());
		Assert.True(RunUntil(() => shooter.state == TitanPiece.State.Lowering, 1.2f));

		bool dead = false;
		// The titan was loaded with one life, so a single combo must fire the death listeners.
		titan.damageable.deathListeners += (d, lost) => dead = true;
		TitanPiece[] combo = Titans(4, Piece.PieceItem.Shovel, Piece.PieceItem.PickAxe, Piece.PieceItem.Mallet);
		Assert.True(RunUntil(() => combo[0].state == TitanPiece.State.Rising, 3));
		Array.ForEach(combo, p => p.OnAnimationEnded());
		Assert.True(RunUntil(() => titan.state == Titan.State.Damaged, 2));
		Assert.True(dead && titan.damageable.isDead && body.GetBool(Titan.hashed_TR_Damaged));
		// Each combo piece's head must point within 5 degrees of the yaw from that piece to the
		// vulnerable spot.
		Array.ForEach(combo, p => Assert.InRange(Turn(Quaternion.LookRotation(titan.vulnerableSpot.position - p.transform.position).eulerAngles.y, p.rotationTransform.eulerAngles.y), -5f, 5f));
		Assert.True(RunUntil(() => combo[2].state == TitanPiece.State.Overheat, 1));
		Assert.True(combo[0].pieceAnimator.GetBool(Piece.hashed_TR_Combo));
		// Overheat ends through each piece's notifier. Two frames later, Unity's overloaded ==
		// reports the destroyed pieces as null.
		Array.ForEach(combo, p => p.pieceAnimator.GetComponent<TitanPieceNotifier>().EndOverheat());
		EngineHost.RunFrames(2);
		Array.ForEach(combo, p => Assert.True(p == null));
	}

	[Fact]
	public void TitanLosesALifeForAComboWhateverComboCameBetweenButNoneWhileDamaged()
	{
		Titan titan = LoadTitanScene(3);
		// Titan pieces on row 4 first; then an ordinary water combo is made on row 2 while they
		// rise.
		TitanPiece[] combo = Titans(4, Piece.PieceItem.Shovel, Piece.PieceItem.PickAxe, Piece.PieceItem.Mallet);
		Assert.True(RunUntil(() => combo[0].state == TitanPiece.State.Rising, 3));
		for (int x = 2; x < 5; x++)
		{
			// Casting x to the item enum gives the three water pieces the items with values 2, 3
			// and 4.
			Creator.CreatePieceAt(x, 2, Piece.PieceType.Water, (Piece.PieceItem)x);
		}
		EngineHost.RunSeconds(2);
		// The water combo has cleared by now, so its middle tile is empty.
		Assert.Null(Panel.PieceAt(3, 2));
		Array.ForEach(combo, p => p.OnAnimationEnded());
		Assert.True(RunUntil(() => combo[0].state == TitanPiece.State.Overheat, 3));
		// The titan combo still costs one life after the water combo in between: 3 lives become 2.
		Assert.Equal(2, titan.damageable.currentLifes);

		combo = Titans(5, Piece.PieceItem.Shovel, Piece.PieceItem.PickAxe, Piece.PieceItem.Mallet);
		Assert.True(RunUntil(() => combo[0].state == TitanPiece.State.Rising, 3));
		Array.ForEach(combo, p => p.OnAnimationEnded());
		Assert.True(RunUntil(() => combo[0].state == TitanPiece.State.Overheat, 3));
		// The second titan combo lands while the titan is still Damaged, so its life count stays
		// at 2.
		Assert.Equal(Titan.State.Damaged, titan.state);
		Assert.Equal(2, titan.damageable.currentLifes);
	}

	[Fact]
	public void AComboOfTitanPiecesOfAnotherTypeShootsWithoutHittingTheTitan()
	{
		Titan titan = LoadTitanScene(3);
		Piece.PieceItem[] items = { Piece.PieceItem.Shovel, Piece.PieceItem.PickAxe, Piece.PieceItem.Mallet };
		// These pieces use the titan prefab but have the Water type. They rise and shoot like
		// titan pieces, but must not hurt the titan.
		TitanPiece[] combo = Array.ConvertAll(items, item => (TitanPiece)Creator.CreatePieceAt(2 + Array.IndexOf(items, item), 4, Piece.PieceType.Water, item, titanPrefab));
		Assert.True(RunUntil(() => combo[0].state == TitanPiece.State.Rising, 3));
		System.IO.StringWriter output = new System.IO.StringWriter();
		System.IO.TextWriter console = Console.Out;
		// Console output is captured, so the test can fail if any exception text is written while
		// the combo runs.
		Console.SetOut(output);
		try
		{
			Array.ForEach(combo, p => p.OnAnimationEnded());
			Assert.True(RunUntil(() => combo[0].state == TitanPiece.State.Overheat, 3));
		}
		finally
		{
			// The console is restored in finally, so a failing assert cannot leave later tests
			// writing into this buffer.
			Console.SetOut(console);
		}
		Assert.DoesNotContain("Exception", output.ToString());
		Assert.Equal(3, titan.damageable.currentLifes);
	}

	GameObject magicPrefab;
	Light sun;

	TwinsController LoadTwinsScene(int lifes)
	{
		TwinsController twins = null;
		magicPrefab = PiecePrefab<MagicPiece>("Magic");
		MagicPiece magic = magicPrefab.GetComponent<MagicPiece>();
		// PiecePrefab adds no Animator to the head of non-titan pieces, so index 0 is the model's
		// Animator, used here for both fields.
		magic.magicAnimator = magic.pieceTypeAnimator = magicPrefab.GetComponentsInChildren<Animator>(true)[0];
		GameObject glow = EngineHost.CreatePrefab("TileGlow");
		GameObject glowLight = Child(glow, "Light");
		ParticleSystem sparks = Child(glow, "Sparks").AddComponent<ParticleSystem>();
		// A one-second lifetime for the sparks keeps each glow effect short.
		sparks.startLifetime = 1;
		glow.AddComponent<TwinTileEffect>().light = glowLight.AddComponent<Light>();
		GameObject ball = EngineHost.CreatePrefab("Fireball");
		TwinFireball fireball = ball.AddComponent<TwinFireball>();
		fireball.moveController = ball.AddComponent<MoveController>();
		fireball.lookAt = ball.AddComponent<LookAtPosition>();
		LevelScene.Register(root =>
		{
			PieceCreator creator = root.GetComponentsInChildren<PieceCreator>(true)[0];
			creator.startingPieces = 0;
			creator.timeBetweenBlocks = 1000;
			// With this off, the test can move the player before it calls StartLevel.
			root.GetComponentsInChildren<LevelManager>(true)[0].startOnInitialize = false;
			GameObject go = Child(root, "Twins");
			LightEffect darken = go.AddComponent<LightEffect>();
			// The sun light is kept in a field, so the assertions can read how it dims and
			// recovers.
			darken.lightsToChange = new[] { sun = Child(root, "Sun").AddComponent<Light>() };
			LightEffectAnimator magic = go.AddComponent<LightEffectAnimator>();
			magic.duration = 1;
			twins = go.AddComponent<TwinsController>();
			twins.panel = creator.panel;
			twins.specialPieceType = Piece.PieceType.Magic;
			twins.tileEffectPrefab = glow;
			twins.darkenEffect = darken;
			twins.secondsBetweenMagic = 4;
			twins.damageable = go.AddComponent<EnemyDamageable>();
			twins.damageable.lifes = lifes;
			twins.twinA = Twin(go, "A", magic, ball);
			twins.twinB = Twin(go, "B", magic, ball);
		});
		Application.LoadLevel(LevelScene.Name);
		EngineHost.RunFrames(1);
		return twins;
	}

	static Twin Twin(GameObject parent, string name, LightEffectAnimator magic, GameObject ball)
	{
		// This method is named Twin like the type, so the tests reach the type's State values and
		// hashes through global::Twin.
		GameObject go = Child(parent, name);
		Twin twin = go.AddComponent<Twin>();
		twin.animator = go.AddComponent<Animator>();
		// The panel is read from the TwinsController on the same object, so its panel must already
		// be set, as the scene callback does before it calls this.
		twin.panel = magic.GetComponent<TwinsController>().panel;
		twin.magicEffect = magic;
		twin.fireballPrefab = ball;
		return twin;
	}

	static PieceTile[] Marks()
	{
		// Sorting by x*10+y orders the tiles by column and then by row while y is below 10. For
		// example, (2,3) gives 23 and comes before (3,1), which gives 31. The middle mark
		// therefore lands at index 1.
		PieceTile[] tiles = Array.ConvertAll(Object.FindObjectsOfType<TwinTileEffect>(), e => Panel.GetTileAt(e.transform.position));
		Array.Sort(tiles, (a, b) => (a.x * 10 + a.y).CompareTo(b.x * 10 + b.y));
		return tiles;
	}

	MagicPiece Magic(int x, int y, Piece.PieceItem item)
	{
		return (MagicPiece)Creator.CreatePieceAt(x, y, Piece.PieceType.Magic, item, magicPrefab);
	}

	[Fact]
	public void TwinsMarkTilesCastMagicThrowFireballsAndLoseALifeToAComboOnTheMarks()
	{
		TwinsController twins = LoadTwinsScene(2);
		PlayerMoveController player = Object.FindObjectOfType<PlayerMoveController>();
		Walk(InputMappings.Horizontal, -1);
		Walk(InputMappings.Vertical, 1);
		Walk(InputMappings.Vertical, 1);
		LevelManager.instance.StartLevel();
		PieceTile[] marks = Marks();
		// The step from the first to the second mark. Requiring |dx|+|dy| == 1 with the same step
		// again to the third means the three marks are adjacent in a straight line.
		int dx = marks[1].x - marks[0].x, dy = marks[1].y - marks[0].y;
		Assert.Equal(3, marks.Length);
		Assert.True(Math.Abs(dx) + Math.Abs(dy) == 1 && marks[2].x - marks[1].x == dx && marks[2].y - marks[1].y == dy);
		// Three different items on the three marks make the combo that must cost a life within 2
		// seconds.
		MagicPiece first = Magic(marks[0].x, marks[0].y, Piece.PieceItem.Shovel);
		Magic(marks[1].x, marks[1].y, Piece.PieceItem.PickAxe);
		Magic(marks[2].x, marks[2].y, Piece.PieceItem.Mallet);
		TwinTileEffect glow = Object.FindObjectOfType<TwinTileEffect>();
		Assert.True(RunUntil(() => twins.damageable.currentLifes == 1, 2));
		Assert.True(first.magicAnimator.GetBool(MagicPiece.hashed_B_Active));
		EngineHost.RunSeconds(0.5f);
		// The three old glows are still fading while three new marks appear, which gives six
		// effects.
		Assert.Equal(6, Object.FindObjectsOfType<TwinTileEffect>().Length);
		Assert.True(glow.light.intensity <= 0.01f);
		EngineHost.RunSeconds(0.6f);
		Assert.True(glow == null);
		// NotEqual compares the arrays element by element, so the new marks must differ from the
		// old ones.
		Assert.NotEqual(marks, Marks());

		Assert.True(RunUntil(() => twins.twinA.state == global::Twin.State.Magic || twins.twinB.state == global::Twin.State.Magic, 3));
		// Whichever twin entered Magic first is the caster, and the other one is expected to
		// support it.
		Twin caster = twins.twinA.state == global::Twin.State.Magic ? twins.twinA : twins.twinB, helper = caster == twins.twinA ? twins.twinB : twins.twinA;
		EngineHost.RunSeconds(0.5f);
		Assert.True(caster.animator.GetBool(global::Twin.hashed_B_Magic) && helper.animator.GetBool(global::Twin.hashed_B_Support));
		glow = Object.FindObjectOfType<TwinTileEffect>();
		// During magic the sun and ambient light dim while the mark's glow brightens.
		Assert.True(sun.intensity < 0.5f && RenderSettings.ambientLight.r < 0.1f && glow.light.intensity > 0.5f);
		Assert.True(RunUntil(() => caster.state != global::Twin.State.Magic, 1));
		Assert.True(sun.intensity == 1 && helper.state != global::Twin.State.Support && glow.light.intensity < 0.01f);

		// Fireballs are turned off on the caster, so any ball must come from the helper.
		caster.castFireBalls = false;
		InputHost.SetAxis(0, InputMappings.Horizontal, 1);
		EngineHost.RunSeconds(0.2f);
		InputHost.SetAxis(0, InputMappings.Horizontal, 0);
		Assert.True(player.tile.isPeripheralTile && helper.state == global::Twin.State.ThrowingBall);
		Assert.Single(Object.FindObjectsOfType<TwinFireball>());
		Assert.True(RunUntil(() => Array.IndexOf(Panel.GetCorners(), player.tile) >= 0, 4));
		Assert.NotEqual(global::Twin.State.ThrowingBall, caster.state); // it throws none and goes on idling and moving
	}

	[Fact]
	public void TwinsLoseALifeOnlyToAComboWithThreePiecesOnTheMarks()
	{
		TwinsController twins = LoadTwinsScene(2);
		LevelManager.instance.StartLevel();
		PieceTile[] marks = Marks();
		int dx = marks[1].x - marks[0].x, dy = marks[1].y - marks[0].y;
		// This tile is one step back from the first mark, so it is off the marks. The three pieces
		// make a line with only two of them on marks.
		Magic(marks[0].x - dx, marks[0].y - dy, Piece.PieceItem.Saw);
		Magic(marks[1].x, marks[1].y, Piece.PieceItem.PickAxe);
		MagicPiece middle = Magic(marks[0].x, marks[0].y, Piece.PieceItem.Shovel);
		// After 2 s the combo is running, yet the twins keep both lives.
		EngineHost.RunSeconds(2);
		Assert.True(middle.performingCombo);
		Assert.Equal(2, twins.damageable.currentLifes);

		// Four in a row on the marks and one past them: a hit, whichever end the extra piece is at.
		EngineHost.RunSeconds(2);
		for (int i = 0; i < 4; i++)
		{
			// The items are 0 to 3. The piece at i = 3 lands one step past the third mark.
			Magic(marks[0].x + i * dx, marks[0].y + i * dy, (Piece.PieceItem)i);
		}
		// The board's text view is the failure message when no life is lost.
		Assert.True(RunUntil(() => twins.damageable.currentLifes == 1, 2), LevelScene.BoardView(Panel));
	}

	/// <summary>
	/// Both keys have tangents equal to the slope to minus from, so the Hermite curve is a straight
	/// line. For example, Line(0.2f, 1) gives 0.6 at time 0.5.
	/// </summary>
	static AnimationCurve Line(float from, float to) { return new AnimationCurve(new Keyframe(0, from, to - from, to - from), new Keyframe(1, to, to - from, to - from)); }

	static Camera Cam(GameObject root, string name)
	{
		GameObject go = Child(root, name);
		// The camera's object starts inactive, so it only takes over when the code under test
		// activates it.
		go.SetActive(false);
		return go.AddComponent<Camera>();
	}

	Gyrocopter gyro;
	GameObject screen;

	// The level scene with the gyrocopter, its seek algorithm, a UI stack and the intro or the end.
	T LoadGyroScene<T>(int lifes, Action<T> setup = null) where T : MonoBehaviour
	{
		// Filled in by the scene callback during LoadLevel and returned once the first frame has
		// run.
		T script = null;
		screen = EngineHost.CreatePrefab("Screen");
		LevelScene.Register(root =>
		{
			PieceCreator creator = root.GetComponentsInChildren<PieceCreator>(true)[0];
			creator.startingPieces = 0;
			creator.timeBetweenBlocks = 3;
			Child(root, "UI").AddComponent<UIStack>();
			GameObject go = Child(root, "Gyrocopter");
			// This is the gyrocopter's starting point, but the intro test expects it at the first
			// waypoint right after loading.
			go.transform.position = new Vector3(0, 5, 5);
			gyro = go.AddComponent<Gyrocopter>();
			gyro.panel = creator.panel;
			gyro.agent = go.AddComponent<SteeringAgent>();
			gyro.agent.faceMovementDirection = false;
			gyro.agent.useY = true;
			gyro.damageable = go.AddComponent<EnemyDamageable>();
			gyro.damageable.lifes = lifes;
			go.AddComponent<LookAtMovementDirection>();
			go.AddComponent<LookAtPosition>();
			SteeringSeek seek = Child(root, "Seek").AddComponent<SteeringSeek>();
			seek.radius = 0.5f;
			script = Child(root, "Sequence").AddComponent<T>();
			if (script is GyrocopterStart intro)
			{
				LevelManager levels = root.GetComponentsInChildren<LevelManager>(true)[0];
				// The level waits for the intro. Hooking StartLevel to endEvents below makes the
				// end of the intro start play.
				levels.startOnInitialize = false;
				intro.gameObject.AddComponent<Animation>();
				intro.gyrocopterSteeringAlgorithm = seek;
				intro.movementSpeed = 20;
				// Waypoints 10 apart along x at height 5. The tests expect one Step to reach the
				// next waypoint.
				intro.positionsToMoveGyrocopterTo = new[] { new Vector3(-20, 5, 0), new Vector3(-10, 5, 0), new Vector3(0, 5, 0), new Vector3(10, 5, 0) };
				intro.finalPosition = new Vector3(10, 5, 20);
				intro.focusCamera = Cam(root, "Focus");
				intro.fovCurve = Line(0, 1);
				intro.followCameraParent = Child(root, "Follow");
				intro.followCamera = Cam(intro.followCameraParent, "FollowCamera");
				intro.michaelBayCamera = Cam(root, "Bay");
				intro.michaelBayCamera.transform.position = new Vector3(10, 0, -10);
				// Time scale rises from 0.2 to 1 over 2 seconds. The intro test times this at
				// between 1.9 and 2.1 seconds.
				intro.timeScaleCurve = Line(0.2f, 1);
				intro.timeScaleChangeDuration = 2;
				intro.flare = go.AddComponent<LensFlare>();
				intro.brightnessIncrement = 1;
				intro.skipIntroUIPrefab = screen;
				intro.endEvents.AddListener(levels.StartLevel);
			}
			else if (script is GyrocopterEnd end)
			{
				end.gyrocopterSteeringAlgorithm = seek;
				end.cameraToSwitchTo = Cam(root, "EndCamera");
				end.positionsToMoveGyrocopterTo = new[] { new Vector3(0, 5, 10), new Vector3(5, 5, 10) };
				// The final position is at ground level. The end test expects the explosion within
				// 1 unit of it.
				end.finalPosition = new Vector3(5, 0, 15);
				end.explosionPrefab = EngineHost.CreatePrefab("Explosion");
				end.skipUIToActivate = Child(root, "SkipUI");
				// The skip UI starts inactive. The end test expects it to be active after the
				// gyrocopter dies.
				end.skipUIToActivate.SetActive(false);
			}
			// Setup runs last, so it can override fields assigned above, for example by nulling
			// cameras.
			setup?.Invoke(script);
		});
		Application.LoadLevel(LevelScene.Name);
		EngineHost.RunFrames(1);
		return script;
	}

	[Fact]
	public void GyrocopterIntroCutsCamerasFliesItsWaypointsInSlowMotionAndStartsTheLevel()
	{
		GyrocopterStart intro = LoadGyroScene<GyrocopterStart>(3);
		// The level's main camera is found by name among all cameras under the scene root,
		// including inactive ones.
		Camera main = Array.Find(intro.transform.parent.GetComponentsInChildren<Camera>(true), c => c.name == "Main Camera");
		Assert.True(!main.gameObject.activeSelf && intro.focusCamera.gameObject.activeSelf && UIStack.instance.currentUI != null);
		Assert.Equal(new Vector3(-20, 5, 0), gyro.transform.position);
		intro.Step();
		EngineHost.RunSeconds(1.5f);
		Assert.True(Vector3.Distance(gyro.transform.position, new Vector3(-10, 5, 0)) < 0.6f);
		// Turn(90, yaw) near zero means the gyrocopter faces along +x toward the next waypoint,
		// with look-at-movement turned off.
		Assert.True(!gyro.GetComponent<LookAtMovementDirection>().enabled && Math.Abs(Turn(90, gyro.transform.eulerAngles.y)) < 1);
		intro.Step();
		EngineHost.RunSeconds(1.1f);
		Assert.True(Math.Abs(intro.focusCamera.fieldOfView - 10) < 0.01f && intro.focusCamera.GetComponent<LookAtTarget>().target == gyro.transform);
		intro.Step();
		EngineHost.RunFrames(1);
		// The focus camera is destroyed, and the follow camera's parent is now a child of the
		// gyrocopter.
		Assert.True(intro.focusCamera == null && intro.followCamera.gameObject.activeInHierarchy && intro.followCameraParent.transform.parent == gyro.transform);
		Assert.True(RunUntil(() => gyro.transform.position.x > 9.5f, 3));
		intro.Step();
		Assert.True(RunUntil(() => Time.timeScale < 1, 2));
		Assert.True(intro.michaelBayCamera.gameObject.activeSelf && intro.followCamera == null);
		// Records the time when slow motion starts, to measure how long the time scale takes to
		// return to 1.
		float slow = Time.time;
		Assert.True(RunUntil(() => Time.timeScale > 0.99f, 5));
		Assert.InRange(Time.time - slow, 1.9f, 2.1f);
		Assert.True(RunUntil(() => LevelManager.instance.hasStarted, 6));
		Assert.True(intro.flare.brightness > 50 && UIStack.instance.currentUI == null && Time.timeScale == 1);
	}

	[Fact]
	public void GyrocopterIntroWithoutTheFocusAndFinalCamerasStartsTheLevel()
	{
		// Both optional cameras are removed through the setup callback. Four steps must still lead
		// to the level starting.
		GyrocopterStart intro = LoadGyroScene<GyrocopterStart>(3, i => i.focusCamera = i.michaelBayCamera = null);
		for (int step = 0; step < 4; step++)
		{
			intro.Step();
			EngineHost.RunFrames(2);
		}
		Assert.True(RunUntil(() => LevelManager.instance.hasStarted, 20));
	}

	[Fact]
	public void ASecondKeyPressEndsTheGyrocopterIntro()
	{
		GyrocopterStart intro = LoadGyroScene<GyrocopterStart>(3);
		intro.gameObject.AddComponent<SkipIntroOnButtonPressed>().startSequence = intro;
		EngineHost.RunFrames(1);
		// The first Use press alone must not start the level; the second one skips the intro.
		MenuTests.Press(0, ActionKeys.Use);
		Assert.False(LevelManager.instance.hasStarted);
		MenuTests.Press(0, ActionKeys.Use);
		Assert.True(LevelManager.instance.hasStarted);
		intro.Step();
		EngineHost.RunSeconds(1);
		// Stepping after the skip no longer flies the gyrocopter from its first waypoint.
		Assert.Equal(new Vector3(-20, 5, 0), gyro.transform.position);
	}

	static void Fireworks()
	{
		GameObject prefab = PiecePrefab<FireworksPiece>("Fireworks");
		prefab.GetComponent<FireworksPiece>().fireworkPrefab = EngineHost.CreatePrefab("Firework");
		prefab.GetComponent<FireworksPiece>().fireworkPrefab.AddComponent<Firework>();
		// Three fireworks pieces at x = 2 to 4 on row 2, with items 2, 3 and 4, make the combo
		// that hits the gyrocopter.
		for (int x = 2; x < 5; x++)
		{
			Creator.CreatePieceAt(x, 2, Piece.PieceType.Fireworks, (Piece.PieceItem)x, prefab);
		}
	}

	[Fact]
	public void FireworksKillTheGyrocopterWhichSpinsAwayExplodesAndEndsTheLevelWon()
	{
		GyrocopterEnd end = LoadGyroScene<GyrocopterEnd>(3);
		gyro.agent.Play();
		UIStack.instance.PushUI(screen);
		// The main camera is captured before the end sequence turns it off.
		Camera main = Camera.main;
		// Nullable, so "no result yet" can be told apart from a loss.
		bool? won = null;
		LevelManager.instance.gameResultListeners += victory => won = victory;
		Fireworks();
		Assert.True(RunUntil(() => gyro.damageable.isDead, 3));
		Assert.True(end.cameraToSwitchTo.gameObject.activeSelf && !main.gameObject.activeSelf && end.skipUIToActivate.activeSelf);
		Assert.Null(UIStack.instance.currentUI);
		Assert.True(RunUntil(() => gyro.GetComponent<LookAtMovementDirection>() == null, 1));
		Quaternion spin = gyro.transform.rotation;
		EngineHost.RunSeconds(1);
		Assert.NotEqual(spin, gyro.transform.rotation);
		Assert.True(RunUntil(() => !gyro.gameObject.activeSelf, 10));
		// An instantiated copy is named after its prefab with "(Clone)" added.
		GameObject boom = Array.Find(Object.FindObjectsOfType<GameObject>(), g => g.name == "Explosion(Clone)");
		Assert.True(Vector3.Distance(boom.transform.position, end.finalPosition) < 1);
		Assert.Null(Object.FindObjectOfType<Piece>());
		// The win must be reported between 4.9 and 5.1 seconds after the gyrocopter was seen
		// inactive.
		EngineHost.RunSeconds(4.9f);
		Assert.Null(won);
		EngineHost.RunSeconds(0.2f);
		Assert.True(won);
	}

	[Fact]
	public void WithoutAnEndCameraTheGyrocopterDeathStillEndsTheLevelWon()
	{
		LoadGyroScene<GyrocopterEnd>(3, end => end.cameraToSwitchTo = null);
		gyro.agent.Play();
		bool? won = null;
		LevelManager.instance.gameResultListeners += victory => won = victory;
		Fireworks();
		Assert.True(RunUntil(() => won == true, 20));
	}
}
