using UnityEngine;

public class DelegatedPieceCreator : PieceCreator {

	public DelegatedPieceCreatorInterface creatorDelegate;
	protected int piecesCreatedBefore;

	public override Piece CreatePiece (Piece.PieceType type, Piece.PieceItem item, GameObject prefabToClone = null) {
		if (creatorDelegate == null) {
			Debug.LogError ("No piece creator delegate");
			return null;
		}

		if (prefabToClone == null) {
			prefabToClone = piecePrefab;
		}
		if (prefabToClone == null)
			return null;

		// does not have the required information
		if (itemsAvailable == null || itemsAvailable.Count == 0 || typesAvailable == null || typesAvailable.Count == 0)
			return null;

		var tilePos = creatorDelegate.NextPieceToCreate (this, piecesCreatedBefore, out type, out item);

		// get tile to instantiate
		PieceTile tile = panel.GetTileAt ((int) tilePos.x, (int) tilePos.y);
		if (tile == null) {
			return null;
		}

		// check that tile is free
		MoveController move = panel.ControllerAt(tile);
		if (move != null && !(move is PlayerMoveController)) {
			tile = panel.GetRandomFreeTile (false);
		}
		if (tile == null) {
			return null;
		}

		// create it
		var pieceObject = GameObjectUtils.Instantiate (prefabToClone, true);

		var pos = tile.transform.position;
		pos.y += initialHeight;
		pieceObject.transform.position = pos;
		
		// after that, rotate
		pieceObject.transform.rotation = panel.transform.rotation;
		// for all items but bombs and gems, create a random rotation around its normal
		if (type != Piece.PieceType.Water && type != Piece.PieceType.Gem) {
			pieceObject.transform.Rotate (panel.transform.up, 90 * Random.Range (0, 4));
		}

		// set item type
		var piece = pieceObject.GetComponent<Piece> ();
		if (piece != null) {
			// check if need to activate dropper
			var dropper = piece.gameObject.GetComponentInChildren<ObjectDropper> ();
			if (dropper != null) {
				dropper.enabled = true;
				dropper.targetTile = tile;
			}
			
			// and also set item type accordingly
			piece.type = type;
			piece.item = item;
		}
		
		// set the controller's panel
		MoveController moveController = piece.GetComponent<MoveController> ();
		if (moveController != null) {
			moveController.panel = panel;
		}

		++piecesCreatedBefore;

		return piece;
	}
}
