/*
 * Drives a bool on a separate animator that stays true while the piece stands on one of a listed
 * set of tiles. The check runs each time the piece's MoveController reports a move, subscribed in
 * Start and removed in OnDestroy. UpdateMagicPiece forces the same check on demand.
 */
using UnityEngine;

public class MagicPiece : Piece
{
	public Animator magicAnimator;
	public PieceTile[] magicTiles = new PieceTile[0];

	//---------------------------------------------------------------------

	public static int hashed_B_Active = Animator.StringToHash("B_Active");

	//---------------------------------------------------------------------

	protected override void Start() {
		base.Start();

		MoveController movement = GetComponent<MoveController>();
		if ( movement != null ) {
			movement.instanceMoveListeners += OnPieceMoved;
		}
	}

	void OnDestroy() {
		MoveController movement = GetComponent<MoveController>();
		if ( movement != null ) {
			movement.instanceMoveListeners -= OnPieceMoved;
		}
	}

	//---------------------------------------------------------------------

	public void UpdateMagicPiece() {
		MoveController movement = GetComponent<MoveController>();
		if ( movement != null ) {
			// Passes false for willMove, because the handler only reads the controller's current
			// tile.
			OnPieceMoved( movement, false );
		}
	}

	//---------------------------------------------------------------------

	private void OnPieceMoved( MoveController controller, bool willMove ) {
		if ( magicAnimator == null ) {
			return;
		}
		bool isOverMagicTile = false;
		// Tiles match by reference, and an empty list always sets the bool to false.
		for ( int i=0; i<magicTiles.Length; ++i ) {
			if ( magicTiles[i] == controller.tile ) {
				isOverMagicTile = true;
				break;
			}
		}
		magicAnimator.SetBool( hashed_B_Active, isOverMagicTile );
	}
}
