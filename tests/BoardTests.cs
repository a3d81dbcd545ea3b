/*
 * Tests of the board, the piece creator, combos and falling effects, run on the level scene. The
 * constructor resets the engine host, and Load registers a setup callback that edits the scene
 * root before the scene loads. Load then runs two frames and returns the PiecesPanel. Tests make
 * pieces through the scene's PieceCreator and advance time with RunSeconds or RunFrames so falling
 * pieces land. Settled is the shared check that a piece is grounded on its tile, and Looks
 * supplies an appearance manager so tests can check that pieces got their models and animators.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BoardTests
{
	/// <summary>
	/// xUnit builds a new instance for each fact, so the reset gives every test a fresh engine
	/// state.
	/// </summary>
	public BoardTests()
	{
		EngineHost.Reset();
	}

	/// <summary>
	/// With no starting pieces the creator's interval is 1000 seconds, so no random piece falls
	/// during a test. With some, the interval is 2 seconds. The extra callback runs after the
	/// creator is set, so it can still change the panel.
	/// </summary>
	static PiecesPanel Load(System.Action<GameObject> extra = null, int startingPieces = 0)
	{
		LevelScene.Register(root =>
		{
			// Passing true includes inactive children, so the creator is found even if its object
			// is disabled at registration time.
			PieceCreator creator = root.GetComponentsInChildren<PieceCreator>(true)[0];
			creator.startingPieces = startingPieces;
			// For example, Load(Looks, 3) gives a 2-second interval, and the creator test counts
			// on it: 3 pieces at 1.5 s, 4 at 2.5 s and 5 at 4.5 s.
			creator.timeBetweenBlocks = startingPieces > 0 ? 2f : 1000f;
			if (extra != null)
			{
				extra(root);
			}
		});
		Application.LoadLevel(LevelScene.Name);
		// The first test queries tiles straight after Load, so the board is expected to be built
		// within these two frames.
		EngineHost.RunFrames(2);
		return Object.FindObjectOfType<PiecesPanel>();
	}

	/// <summary>
	/// The creator is looked up again on each use because every test loads a new scene.
	/// </summary>
	static PieceCreator Creator { get { return Object.FindObjectOfType<PieceCreator>(); } }

	/// <summary>
	/// Only Water, Brick and Stone get a type look, each with an Animator, and only Saw gets an
	/// item look. Pieces of other types or items get none.
	/// </summary>
	static void Looks(GameObject root)
	{
		PieceAppearanceManager looks = root.AddComponent<PieceAppearanceManager>();
		foreach (Piece.PieceType type in new[] { Piece.PieceType.Water, Piece.PieceType.Brick, Piece.PieceType.Stone })
		{
			GameObject look = EngineHost.CreatePrefab(type + "Look");
			look.AddComponent<Animator>();
			looks.typesToPrefabs.Add(new PieceAppearanceManager.PieceTypeToPrefab { type = type, prefab = look });
		}
		looks.itemsToPrefabs.Add(new PieceAppearanceManager.PieceItemToPrefab { item = Piece.PieceItem.Saw, prefab = EngineHost.CreatePrefab("SawLook") });
	}

	/// <summary>
	/// The check needs four things at once: the piece has not been destroyed, the panel maps the
	/// tile to this piece's controller, the controller is not in the air, and the piece sits
	/// exactly on the tile's position.
	/// </summary>
	static bool Settled(PiecesPanel panel, Piece piece, int x, int y)
	{
		PieceTile tile = panel.GetTileAt(x, y);
		return piece != null && panel.ControllerAt(tile) == piece.GetComponent<MoveController>() && !piece.GetComponent<MoveController>().isOnTheAir
			&& piece.transform.position == tile.transform.position;
	}

	[Fact]
	public void BoardMakesTilesWithABorderAndPutsThePlayerOnACorner()
	{
		PiecesPanel panel = Load();
		PlayerMoveController player = Object.FindObjectOfType<PlayerMoveController>();

		Assert.Equal(7, panel.rows);
		Assert.Equal(7, panel.columns);
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 7; y++)
			{
				PieceTile tile = panel.GetTileAt(x, y);
				bool border = x == 0 || y == 0 || x == 6 || y == 6;
				Assert.Equal((x, y), (tile.x, tile.y));
				// The 7 by 7 board is centred on the origin, so tile (0,0) sits at (-3,0,-3) and
				// tile (6,6) sits at (3,0,3).
				Assert.Equal(new Vector3(x - 3, 0, y - 3), tile.transform.position);
				Assert.Equal(border, panel.TileIsInBorder(x, y));
				Assert.Equal(border, tile.isPeripheralTile);
				Assert.Equal(!border, tile.availableForPieces);
				// A point 0.3 off the tile centre in x and z must still map back to the same tile.
				Assert.Same(tile, panel.GetTileAt(tile.transform.position + new Vector3(0.3f, 0, -0.3f)));
			}
		}
		// Coordinates or positions past the board give null rather than a tile.
		Assert.Null(panel.GetTileAt(7, 0));
		Assert.Null(panel.GetTileAt(new Vector3(9, 0, 0)));
		Assert.Contains(player.tile, new[] { panel.GetTileAt(0, 0), panel.GetTileAt(0, 6), panel.GetTileAt(6, 0), panel.GetTileAt(6, 6) });
		Assert.Equal(player.tile.transform.position, player.transform.position);
	}

	[Fact]
	public void NonSquareBoardFindsEachTileByItsCoordinates()
	{
		// Rows 3 and columns 5 are set before loading. The panel is then rebuilt and given one
		// frame before it is checked.
		PiecesPanel panel = Load(root => { PiecesPanel p = root.GetComponentsInChildren<PiecesPanel>(true)[0]; p.rows = 3; p.columns = 5; });
		panel.CreatePanel();
		EngineHost.RunFrames(1);

		// The test expects tiles across 7 in x and 5 in y, centred, so tile (0,0) sits at
		// (-3,0,-2).
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 5; y++)
			{
				PieceTile tile = panel.GetTileAt(x, y);
				Assert.Equal((x, y), (tile.x, tile.y));
				Assert.Equal(new Vector3(x - 3, 0, y - 2), tile.transform.position);
			}
		}
		// One of the four corners is taken by the player, which leaves three free.
		Assert.Equal(3, panel.GetFreeCorners().Length);
	}

	[Fact]
	public void BoardWithoutABorderMapperLaysEachTileAtItsCoordinates()
	{
		// With no border mapper the board is exactly 4 columns by 3 rows. An even width centres on
		// half tiles, so x runs from -1.5 to 1.5 and y from -1 to 1.
		PiecesPanel panel = Load(root => { PiecesPanel p = root.GetComponentsInChildren<PiecesPanel>(true)[0]; p.borderAutoMapper = null; p.rows = 3; p.columns = 4; });

		for (int x = 0; x < 4; x++)
		{
			for (int y = 0; y < 3; y++)
			{
				Assert.Equal(new Vector3(x - 1.5f, 0, y - 1), panel.GetTileAt(x, y).transform.position);
			}
		}
	}

	[Fact]
	public void QueriesFindControllersAndFreeTiles()
	{
		PiecesPanel panel = Load();
		PieceCreator creator = Creator;
		// These three pieces surround tile (2,3) below, above and to the right. The two seconds
		// that follow let them land.
		Piece a = creator.CreatePieceAt(2, 2, Piece.PieceType.Water, Piece.PieceItem.Saw);
		Piece b = creator.CreatePieceAt(2, 4, Piece.PieceType.Brick, Piece.PieceItem.Shovel);
		Piece c = creator.CreatePieceAt(3, 3, Piece.PieceType.Stone, Piece.PieceItem.Mallet);
		EngineHost.RunSeconds(2f);
		PlayerMoveController player = Object.FindObjectOfType<PlayerMoveController>();

		Assert.Same(a, panel.PieceAt(2, 2));
		Assert.Null(panel.PieceAt(3, 2));
		Assert.Same(player, panel.ControllerAt(player.tile.x, player.tile.y));
		List<MoveController> around = panel.ControllerAtNeighbours(panel.GetTileAt(2, 3));
		// The neighbours of (2,3) are (2,2), (2,4), (3,3) and (1,3). The first three hold pieces,
		// so the count is 3.
		Assert.Equal(3, around.Count);
		Assert.Empty(panel.ControllerAtNeighbours(panel.GetTileAt(5, 5)));
		// In column 2, Up finds the lower piece at (2,2) and Down finds the upper one at (2,4).
		// Right on row 3 finds (3,3). Row 1 is empty and None is no direction, so both of those
		// give null.
		Assert.Same(a.GetComponent<MoveController>(), panel.FirstControllerAt(2, Directions.Up));
		Assert.Same(b.GetComponent<MoveController>(), panel.FirstControllerAt(2, Directions.Down));
		Assert.Same(c.GetComponent<MoveController>(), panel.FirstControllerAt(3, Directions.Right));
		Assert.Null(panel.FirstControllerAt(1, Directions.Left));
		Assert.Null(panel.FirstControllerAt(2, Directions.None));
		Assert.Equal(3, panel.GetFreeCorners().Length);
		Assert.DoesNotContain(player.tile, panel.GetFreeCorners());
		// The tiles are picked at random, so thirty draws check the rule repeatedly. Free tiles
		// must be inner and empty, and free border tiles must avoid the player.
		for (int i = 0; i < 30; i++)
		{
			PieceTile free = panel.GetRandomFreeTile();
			Assert.True(free.availableForPieces && panel.ControllerAt(free) == null);
			PieceTile border = panel.GetRandomFreeBorderTile();
			Assert.True(border.isPeripheralTile && border != player.tile);
		}
		foreach (PieceTile corner in panel.GetFreeCorners())
		{
			creator.CreatePieceAt(corner.x, corner.y, Piece.PieceType.Brick, Piece.PieceItem.Saw);
		}
		EngineHost.RunSeconds(2f);
		// After the free corners are filled, tile (5,6) touches (4,6), (5,5) and (6,6). Only (6,6)
		// is occupied, whether by the player or a new brick, so the result has one element.
		Assert.Equal(new[] { panel.ControllerAt(6, 6) }, panel.ControllerAtNeighbours(panel.GetTileAt(5, 6)));
	}

	[Fact]
	public void CreatorDropsStartingPiecesThenOneEveryIntervalWithTheLevelsTypesAndLooks()
	{
		PiecesPanel panel = Load(Looks, 3);

		// Sampled at 1.5, 2.5 and 4.5 seconds, the counts show the three starting pieces first and
		// then one more per 2-second interval.
		EngineHost.RunSeconds(1.5f);
		Piece[] first = Object.FindObjectsOfType<Piece>();
		EngineHost.RunSeconds(1f);
		int second = Object.FindObjectsOfType<Piece>().Length;
		EngineHost.RunSeconds(2f);
		Piece[] third = Object.FindObjectsOfType<Piece>();

		Assert.Equal(3, first.Length);
		Assert.Equal(4, second);
		Assert.Equal(5, third.Length);
		foreach (Piece piece in first)
		{
			Assert.Contains(piece.type, new[] { Piece.PieceType.Water, Piece.PieceType.Brick, Piece.PieceType.Stone });
			Assert.Contains(piece.item, new[] { Piece.PieceItem.Shovel, Piece.PieceItem.PickAxe, Piece.PieceItem.Mallet });
			Assert.True(Settled(panel, piece, piece.tile.x, piece.tile.y));
			// One child under pieceParent means exactly one type look was attached.
			Assert.Equal(1, piece.pieceParent.childCount);
			Assert.NotNull(piece.pieceTypeAnimator);
		}
	}

	[Fact]
	public void CreatePieceAtLandsOnItsTileBreaksWhatIsThereAndFailsOffTheBoard()
	{
		PiecesPanel panel = Load();
		PieceCreator creator = Creator;
		Piece below = creator.CreatePieceAt(2, 3, Piece.PieceType.Water, Piece.PieceItem.Saw);
		EngineHost.RunSeconds(2f);
		// The first piece is checked now, because the second piece on the same tile is expected to
		// remove it.
		bool belowSettled = Settled(panel, below, 2, 3);
		Piece above = creator.CreatePieceAt(2, 3, Piece.PieceType.Stone, Piece.PieceItem.Shovel);
		// (9,9) is off the board, so this call is expected to return null.
		Piece off = creator.CreatePieceAt(9, 9, Piece.PieceType.Stone, Piece.PieceItem.Shovel);
		creator.CreateSeveralPieces(2);
		GameObject crate = new GameObject("Crate");
		crate.transform.position = new Vector3(0, 5, 0);
		// Tile (3,3) is the board centre, at (0,0,0), so the crate dropped from height 5 should
		// end at Vector3.zero.
		crate.AddComponent<ObjectDropper>().targetTile = panel.GetTileAt(3, 3);
		EngineHost.RunSeconds(2f);

		Assert.True(belowSettled);
		// Assert.True(x == null) is used instead of Assert.Null because only UnityEngine.Object's
		// == operator treats a destroyed object as null.
		Assert.True(below == null);
		Assert.True(Settled(panel, above, 2, 3));
		Assert.Equal(Piece.PieceType.Stone, above.type);
		Assert.Null(off);
		// The surviving pieces are the second piece on (2,3) plus the two from
		// CreateSeveralPieces.
		Assert.Equal(3, Object.FindObjectsOfType<Piece>().Length);
		Assert.Equal(Vector3.zero, crate.transform.position);
	}

	[Fact]
	public void ClonedPieceLandsOnItsTileWithItsLook()
	{
		// The prefab is set to Stone with a Saw before the scene loads. The clone takes those
		// values, and Looks supplies both a type look and an item look for them.
		GameObject prefab = LevelScene.PiecePrefab();
		prefab.GetComponent<Piece>().type = Piece.PieceType.Stone;
		prefab.GetComponent<Piece>().item = Piece.PieceItem.Saw;
		PiecesPanel panel = Load(Looks);

		Piece clone = Creator.ClonePieceAt(panel.GetTileAt(2, 3), prefab);
		EngineHost.RunSeconds(2f);

		Assert.True(Settled(panel, clone, 2, 3));
		Assert.Equal(Piece.PieceType.Stone, clone.type);
		Assert.Equal(1, clone.pieceParent.childCount);
		Assert.Equal(1, clone.itemParent.childCount);
		Assert.NotNull(clone.pieceTypeAnimator);
	}

	[Fact]
	public void PiecesWithEffectFallOnTheStruckTilesOncePerRun()
	{
		PiecesPanel panel = Load();
		GameObject go = new GameObject("Effect");
		// The object is inactive while the component is added and its fields are set, so Unity
		// runs the component's Awake only after it is configured.
		go.SetActive(false);
		CreatePiecesWithEffect effect = go.AddComponent<CreatePiecesWithEffect>();
		effect.panel = panel;
		effect.piecePrefab = LevelScene.PiecePrefab();
		effect.effectPrefab = EngineHost.CreatePrefab("Bolt");
		// The Light lets the test find every bolt instance with FindObjectsOfType.
		effect.effectPrefab.AddComponent<Light>();
		effect.secondsBefore = 0.5f;
		go.SetActive(true);
		int created = 0;
		// creationListeners is a static event, so the counter is removed again before the test's
		// asserts.
		Piece.PieceEvent count = piece => created++;
		Piece.creationListeners += count;

		EngineHost.RunFrames(1);
		// The second call comes three frames into the first run. Only three creations are expected
		// in all, so that second call must add none.
		effect.CreatePieces();
		EngineHost.RunFrames(3);
		effect.CreatePieces();
		EngineHost.RunSeconds(4f);
		Piece.creationListeners -= count;

		Assert.Equal(3, created);
		List<Vector3> struck = new List<Vector3>();
		foreach (Light bolt in Object.FindObjectsOfType<Light>())
		{
			struck.Add(bolt.transform.position);
		}
		// Every piece must stand at the position of one of the struck bolts.
		foreach (Piece piece in Object.FindObjectsOfType<Piece>())
		{
			Assert.Contains(piece.transform.position, struck);
		}
	}

	[Fact]
	public void RunsOfThreeByTypeOrItemMakeCombosAndGo()
	{
		PiecesPanel panel = Load();
		PieceCreator creator = Creator;
		List<(string tiles, ComboInfo info)> combos = new List<(string, ComboInfo)>();
		// Each combo is recorded as the tile coordinates of its pieces, read from their positions,
		// together with its ComboInfo.
		panel.GetComponent<PanelValidator>().comboListeners += (validator, pieces, info) =>
			combos.Add((string.Join(" ", pieces.ConvertAll(p => panel.GetTileAt(p.transform.position).x + "," + panel.GetTileAt(p.transform.position).y)), info));
		// Row y=1 holds three Water pieces with different items, which is a type combo. Column x=5
		// holds four Saw pieces of different types, which is an item combo of four. The two Stone
		// Anvils at y=4 are only a pair and make no combo.
		creator.CreatePieceAt(1, 1, Piece.PieceType.Water, Piece.PieceItem.Saw);
		creator.CreatePieceAt(2, 1, Piece.PieceType.Water, Piece.PieceItem.Shovel);
		creator.CreatePieceAt(3, 1, Piece.PieceType.Water, Piece.PieceItem.Mallet);
		creator.CreatePieceAt(5, 2, Piece.PieceType.Brick, Piece.PieceItem.Saw);
		creator.CreatePieceAt(5, 3, Piece.PieceType.Stone, Piece.PieceItem.Saw);
		creator.CreatePieceAt(5, 4, Piece.PieceType.Water, Piece.PieceItem.Saw);
		creator.CreatePieceAt(5, 5, Piece.PieceType.Wood, Piece.PieceItem.Saw);
		creator.CreatePieceAt(1, 4, Piece.PieceType.Stone, Piece.PieceItem.Anvil);
		creator.CreatePieceAt(2, 4, Piece.PieceType.Stone, Piece.PieceItem.Anvil);
		EngineHost.RunSeconds(3f);

		Assert.Equal(2, combos.Count);
		ComboInfo row = combos[0].info, column = combos[1].info;
		// The expected fields are amount, score, combo kind, type and item. A type combo leaves
		// its item as None, and an item combo leaves its type as None.
		Assert.Equal((3, 1, Piece.ComboResult.Type, Piece.PieceType.Water, Piece.PieceItem.None), (row.amount, row.score, row.comboType, row.pieceType, row.pieceItem));
		Assert.Equal((4, 2, Piece.ComboResult.Item, Piece.PieceType.None, Piece.PieceItem.Saw), (column.amount, column.score, column.comboType, column.pieceType, column.pieceItem));
		Assert.Equal("1,1 2,1 3,1", combos[0].tiles);
		Assert.Equal("5,2 5,3 5,4 5,5", combos[1].tiles);
		// Of the nine pieces, the seven in combos are removed, which leaves the pair of Stone
		// Anvils.
		Assert.Equal(2, Object.FindObjectsOfType<Piece>().Length);
	}

	[Fact]
	public void ComboPieceWithAnimatedLookGoesAfterItsDelay()
	{
		PiecesPanel panel = Load(Looks);
		PieceCreator creator = Creator;
		// Three Bricks stand in a column at x=1, from y=2 to y=4.
		Piece[] pieces = { creator.CreatePieceAt(1, 2, Piece.PieceType.Brick, Piece.PieceItem.Saw),
			creator.CreatePieceAt(1, 3, Piece.PieceType.Brick, Piece.PieceItem.Shovel), creator.CreatePieceAt(1, 4, Piece.PieceType.Brick, Piece.PieceItem.Mallet) };
		int combos = 0;
		panel.GetComponent<PanelValidator>().comboListeners += (validator, list, info) => combos++;
		// Frames are stepped one at a time until the combo fires, capped at 5 seconds of game
		// time.
		while (combos == 0 && Time.time < 5f)
		{
			EngineHost.RunFrames(1);
		}
		EngineHost.RunSeconds(1f);
		// One second after the combo, every piece must still exist, be locked from moving and have
		// its combo trigger set. After 0.3 seconds more they must all be gone, so the delay falls
		// between 1 and 1.3 seconds.
		bool kept = System.Array.TrueForAll(pieces, p => p != null && p.performingCombo && !p.GetComponent<MoveController>().canBeMoved
			&& p.pieceTypeAnimator.GetBool(Piece.hashed_TR_Combo));
		EngineHost.RunSeconds(0.3f);

		Assert.Equal(1, combos);
		Assert.True(kept);
		Assert.True(System.Array.TrueForAll(pieces, p => p == null));
	}
}
