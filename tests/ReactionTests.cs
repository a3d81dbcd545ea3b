/*
 * Checks how pieces and players react when something lands on them, hits them, slides them or
 * drags them. Each test starts from a reset engine host and advances simulated time between setup
 * and assertions. Scene loading, the piece creator, the player, the panel and the Trigger collider
 * helper come from PowerUpTests through the static import. Drop makes a piece and lets time pass
 * before returning it. OnTop adds a raised trigger box to a prefab's falling-reaction object, so a
 * test changes the prefab before any copy is made from it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static PowerUpTests;

public class ReactionTests
{
	/// <summary>
	/// Counter shared by every test in the class and not reset by the constructor. Each Drop
	/// increments it and uses made % 7 as both type and item, so consecutive drops cycle through
	/// seven values; for example, made 9 gives 2 for both.
	/// </summary>
	static int made;

	public ReactionTests()
	{
		// xUnit builds a new instance for each test, so this resets the engine host before every
		// test.
		EngineHost.Reset();
	}

	static Piece Drop(int x, int y, GameObject prefab = null)
	{
		made++;
		Piece piece = creator.CreatePieceAt(x, y, (Piece.PieceType)(made % 7), (Piece.PieceItem)(made % 7), prefab);
		// Advances two simulated seconds before returning, so callers get a piece that has had
		// time to land on its tile.
		EngineHost.RunSeconds(2f);
		return piece;
	}

	static BoxCollider OnTop(GameObject prefab)
	{
		// Takes the first ReactToObjectFalling among the prefab's children, inactive ones
		// included, and adds a trigger box of size 0.8 to its object through the shared helper.
		BoxCollider box = Trigger(prefab.GetComponentsInChildren<ReactToObjectFalling>(true)[0].gameObject, 0.8f);
		// Lifts the box 1.5 units above the object, where a body coming from above passes.
		box.center = new Vector3(0, 1.5f, 0);
		return box;
	}

	[Fact]
	public void PieceFallingOnThePlayerSendsItToAFreeCorner()
	{
		Load();
		PieceTile corner = player.playerMoveController.tile;
		// Drops the piece onto the player's own tile. The player must then stand on a different
		// board corner while the piece keeps the old tile.
		Piece piece = Drop(corner.x, corner.y);
		EngineHost.RunSeconds(0.5f);

		Assert.NotEqual(corner, player.playerMoveController.tile);
		Assert.Contains(player.playerMoveController.tile, panel.GetCorners());
		Assert.Equal(corner, piece.tile);
	}

	[Fact]
	public void AirbornePieceOverAPieceBreaksIt()
	{
		Load();
		GameObject prefab = LevelScene.PiecePrefab();
		OnTop(prefab);
		Piece below = Drop(2, 2, prefab);
		GameObject hover = Object.Instantiate(LevelScene.PiecePrefab());
		// Disabling the dropper and stopping the mover leaves this copy hovering where it is
		// placed instead of dropping.
		hover.GetComponent<ObjectDropper>().enabled = false;
		MoveController mover = hover.GetComponent<MoveController>();
		mover.Stop();
		hover.transform.position = below.transform.position + new Vector3(0, 1.2f, 0);
		EngineHost.RunFrames(3);
		// Shows that the lower piece survives while the hovering one is not marked airborne, so
		// its later destruction is caused by setting isOnTheAir.
		bool grounded = below != null;
		mover.isOnTheAir = true;
		EngineHost.RunFrames(3);

		Assert.True(grounded);
		// Unity's overloaded == reports a destroyed object as null.
		Assert.True(below == null);
	}

	[Fact]
	public void PlayerFallenOnAPlayerPushesIt()
	{
		Load(root =>
		{
			GameSetupManager.instance.numberOfPlayers = 2;
			OnTop(GameSetupManager.instance.playerPrefab);
		});
		PlayerActionManager[] players = PlayerActionManager.GetPlayers();
		PlayerMoveController below = players[0].playerMoveController, above = players[1].playerMoveController;
		PieceTile at = below.tile;
		// Pushes away from the board edge. A player in column 0 gets side 1; otherwise side is -1.
		// The upper player is offset the opposite way, so the push should land below on column
		// at.x + side.
		int side = at.x == 0 ? 1 : -1;
		above.Stop();
		above.isOnTheAir = true;
		above.transform.position = below.transform.position + new Vector3(-0.4f * side, 1.2f, 0);
		EngineHost.RunSeconds(0.5f);

		Assert.Equal(at.x + side, below.tile.x);
		Assert.Equal(at.y, below.tile.y);
	}

	[Fact]
	public void FireballBreaksAPieceThatNotifiesItsHit()
	{
		Load();
		Piece piece = Drop(2, 2);
		int hits = 0;
		// Counts how many times the piece reports being hit; the assertion expects exactly one.
		piece.gameObject.AddComponent<NotifyOnObjectFalling>().hitEventListeners.AddListener(() => hits++);
		GameObject fireball = new GameObject("Fireball");
		fireball.AddComponent<SphereCollider>().isTrigger = true;
		fireball.AddComponent<DestroyPieceOnCollision>();
		// Places the trigger sphere just above the piece so the two overlap.
		fireball.transform.position = piece.transform.position + new Vector3(0, 0.6f, 0);
		EngineHost.RunFrames(3);

		Assert.True(piece == null);
		Assert.Equal(1, hits);
	}

	[Fact]
	public void HitEntitiesInsideHitsPiecesAndPlayers()
	{
		Load();
		Piece piece = Drop(2, 2);
		PieceTile corner = player.playerMoveController.tile;
		// Places one hitter over the piece and one over the player. The mask sets the piece and
		// player layer bits, so either hitter can affect both kinds.
		foreach (Vector3 at in new[] { piece.transform.position, player.transform.position })
		{
			HitEntitiesInside hitter = new GameObject("Hitter").AddComponent<HitEntitiesInside>();
			hitter.layerMask = 1 << LevelScene.PieceLayer | 1 << LevelScene.PlayerLayer;
			hitter.centerOffset = new Vector3(0, 0.5f, 0);
			hitter.transform.position = at;
		}
		EngineHost.RunFrames(2);

		Assert.True(piece == null);
		Assert.NotEqual(corner, player.playerMoveController.tile);
		Assert.Contains(player.playerMoveController.tile, panel.GetCorners());
	}

	[Fact]
	public void AreaRangeDetectorReportsWhatEntersAndLeaves()
	{
		GameObject area = new GameObject("Area");
		Trigger(area, 1f);
		AreaRangeDetector detector = area.AddComponent<AreaRangeDetector>();
		List<Collider> seen = new List<Collider>();
		// Listeners get the detector and a collider. The expected list, body then null, shows that
		// entering passes the collider and leaving passes null.
		detector.listeners += (d, c) => seen.Add(c);
		BoxCollider body = new GameObject("Body").AddComponent<BoxCollider>();
		body.transform.position = new Vector3(0, 0.5f, 0);
		EngineHost.RunFrames(3);
		int inside = detector.targetsAvailable.Count;
		body.transform.position = new Vector3(5, 0, 0);
		EngineHost.RunFrames(3);

		Assert.Equal(1, inside);
		Assert.Equal(new Collider[] { body, null }, seen);
		Assert.Empty(detector.targetsAvailable);
	}

	[Fact]
	public void PiecePushedOntoASlideTileSlidesOn()
	{
		Load();
		GameObject ice = new GameObject("Ice");
		Trigger(ice, 0.5f);
		ice.AddComponent<SlideInsideTile>();
		// The slide trigger sits on tile (2,2). A piece pushed right from (1,2) crosses it and
		// must end in column 3 with shouldSlide cleared.
		ice.transform.position = panel.GetTileAt(2, 2).transform.position;
		Piece piece = Drop(1, 2);
		piece.GetComponent<MoveController>().Displace(Vector3.right);
		EngineHost.RunSeconds(1f);

		Assert.Equal(3, piece.tile.x);
		Assert.False(piece.GetComponent<MoveController>().shouldSlide);
	}

	[Fact]
	public void CollisionShowsTheObjectAtTheContactFacingTheNormal()
	{
		GameObject wall = new GameObject("Wall");
		wall.AddComponent<BoxCollider>();
		wall.transform.position = new Vector3(5, 0, 3);
		ActivateOnCollision activate = wall.AddComponent<ActivateOnCollision>();
		activate.objectToActivate = new GameObject("Sparks");
		activate.objectToActivate.SetActive(false);
		// A default sphere has radius 0.5, so at x 5.9 its nearest point to the wall is x 5.4. The
		// asserts expect the sparks there, facing Vector3.left.
		new GameObject("Ball").AddComponent<SphereCollider>().transform.position = new Vector3(5.9f, 0, 3);
		EngineHost.RunFrames(2);
		Transform sparks = activate.objectToActivate.transform;

		Assert.True(sparks.gameObject.activeSelf);
		Assert.True(Vector3.Distance(new Vector3(5.4f, 0, 3), sparks.position) < 1e-4f);
		Assert.True(Vector3.Distance(Vector3.left, sparks.forward) < 0.01f, sparks.forward.ToString());
	}

	[Fact]
	public void FastDragDisplacesThePiece()
	{
		Load();
		Piece piece = Drop(1, 2);
		piece.gameObject.AddComponent<PieceDragger>().moveController = piece.GetComponent<MoveController>();
		// A 30-unit drag must leave the piece in column 1, while a 120-unit drag moves it to
		// column 2.
		piece.SendMessage("OnDrag", new Vector2(30, 0));
		EngineHost.RunSeconds(0.5f);
		int slow = piece.tile.x;
		piece.SendMessage("OnDrag", new Vector2(120, 0));
		EngineHost.RunSeconds(0.5f);

		Assert.Equal(1, slow);
		Assert.Equal(2, piece.tile.x);
	}
}
