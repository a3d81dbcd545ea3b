/*
 * Tests of the bosses (Spider, the claw Enemy and Moleman) and of the boss health HUD, each on the
 * level scene. Load disables the level's automatic start and stops random pieces unless a test
 * sets another interval. It builds the boss through a callback, then starts the level by hand
 * after one frame, with an optional hook in the start listeners. The boss builders store the boss
 * in static fields that the tests read. RunUntil steps frames until a condition holds, while
 * ComboOf, Fill and Blast act on the board so the bosses get hit.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BossesOneTests
{
	public BossesOneTests()
	{
		EngineHost.Reset();
		// One test sets moleLifes to 1, and static fields outlive the test instance, so it is
		// reset here for every test.
		moleLifes = 2;
	}

	static PiecesPanel Panel { get { return Object.FindObjectOfType<PiecesPanel>(); } }
	static PieceCreator Creator { get { return PieceCreator.GetPieceCreatorForPanel(Panel); } }

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		// Passing false keeps the child's local transform at identity, so the child sits at its
		// parent's position.
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// The level scene with a boss and no random pieces; the level starts after the boss's Start, as an intro would start it.
	// atStart runs at the level start, before the boss hears of it.
	static void Load(System.Action<GameObject, PiecesPanel> boss, float timeBetweenBlocks = 1000f, System.Action atStart = null)
	{
		LevelScene.Register(root =>
		{
			root.GetComponentsInChildren<LevelManager>(true)[0].startOnInitialize = false;
			PieceCreator creator = root.GetComponentsInChildren<PieceCreator>(true)[0];
			creator.startingPieces = 0;
			creator.timeBetweenBlocks = timeBetweenBlocks;
			boss(root, creator.panel);
		});
		Application.LoadLevel(LevelScene.Name);
		if (atStart != null)
		{
			LevelManager.instance.startListeners += level => atStart();
		}
		EngineHost.RunFrames(1);
		LevelManager.instance.StartLevel();
	}

	static void RunUntil(System.Func<bool> done, float seconds = 30f)
	{
		// With the default 30 seconds this allows up to 1800 frames. The condition is checked
		// before each frame, and a failure prints the board view.
		for (int i = 0; i < seconds * 60 && !done(); i++)
		{
			EngineHost.RunFrames(1);
		}
		Assert.True(done(), LevelScene.BoardView(Panel));
	}

	static List<Piece> Landed(Piece.PieceType type)
	{
		// Pieces that are carried, off the board or still falling are left out.
		return new List<Piece>(Object.FindObjectsOfType<Piece>()).FindAll(p => p.type == type && p.tile != null && !p.GetComponent<MoveController>().isOnTheAir);
	}

	// Drops three pieces of a type in a row on free tiles with none of that type beside them: one combo.
	static void ComboOf(Piece.PieceType type)
	{
		// On a 7-row board, inner is 5, so there are 15 candidate starts. i % 3 places the three
		// tiles from x = 1+i%3 to x = 3+i%3, keeping them between 1 and 5, and i / 3 picks y from
		// 1 to 5. For example, i = 4 gives (2,2), (3,2) and (4,2).
		int inner = Panel.rows - 2;
		for (int i = 0; i < inner * (inner - 2); i++)
		{
			List<PieceTile> tiles = new List<PieceTile>();
			for (int k = 0; k < 3; k++)
			{
				tiles.Add(Panel.GetTileAt(1 + i % (inner - 2) + k, 1 + i / (inner - 2)));
			}
			// Each tile must be unreserved and have no same-type neighbour, so the combo holds
			// exactly these three pieces.
			if (tiles.TrueForAll(t => !t.willBeOccuppied && Apart(t, type)))
			{
				tiles.ForEach(t => Creator.CreatePieceAt(t.x, t.y, type));
				return;
			}
		}
		Assert.Fail("No room for a combo\n" + LevelScene.BoardView(Panel));
	}

	static bool Apart(PieceTile tile, Piece.PieceType type)
	{
		for (int d = 0; d < 4; d++)
		{
			// C# remainders keep the sign, so d = 0 to 3 gives the offsets (-1,0), (0,-1), (1,0)
			// and (0,1), the four side neighbours.
			Piece piece = Panel.PieceAt(tile.x + (d - 1) % 2, tile.y + (d - 2) % 2);
			if (piece != null && piece.type == type)
			{
				return false;
			}
		}
		return true;
	}

	static Spider spider;
	static Enemy enemy;

	static void Claw(GameObject go, out Animator animator, out Animator clawAnimator, out Transform claw, out Transform grab, out GameObject prefab)
	{
		// Spider and Enemy share this rig: a model animator, a claw with its own animator, a grab
		// point under the claw and a plain piece prefab.
		animator = Child(go, "Model").AddComponent<Animator>();
		GameObject clawObject = Child(go, "Claw");
		clawAnimator = clawObject.AddComponent<Animator>();
		claw = clawObject.transform;
		grab = Child(clawObject, "Grab").transform;
		prefab = LevelScene.PiecePrefab();
	}

	static void SpiderBoss(GameObject root, PiecesPanel panel)
	{
		panel.rows = panel.columns = 7; // room for combos apart from its own pieces
		GameObject go = Child(root, "Spider");
		spider = go.AddComponent<Spider>();
		spider.damageable = go.AddComponent<EnemyDamageable>();
		spider.damageable.lifes = 2;
		spider.panel = panel;
		spider.secondsIdle = 5f;
		Claw(go, out spider.animator, out spider.clawAnimator, out spider.clawTransform, out spider.pieceGrabTransform, out spider.piecePrefab);
		spider.clawPiecePrefab = spider.piecePrefab;
	}

	static void EnemyBoss(GameObject root, PiecesPanel panel)
	{
		panel.rows = panel.columns = 7; // room for combos apart from its own pieces
		GameObject go = Child(root, "Enemy");
		enemy = go.AddComponent<Enemy>();
		enemy.lifes = 2;
		enemy.panel = panel;
		enemy.secondsIdle = 5f;
		Claw(go, out enemy.animator, out enemy.clawAnimator, out enemy.clawTransform, out enemy.pieceGrabTransform, out enemy.piecePrefab);
		enemy.clawPiecePrefab = enemy.piecePrefab;
	}

	[Fact]
	public void SpiderKeepsItsPiecesCarriesOneAndLosesALifeOnEachMetallicCombo()
	{
		int combos = 0, deaths = 0, deathEvents = 0;
		// The listener is added at level start, before the spider acts. It counts only Metallic
		// combos made while the spider is alive.
		Load(SpiderBoss, 1000f, () => Panel.GetComponent<PanelValidator>().comboListeners += (validator, pieces, info) =>
			combos += info.pieceType == Piece.PieceType.Metallic && !spider.damageable.isDead ? 1 : 0);
		spider.deathListeners += () => deaths++;
		spider.deathEvent.AddListener(() => deathEvents++);

		// The spider first lays its three Metallic pieces, then goes idle holding one. That held
		// piece is still the panel's piece at its tile.
		RunUntil(() => spider.state == Spider.State.Idle && spider.pieceGrabTransform.childCount == 1);
		Piece carried = spider.pieceGrabTransform.GetComponentInChildren<Piece>();
		Assert.Equal(3, Landed(Piece.PieceType.Metallic).Count);
		Assert.Same(carried, Panel.PieceAt(carried.tile.x, carried.tile.y));
		RunUntil(() => spider.state == Spider.State.Moving);
		// While the spider moves, the carried piece counts as not landed. Once the spider is idle
		// again, the piece is back at its tile.
		Assert.DoesNotContain(carried, Landed(Piece.PieceType.Metallic));
		RunUntil(() => spider.state == Spider.State.Idle);
		Assert.Same(carried, Panel.PieceAt(carried.tile.x, carried.tile.y));

		ComboOf(Piece.PieceType.Metallic);
		RunUntil(() => spider.damageable.currentLifes < 2);
		// The two extra frames let the spider switch to Damaged and set its animator trigger.
		EngineHost.RunFrames(2);
		Assert.Equal(Spider.State.Damaged, spider.state);
		Assert.True(spider.animator.GetBool(Spider.hashed_TR_Damaged));
		RunUntil(() => spider.state == Spider.State.Idle); // hit while holding its piece, it carries on with it
		Assert.Same(carried, Panel.PieceAt(carried.tile.x, carried.tile.y));
		ComboOf(Piece.PieceType.Metallic);
		RunUntil(() => spider.damageable.isDead);
		EngineHost.RunFrames(1);

		// Two combos are counted while alive, and both the C# event and the UnityEvent fire once
		// for the single death.
		Assert.Equal(2, combos);
		Assert.Equal(1, deaths);
		Assert.Equal(1, deathEvents);
	}

	[Fact]
	public void SpiderReplacesABrokenPieceAndIgnoresOtherCombos()
	{
		Load(SpiderBoss, 1000f, () =>
		{
			// These three Water pieces make a combo of another type, which must cost the spider no
			// life.
			for (int x = 1; x <= 3; x++)
			{
				Creator.CreatePieceAt(x, 3, Piece.PieceType.Water);
			}
		});
		RunUntil(() => Landed(Piece.PieceType.Metallic).Count == 2);
		Piece broken = Landed(Piece.PieceType.Metallic)[0];
		// A fall is reported onto one of the spider's Metallic pieces. Within 1.8 seconds that
		// piece must be gone, and two landed Metallic pieces are expected again.
		broken.GetComponentInChildren<ReactToObjectFalling>().TransformDropped(spider.transform);
		EngineHost.RunSeconds(1.8f);

		Assert.True(broken == null);
		Assert.Empty(Landed(Piece.PieceType.Water));
		Assert.Equal(2, spider.damageable.currentLifes);
		Assert.Equal(2, Landed(Piece.PieceType.Metallic).Count);
	}

	[Fact]
	public void OlderClawEnemyKeepsItsLivesAndDiesOfMetallicCombos()
	{
		Load(EnemyBoss);
		int damages = 0, damageEvents = 0, deaths = 0, deathEvents = 0;
		enemy.damageListeners += () => damages++;
		enemy.damageEvent.AddListener(() => damageEvents++);
		enemy.deathListeners += () => deaths++;
		enemy.deathEvent.AddListener(() => deathEvents++);
		RunUntil(() => enemy.state == Enemy.State.Idle && enemy.pieceGrabTransform.childCount == 1);
		Assert.Equal(3, Landed(Piece.PieceType.Metallic).Count);

		ComboOf(Piece.PieceType.Metallic);
		// The older Enemy keeps its lives in its own currentLifes rather than in a damageable
		// component.
		RunUntil(() => enemy.currentLifes < 2);
		Assert.Equal(Enemy.State.Damaged, enemy.state);
		RunUntil(() => enemy.state == Enemy.State.Idle); // hit while holding its piece, it carries on with it
		ComboOf(Piece.PieceType.Metallic);
		RunUntil(() => enemy.currentLifes == 0);

		// Damage and death are each reported exactly once through both the listener and the
		// UnityEvent.
		Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { damages, damageEvents, deaths, deathEvents });
	}

	static Moleman mole;
	static int moleLifes = 2;

	static void MolemanBoss(GameObject root, PiecesPanel panel)
	{
		GameObject go = Child(root, "Moleman");
		// Its collider holds its feet, so its upward raycast starts inside it.
		go.AddComponent<BoxCollider>().center = new Vector3(0, 0.4f, 0);
		go.AddComponent<Animator>();
		GameObject drill = Child(go, "Drill");
		MolemanDrill molemanDrill = drill.AddComponent<MolemanDrill>();
		drill.AddComponent<AreaRangeDetector>();
		BoxCollider range = drill.AddComponent<BoxCollider>();
		range.isTrigger = true;
		range.center = new Vector3(0, 0.5f, 0);
		// The drill's trigger range covers 2.5 by 2.5 units around the moleman, half a unit up.
		range.size = new Vector3(2.5f, 1, 2.5f);
		NotifyOnObjectFalling hit = Child(go, "Hit").AddComponent<NotifyOnObjectFalling>();
		// It places itself on its tiles: its move coroutine would pull it back to the last one.
		EnemyMoveController move = go.AddComponent<EnemyMoveController>();
		move.canBeMoved = false;
		move.panel = panel;
		mole = go.AddComponent<Moleman>();
		mole.panel = panel;
		mole.moveController = move;
		mole.molemanDrill = molemanDrill;
		mole.damageable = go.AddComponent<EnemyDamageable>();
		mole.damageable.lifes = moleLifes;
		// The mask holds only the piece layer.
		mole.piecesLayer = 1 << LevelScene.PieceLayer;
		mole.holePrefab = EngineHost.CreatePrefab("Hole");
		mole.debrisPilePrefab = LevelScene.PiecePrefab();
		// When the moleman leaves, its debris is a piece prefab of type MolemanDebris, which can
		// join combos.
		mole.debrisPilePrefab.GetComponent<Piece>().type = Piece.PieceType.MolemanDebris;
		mole.powerUpPrefab = EngineHost.CreatePrefab("Hammer");
		mole.powerUpPrefab.AddComponent<PowerUp_Hammer>();
		hit.hitEventListeners.AddListener(mole.OnHitReceived);
	}

	static void RunUntilExposed()
	{
		RunUntil(() => mole.state == Moleman.State.Exposed);
		// The extra frame lets the Exposed state finish its setup before the test acts.
		EngineHost.RunFrames(1);
	}

	// A dynamite beside the moleman goes off, as a player's power-up does.
	static void Blast()
	{
		PowerUp_Dynamite dynamite = new GameObject("Dynamite").AddComponent<PowerUp_Dynamite>();
		dynamite.transform.position = mole.transform.position + Vector3.right;
		// Bit 1 adds layer 0, where the new objects in these tests stay because their layer is
		// never set.
		dynamite.piecesLayer = 1 << LevelScene.PieceLayer | 1;
		dynamite.Explode();
	}

	// Pieces on the inner tiles chosen, in a pattern that makes no combo.
	static void Fill(System.Func<int, int, bool> where)
	{
		for (int x = 1; x <= 5; x++)
		{
			for (int y = 1; y <= 5; y++)
			{
				if (where(x, y))
				{
					// Type and item come from (x+y)%3 and (x+2y)%3 cast to the enums, so both are
					// values from 0 to 2. For example, tile (1,1) gets type 2 and item 0.
					Creator.CreatePieceAt(x, y, (Piece.PieceType)((x + y) % 3), (Piece.PieceItem)((x + 2 * y) % 3));
				}
			}
		}
	}

	[Fact]
	public void MolemanEmergesDrillsSubmergesAndItsDeathEndsTheLevelWon()
	{
		// One life means the first blast while exposed is fatal.
		moleLifes = 1;
		MolemanEnd end = null;
		Load((root, panel) =>
		{
			MolemanBoss(root, panel);
			end = Child(root, "End").AddComponent<MolemanEnd>();
			end.animator = end.gameObject.AddComponent<Animator>();
		}, 15f, () => Fill((x, y) => (x + y) % 2 == 0));
		bool? won = null;
		LevelManager.instance.gameResultListeners += victory => won = victory;
		int made = 0;
		Piece.creationListeners += piece => made++;

		RunUntilExposed();
		PieceTile tile = mole.targetTile;
		Assert.Equal(1, (tile.x + tile.y) % 2);
		Assert.Equal(tile.transform.position, mole.transform.position);
		Assert.Same(mole.moveController, Panel.ControllerAt(tile));
		// Instantiate appends "(Clone)" to the name, so this finds the hole instance placed on the
		// tile.
		Assert.Equal(tile.transform.position, System.Array.Find(Object.FindObjectsOfType<Transform>(), t => t.name == "Hole(Clone)").position);
		// The four tiles beside the moleman must be empty.
		foreach (int d in new[] { -1, 1 })
		{
			Assert.Null(Panel.PieceAt(tile.x + d, tile.y));
			Assert.Null(Panel.PieceAt(tile.x, tile.y + d));
		}
		float exposed = Time.time;
		RunUntil(() => mole.state == Moleman.State.Submerging);
		// Precision 1 compares to one decimal place, so the moleman stays exposed for about 6
		// seconds.
		Assert.Equal(6f, Time.time - exposed, 1);
		// The end of the submerge animation is signalled by calling its handler directly.
		mole.OnAnimationEnded();
		EngineHost.RunFrames(2);
		Assert.Equal(Moleman.State.Submerged, mole.state);
		// The moleman leaves a debris piece on its tile and frees its move controller's tile.
		Assert.Equal(Piece.PieceType.MolemanDebris, Panel.PieceAt(tile.x, tile.y).type);
		Assert.Null(mole.moveController.tile);

		RunUntilExposed();
		// The count is reset so that only pieces made after the killing blast are counted.
		made = 0;
		Blast();
		Assert.Null(Camera.main);
		Assert.True(end.animator.GetBool(MolemanEnd.hashed_TR_Start));
		EngineHost.RunSeconds(8f);
		// For 8 seconds after the death no piece is made, and the result stays unset until the end
		// animation's handler runs.
		Assert.Equal(0, made);
		Assert.Null(won);
		end.OnAnimationEnd();
		Assert.True(won);
	}

	[Fact]
	public void MolemanSubmergesEarlyUnderAFallingPiece()
	{
		Load(MolemanBoss);
		RunUntilExposed();
		float exposed = Time.time;
		// A piece dropped on the moleman's tile must make it submerge within 1.5 seconds, well
		// before the usual 6.
		Creator.CreatePieceAt(mole.targetTile.x, mole.targetTile.y, Piece.PieceType.Water);
		RunUntil(() => mole.state == Moleman.State.Submerging);
		Assert.True(Time.time - exposed < 1.5f);
	}

	[Fact]
	public void MolemanCountsHitsOnlyWhileExposedAndLeavesNoDebrisAfterOne()
	{
		Load(MolemanBoss);
		EngineHost.RunSeconds(1f);
		// The moleman has not emerged yet at one second, so this blast must leave its lives at 2.
		Blast();
		Assert.Equal(2, mole.damageable.currentLifes);
		RunUntilExposed();
		PieceTile tile = mole.targetTile;
		Blast();
		Assert.Equal(1, mole.damageable.currentLifes);
		Assert.Equal(Moleman.State.Damaged, mole.state);
		Assert.True(mole.GetComponent<Animator>().GetBool(Moleman.hashedTR_Damaged));
		mole.OnAnimationEnded();
		EngineHost.RunSeconds(1f);
		Assert.Equal(Moleman.State.Submerged, mole.state);
		// After the hit, nothing is expected on the tile: neither the moleman nor debris.
		Assert.Null(Panel.ControllerAt(tile));
	}

	[Fact]
	public void DebrisComboDropsThePowerUpOnAFreeBorderTile()
	{
		Load(MolemanBoss);
		// Three debris pieces at y=2 make a combo. The Water row at y=4 is three tiles away from
		// it.
		for (int x = 1; x <= 3; x++)
		{
			Creator.CreatePieceAt(x, 2, Piece.PieceType.MolemanDebris);
			Creator.CreatePieceAt(x, 4, Piece.PieceType.Water);
		}
		EngineHost.RunSeconds(2f);

		// The drill is filtered out, leaving exactly one hammer power-up.
		PowerUp_Hammer powerUp = Assert.Single(System.Array.FindAll(Object.FindObjectsOfType<PowerUp_Hammer>(), p => !(p is MolemanDrill)));
		PieceTile tile = Panel.GetTileAt(powerUp.transform.position);
		Assert.True(tile.isPeripheralTile);
		Assert.Null(Panel.ControllerAt(tile));
		Assert.Empty(Landed(Piece.PieceType.MolemanDebris));
	}

	[Fact]
	public void MolemanDrillThrowsAPlayerAndIsNeitherPickedUpNorGone()
	{
		PlayerMoveController player = null;
		PieceTile corner = null;
		Load(MolemanBoss, 1000f, () =>
		{
			player = Object.FindObjectOfType<PlayerMoveController>();
			player.gameObject.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
			corner = player.tile;
			// Every inner tile is filled except the one diagonal to the player's corner, so the
			// moleman must emerge there, about 1.41 units away (the square root of 2).
			Fill((x, y) => x != (corner.x == 0 ? 1 : 5) || y != (corner.y == 0 ? 1 : 5));
		});
		RunUntilExposed();
		Assert.True(Vector3.Distance(mole.transform.position, corner.transform.position) < 1.5f);
		// The drill is expected to throw the player off its tile onto another corner.
		Assert.NotSame(corner, player.tile);
		Assert.Contains(player.tile, Panel.GetCorners());
		// The game runs until 20 seconds, and the drill must still exist after that.
		EngineHost.RunSeconds(20f - Time.time);
		Assert.True(mole.molemanDrill != null);
	}

	[Fact]
	public void BossHudShowsTheBossLivesFromTheStartAndOnEachHitAndItsPortrait()
	{
		UISlider slider = null;
		UISprite portrait = null;
		Load((root, panel) =>
		{
			MolemanBoss(root, panel);
			mole.damageable.uiSpriteName = "MolemanPortrait";
			GameObject hud = Child(root, "BossHUD");
			slider = hud.AddComponent<UISlider>();
			// The slider starts at 0, so the value of 1 checked below must come from the HUD at
			// load, with both lives full.
			slider.value = 0f;
			hud.AddComponent<BossHealthUI>().slider = slider;
			portrait = Child(hud, "Portrait").AddComponent<UISprite>();
			portrait.gameObject.AddComponent<BossSpriteLoader>();
		});
		Assert.Equal(1f, slider.value);
		Assert.Equal("MolemanPortrait", portrait.spriteName);
		RunUntilExposed();
		Blast();
		// After one of two lives is lost, the slider shows 0.5.
		Assert.Equal(0.5f, slider.value);

		// A HUD made after the hit must show the current 0.5 within one frame, not the starting
		// value.
		UISlider late = new GameObject("LateHUD").AddComponent<UISlider>();
		late.value = 0f;
		late.gameObject.AddComponent<BossHealthUI>().slider = late;
		EngineHost.RunFrames(1);
		Assert.Equal(0.5f, late.value);
	}
}
