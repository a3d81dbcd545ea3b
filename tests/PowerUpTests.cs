/*
 * Loads the level scene as the input tests do, and also gives the player prefab a box collider so
 * trigger items can detect the player. Items, lit dynamite, hammers and special pieces are
 * assembled from prefabs created at run time. Load fills the shared panel, creator and player
 * fields. Walk, WalkTo and Press drive player 0, and Put drops a copy of an item on a tile. The
 * constructor clears the static hit and explode delegates, because tests add handlers to them and
 * never remove them.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Xunit;

public class PowerUpTests
{
	internal static PiecesPanel panel;
	internal static PieceCreator creator;
	internal static PlayerActionManager player;

	public PowerUpTests()
	{
		EngineHost.Reset();
		PowerUp_Hammer.hitListeners = null;
		PowerUp_Dynamite.explodeListeners = null;
		Firework.hitListeners = null;
	}

	/// <summary>
	/// Idles the PieceCreator as the input tests do. The collider is added only when missing, so
	/// repeated loads never stack a second box.
	/// </summary>
	internal static void Load(System.Action<GameObject> extra = null)
	{
		LevelScene.Register(root =>
		{
			PieceCreator c = root.GetComponentsInChildren<PieceCreator>(true)[0];
			c.startingPieces = 0;
			c.timeBetweenBlocks = 1000f;
			GameObject prefab = GameSetupManager.instance.playerPrefab;
			if (prefab.GetComponent<BoxCollider>() == null)
			{
				BoxCollider box = prefab.AddComponent<BoxCollider>();
				box.center = new Vector3(0, 0.5f, 0);
				box.size = new Vector3(0.8f, 0.8f, 0.8f);
			}
			extra?.Invoke(root);
		});
		Application.LoadLevel(LevelScene.Name);
		EngineHost.RunFrames(2);
		panel = Object.FindObjectOfType<PiecesPanel>();
		creator = Object.FindObjectOfType<PieceCreator>();
		player = Object.FindObjectOfType<PlayerActionManager>();
	}

	/// <summary>
	/// The position is local to the parent.
	/// </summary>
	internal static GameObject Child(GameObject parent, string name, Vector3 at = default)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		child.transform.localPosition = at;
		return child;
	}

	/// <summary>
	/// A trigger cube with edges of size, its centre raised half a unit so it sits on the tile.
	/// </summary>
	internal static BoxCollider Trigger(GameObject go, float size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0, 0.5f, 0);
		box.size = Vector3.one * size;
		return box;
	}

	/// <summary>
	/// The hammer's Head sits one unit forward with its trigger and AreaRangeDetector disabled. The
	/// swing test shows it hits only between the StartHitting and StopHitting messages. The item is
	/// a trigger that holds the hammer prefab.
	/// </summary>
	static GameObject HammerItem()
	{
		GameObject hammer = EngineHost.CreatePrefab("Hammer");
		AnimationClip clip = new AnimationClip();
		clip.name = "Swing";
		hammer.AddComponent<Animation>().clip = clip;
		GameObject head = Child(hammer, "Head", new Vector3(0, 0, 1));
		Trigger(head, 0.5f).enabled = false;
		head.AddComponent<AreaRangeDetector>().enabled = false;
		GameObject item = EngineHost.CreatePrefab("HammerItem");
		Trigger(item, 0.5f);
		item.AddComponent<PowerUp_Hammer>().hammerPrefab = hammer;
		return item;
	}

	/// <summary>
	/// Each step holds the axis for 0.2 s and then idles for 0.15 s. For example, Walk(Horizontal,
	/// -1, 2) walks two tiles left.
	/// </summary>
	internal static void Walk(int axis, float value, int steps)
	{
		for (int i = 0; i < steps; i++)
		{
			InputHost.SetAxis(0, axis, value);
			EngineHost.RunSeconds(0.2f);
			InputHost.SetAxis(0, axis, 0);
			EngineHost.RunSeconds(0.15f);
		}
	}

	/// <summary>
	/// Walks horizontally first, then vertically. An equal coordinate means zero steps on that
	/// axis. The path must be free of pieces.
	/// </summary>
	void WalkTo(PieceTile tile)
	{
		PieceTile at = player.playerMoveController.tile;
		Walk(InputMappings.Horizontal, tile.x > at.x ? 1 : -1, System.Math.Abs(tile.x - at.x));
		Walk(InputMappings.Vertical, tile.y > at.y ? 1 : -1, System.Math.Abs(tile.y - at.y));
	}

	/// <summary>
	/// The lit prefab gets an optional one-second, non-looping blast. The item keeps the fuse in
	/// seconds, and a layer mask with both the piece bit and the player bit set, so the explosion
	/// can reach pieces and players.
	/// </summary>
	static GameObject DynamiteItem(float fuse, bool blast)
	{
		GameObject lit = EngineHost.CreatePrefab("Dynamite");
		Trigger(lit, 0.5f);
		if (blast)
		{
			ParticleSystem particles = Child(lit, "Blast").AddComponent<ParticleSystem>();
			particles.loop = false;
			particles.duration = 1f;
		}
		GameObject item = EngineHost.CreatePrefab("DynamiteItem");
		item.AddComponent<Animator>();
		Trigger(item, 0.5f);
		PowerUp_Dynamite dynamite = item.AddComponent<PowerUp_Dynamite>();
		dynamite.dynamitePrefab = lit;
		dynamite.secondsToExplode = fuse;
		dynamite.piecesLayer = 1 << LevelScene.PieceLayer | 1 << LevelScene.PlayerLayer;
		return item;
	}

	/// <summary>
	/// Defaults to the player's own tile, so the player picks the copy up. Two frames let the
	/// trigger contact register.
	/// </summary>
	GameObject Put(GameObject prefab, PieceTile tile = null)
	{
		tile = tile ?? player.playerMoveController.tile;
		GameObject copy = Object.Instantiate(prefab);
		copy.transform.position = tile.transform.position;
		EngineHost.RunFrames(2);
		return copy;
	}

	/// <summary>
	/// Button down for one frame, then up for one frame.
	/// </summary>
	static void Press(ActionKeys key)
	{
		InputHost.SetButton(0, (int)key, true);
		EngineHost.RunFrames(1);
		InputHost.SetButton(0, (int)key, false);
		EngineHost.RunFrames(1);
	}

	// The tile dx, dy steps from the player's corner toward the middle.
	PieceTile Toward(int dx, int dy)
	{
		PieceTile at = player.playerMoveController.tile;
		// Steps inward from whichever edge the player's corner touches. For example, from (6,0),
		// Toward(2,0) gives (4,0), and from (0,6), Toward(1,1) gives (1,5).
		return panel.GetTileAt(at.x + (at.x == 0 ? dx : -dx), at.y + (at.y == 0 ? dy : -dy));
	}

	/// <summary>
	/// Builds a piece template on the piece layer with a 0.9 box and a MoveController. With drop
	/// set, it also gets an ObjectDropper that looks for tiles.
	/// </summary>
	static GameObject PiecePrefab<T>(bool drop) where T : Piece
	{
		GameObject piece = EngineHost.CreatePrefab(typeof(T).Name);
		piece.layer = LevelScene.PieceLayer;
		BoxCollider box = piece.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.5f, 0);
		box.size = Vector3.one * 0.9f;
		piece.AddComponent<MoveController>();
		piece.AddComponent<T>();
		if (drop)
		{
			piece.AddComponent<ObjectDropper>().tilesLayerMask = 1 << LevelScene.TileLayer;
		}
		return piece;
	}

	/// <summary>
	/// Reserves the tile on the panel, snaps the copy onto it, and sets it up as a Magic piece that
	/// cannot combo, with its own Animator.
	/// </summary>
	MagicPiece Magic(GameObject prefab, int x, int y)
	{
		GameObject copy = Object.Instantiate(prefab);
		MoveController mover = copy.GetComponent<MoveController>();
		mover.panel = panel;
		mover.ReserveTile(panel.GetTileAt(x, y));
		copy.transform.position = mover.tile.transform.position;
		MagicPiece magic = copy.GetComponent<MagicPiece>();
		magic.type = Piece.PieceType.Magic;
		magic.canMakeCombo = false;
		magic.magicAnimator = copy.AddComponent<Animator>();
		return magic;
	}

	[Fact]
	public void ComboDropsTheBestFittingItemThatThePlayerPicksUpByWalkingIn()
	{
		GameObject small = HammerItem(), fit = HammerItem(), big = HammerItem();
		// The dropper offers items for combos of 2, 3 and 4 pieces. The rename runs before the
		// combo spawns anything, so the clone of the three-piece entry is named "Fit(Clone)".
		Load(root => root.AddComponent<PowerUpDropper>().itemPrefabs = new[] {
			new PowerUpDropper.PiecesForItem { piecesRequired = 2, itemPrefab = small },
			new PowerUpDropper.PiecesForItem { piecesRequired = 3, itemPrefab = fit },
			new PowerUpDropper.PiecesForItem { piecesRequired = 4, itemPrefab = big } });
		fit.name = "Fit";
		// Three Water pieces in a row, (1,2) to (3,2), with items 1 to 3, make a three-piece
		// combo. That drops exactly one item, on a border tile. Walking onto it gives the player a
		// hammer and destroys the item.
		for (int x = 1; x <= 3; x++)
		{
			creator.CreatePieceAt(x, 2, Piece.PieceType.Water, (Piece.PieceItem)x);
		}
		EngineHost.RunSeconds(3f);

		PowerUp[] items = Object.FindObjectsOfType<PowerUp>();
		Assert.Single(items);
		Assert.Equal("Fit(Clone)", items[0].name);
		PieceTile tile = panel.GetTileAt(items[0].transform.position);
		Assert.True(panel.TileIsInBorder(tile.x, tile.y));
		WalkTo(tile);
		EngineHost.RunFrames(2);

		Assert.IsType<PowerUp_Hammer>(player.powerUp);
		Assert.True(items[0] == null);
	}

	[Fact]
	public void HeldPowerUpIsKeptAcrossLoadsForTheSamePlayer()
	{
		// After a reload, the newly found PlayerActionManager holds the same PowerUp instance as
		// before.
		Load();
		Put(HammerItem());
		PowerUp held = player.powerUp;
		Application.LoadLevel(LevelScene.Name);
		EngineHost.RunFrames(2);
		player = Object.FindObjectOfType<PlayerActionManager>();

		Assert.NotNull(held);
		Assert.Same(held, player.powerUp);
	}

	[Fact]
	public void ItemLeftOnTheFloorWarnsThenVanishes()
	{
		Load();
		// Dropped two tiles from the player, so it stays on the floor. The disappear trigger comes
		// on between 11.5 s and 12.5 s, and the animator speeds up from 1 to 4 by 14.5 s. The item
		// is destroyed between 14.5 s and 15.1 s.
		GameObject item = Put(DynamiteItem(2f, false), Toward(2, 0));
		Animator animator = item.GetComponent<Animator>();
		EngineHost.RunSeconds(11.5f);
		bool early = animator.GetBool(PowerUp.hashed_TR_Disappear);
		EngineHost.RunSeconds(1f);
		bool warned = animator.GetBool(PowerUp.hashed_TR_Disappear);
		float speed = animator.speed;
		EngineHost.RunSeconds(2f);

		Assert.False(early);
		Assert.True(warned);
		Assert.Equal(1f, speed);
		Assert.Equal(4f, animator.speed);
		Assert.True(item != null);
		EngineHost.RunSeconds(0.6f);
		Assert.True(item == null);
	}

	[Fact]
	public void UseKeySwingsTheHammerThatHitsOnlyBetweenItsAnimationEvents()
	{
		Load();
		PieceTile front = Toward(0, 1);
		// The player faces the front tile, which holds a stone, and then picks up the hammer. Two
		// seconds pass before Use is pressed.
		player.transform.forward = front.transform.position - player.transform.position;
		Piece piece = creator.CreatePieceAt(front.x, front.y, Piece.PieceType.Stone, Piece.PieceItem.Saw);
		Put(HammerItem());
		List<Transform> hits = new List<Transform>();
		PowerUp_Hammer.hitListeners += (hammer, target) => hits.Add(target);
		EngineHost.RunSeconds(2f);

		Press(ActionKeys.Use);
		GameObject swing = player.powerUp.gameObject;
		EngineHost.RunFrames(3);
		bool before = piece != null;
		// The messages stand where animation events would fire. No hit happens in the three frames
		// before StartHitting, and one hit on the stone happens after it. A second later the swing
		// object is gone and the player's slot is empty.
		swing.SendMessage("StartHitting");
		EngineHost.RunFrames(3);
		swing.SendMessage("StopHitting");
		EngineHost.RunSeconds(1f);

		Assert.True(before);
		Assert.True(piece == null);
		Assert.Equal(new[] { piece.transform }, hits);
		Assert.True(swing == null);
		Assert.True(player.powerUp == null);
	}

	[Fact]
	public void LitDynamiteExplodesAfterItsFuseBreakingPiecesNearAndThrowingThePlayer()
	{
		// Shake goes on the camera so the blast can move it. The near piece is one tile inward
		// diagonally and the far one two tiles, and the dynamite is picked up from the player's
		// own tile.
		Load(root => root.GetComponentsInChildren<Camera>(true)[0].gameObject.AddComponent<Shake>());
		PieceTile corner = player.playerMoveController.tile;
		Piece near = creator.CreatePieceAt(Toward(1, 1).x, Toward(1, 1).y, Piece.PieceType.Stone, Piece.PieceItem.Saw);
		Piece far = creator.CreatePieceAt(Toward(2, 2).x, Toward(2, 2).y, Piece.PieceType.Water, Piece.PieceItem.Shovel);
		Put(DynamiteItem(2f, false));
		int pieces = -1;
		PowerUp_Dynamite.explodeListeners += (dynamite, targets, count) => pieces = count;
		EngineHost.RunSeconds(2f);
		Vector3 camera = Camera.main.transform.position;

		// Use lights it. Nothing has exploded at 1.9 s, and by 2.1 s one piece is reported, the
		// near one is gone and the far one remains. The player is thrown to a different corner and
		// the camera has moved.
		Press(ActionKeys.Use);
		EngineHost.RunSeconds(1.9f);
		bool early = near != null && pieces < 0;
		EngineHost.RunSeconds(0.2f);

		Assert.True(early);
		Assert.Equal(1, pieces);
		Assert.True(near == null);
		Assert.True(far != null);
		Assert.NotEqual(corner, player.playerMoveController.tile);
		Assert.Contains(player.playerMoveController.tile, panel.GetCorners());
		Assert.NotEqual(camera, Camera.main.transform.position);
	}

	[Fact]
	public void PieceTouchingLitDynamiteExplodesItOnce()
	{
		Load();
		PieceTile corner = player.playerMoveController.tile;
		Put(DynamiteItem(2.5f, true));
		int explosions = 0;
		PowerUp_Dynamite.explodeListeners += (dynamite, targets, count) => explosions++;
		Press(ActionKeys.Use);
		// After lighting it, the player steps off, and a piece is created on the corner where the
		// dynamite lies. It explodes within 1.8 s, before its 2.5 s fuse, and two more seconds add
		// no second explosion.
		Walk(InputMappings.Horizontal, corner.x == 0 ? 1 : -1, 1);
		creator.CreatePieceAt(corner.x, corner.y, Piece.PieceType.Stone, Piece.PieceItem.Saw);
		EngineHost.RunSeconds(1.8f);
		int early = explosions;
		EngineHost.RunSeconds(2f);

		Assert.Equal(1, early);
		Assert.Equal(1, explosions);
	}

	[Fact]
	public void RemovePowerUpsClearsTheUnusedOnes()
	{
		Load();
		// The lit dynamite is left behind, a hammer is held, and another hammer lies three tiles
		// inward. Act removes the held and floor items but leaves the lit dynamite. held == null
		// is Unity's destroyed check, while IsType still sees the C# object.
		PieceTile corner = player.playerMoveController.tile;
		Put(DynamiteItem(5f, false));
		Press(ActionKeys.Use);
		PowerUp lit = player.powerUp;
		Walk(InputMappings.Horizontal, corner.x == 0 ? 1 : -1, 1);
		Put(HammerItem());
		PowerUp held = player.powerUp;
		GameObject floor = Put(HammerItem(), Toward(3, 0));

		new GameObject("Remove").AddComponent<ActionRemovePowerUps>().Act();
		EngineHost.RunFrames(1);

		Assert.IsType<PowerUp_Hammer>(held);
		Assert.True(held == null);
		Assert.True(floor == null);
		Assert.True(player.powerUp == null);
		Assert.True(lit != null);
	}

	[Fact]
	public void InventoryShowsEachPlayersPowerUp()
	{
		// The slot prefab's two player backgrounds start disabled. The inventory creates one slot
		// for the single player, hidden until that player holds a power-up. The slot then shows a
		// sprite named after the power-up's type, the label "P1" and the P1 background.
		GameObject slot = EngineHost.CreatePrefab("Slot");
		PlayerItemUI ui = slot.AddComponent<PlayerItemUI>();
		ui.playerLabel = Child(slot, "Label").AddComponent<UILabel>();
		ui.powerUpSprite = Child(slot, "Sprite").AddComponent<UISprite>();
		ui.player1BackgroundSprite = Child(slot, "P1").AddComponent<UISprite>();
		ui.player2BackgroundSprite = Child(slot, "P2").AddComponent<UISprite>();
		ui.player1BackgroundSprite.enabled = ui.player2BackgroundSprite.enabled = false;
		Load(root => Child(root, "Inventory").AddComponent<PlayersInventoryUI>().playerItemUIPrefab = slot);
		PlayersInventoryUI inventory = Object.FindObjectOfType<PlayersInventoryUI>();
		PlayerItemUI shown = inventory.GetComponentsInChildren<PlayerItemUI>(true)[0];
		bool hidden = !shown.gameObject.activeSelf;

		Put(HammerItem());

		Assert.Equal(1, inventory.transform.childCount);
		Assert.True(hidden);
		Assert.True(shown.gameObject.activeSelf);
		Assert.Equal("PowerUp_Hammer", shown.powerUpSprite.spriteName);
		Assert.Equal("P1", shown.playerLabel.text);
		Assert.True(shown.player1BackgroundSprite.enabled);
	}

	[Fact]
	public void MagicPieceIsActiveWhileItStandsOnAMagicTile()
	{
		Load();
		// Magic piece at (1,2) with (2,2) as its only magic tile. It is inactive at the start,
		// active after moving right onto (2,2), and inactive again after moving on to (3,2).
		MagicPiece magic = Magic(PiecePrefab<MagicPiece>(false), 1, 2);
		magic.magicTiles = new[] { panel.GetTileAt(2, 2) };
		EngineHost.RunFrames(2);
		bool before = magic.magicAnimator.GetBool(MagicPiece.hashed_B_Active);
		MoveController mover = magic.GetComponent<MoveController>();
		mover.Displace(Vector3.right);
		EngineHost.RunSeconds(0.5f);
		bool on = magic.magicAnimator.GetBool(MagicPiece.hashed_B_Active);
		mover.Displace(Vector3.right);
		EngineHost.RunSeconds(0.5f);

		Assert.False(before);
		Assert.True(on);
		Assert.Equal(3, mover.tile.x);
		Assert.False(magic.magicAnimator.GetBool(MagicPiece.hashed_B_Active));
	}

	[Fact]
	public void TwinsActivateNewMagicPiecesOnTheirTiles()
	{
		Load(root =>
		{
			// The level does not start on its own, so the twins are set up before StartLevel. The
			// 1000 s gap leaves only the first activation inside the test.
			root.GetComponentsInChildren<LevelManager>(true)[0].startOnInitialize = false;
			TwinsController twins = Child(root, "Twins").AddComponent<TwinsController>();
			twins.panel = root.GetComponentsInChildren<PiecesPanel>(true)[0];
			twins.specialPieceType = Piece.PieceType.Magic;
			twins.tileEffectPrefab = EngineHost.CreatePrefab("TileEffect");
			twins.secondsBetweenMagic = 1000f;
		});
		LevelManager.instance.StartLevel();
		GameObject prefab = PiecePrefab<MagicPiece>(false);
		List<MagicPiece> pieces = new List<MagicPiece>();
		// Fills every tile, with x = i % columns and y = i / columns. For example, with 7 columns,
		// i = 9 gives (2,1). Exactly three of these pieces become active.
		for (int i = 0; i < panel.rows * panel.columns; i++)
		{
			pieces.Add(Magic(prefab, i % panel.columns, i / panel.columns));
		}
		EngineHost.RunFrames(2);

		Assert.Equal(3, pieces.FindAll(m => m.magicAnimator.GetBool(MagicPiece.hashed_B_Active)).Count);
	}

	[Fact]
	public void FireworksComboSendsFireworksThatHitTheGyrocopter()
	{
		Load();
		// The gyrocopter is placed above the board at (0,5,6) with its own EnemyDamageable.
		Gyrocopter gyrocopter = new GameObject("Gyrocopter").AddComponent<Gyrocopter>();
		gyrocopter.damageable = gyrocopter.gameObject.AddComponent<EnemyDamageable>();
		gyrocopter.transform.position = new Vector3(0, 5, 6);
		GameObject prefab = PiecePrefab<FireworksPiece>(true);
		FireworksPiece fireworks = prefab.GetComponent<FireworksPiece>();
		fireworks.particlesPrefab = EngineHost.CreatePrefab("Sparks");
		fireworks.fireworkPrefab = EngineHost.CreatePrefab("Firework");
		fireworks.fireworkPrefab.AddComponent<Firework>();
		int hits = 0;
		Firework.hitListeners += () => hits++;
		// Three Fireworks pieces in a row, (1,1) to (3,1), combo together. After 2 s there are
		// three Sparks clones, one at (2,1), and a firework in flight. A second later no fireworks
		// piece or firework remains, three hits were counted, and the gyrocopter has 2 lives left.
		for (int x = 1; x <= 3; x++)
		{
			creator.CreatePieceAt(x, 1, Piece.PieceType.Fireworks, (Piece.PieceItem)x, prefab);
		}
		EngineHost.RunSeconds(2f);
		GameObject[] sparks = System.Array.FindAll(Object.FindObjectsOfType<GameObject>(), g => g.name == "Sparks(Clone)");
		bool flying = Object.FindObjectOfType<Firework>() != null;
		EngineHost.RunSeconds(1f);

		Assert.Equal(3, sparks.Length);
		Assert.Contains(sparks, g => g.transform.position == panel.GetTileAt(2, 1).transform.position);
		Assert.True(flying);
		Assert.Null(Object.FindObjectOfType<FireworksPiece>());
		Assert.Null(Object.FindObjectOfType<Firework>());
		Assert.Equal(3, hits);
		Assert.Equal(2, gyrocopter.damageable.currentLifes);
	}
}
