/*
 * Feeds two DelegatedPieceCreators the same random sequence of pieces: each refill makes
 * piecesToEnqueue entries and puts each one on both queues. NextPieceToCreate picks the queue by
 * which creator asks, so a player who draws faster triggers refills that also lengthen the other
 * player's queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class PieceCreatorDelegate : MonoBehaviour, DelegatedPieceCreatorInterface
{
	public DelegatedPieceCreator creatorForPlayer1;
	public DelegatedPieceCreator creatorForPlayer2;
	public struct PieceToCreateInfo {
	    public Vector2 tilePosition;
		public Piece.PieceType type;
		public Piece.PieceItem item;
    }
	protected Queue<PieceToCreateInfo> queueOfPiecesOnPanel1 = new Queue<PieceToCreateInfo>(120);
	protected Queue<PieceToCreateInfo> queueOfPiecesOnPanel2 = new Queue<PieceToCreateInfo>(120);

	[Header("Performance only")]
	public int piecesToEnqueue = 12;

	//---------------------------------------------------------------------

	void Awake() {
		if ( creatorForPlayer1 != null ) {
			creatorForPlayer1.creatorDelegate = this;
		}
		if ( creatorForPlayer2 != null ) {
			creatorForPlayer2.creatorDelegate = this;
		}
	}

	//---------------------------------------------------------------------

	public Vector2 NextPieceToCreate( DelegatedPieceCreator delegatedCreator, int piecesCreatedBefore, out Piece.PieceType type, out Piece.PieceItem item ) {
		Queue<PieceToCreateInfo> queue = queueOfPiecesOnPanel1;
		// Any creator other than creatorForPlayer2 reads the first queue.
		if ( delegatedCreator == creatorForPlayer2 ) {
			queue = queueOfPiecesOnPanel2;
		}

		if ( queue.Count == 0 ) {
			RefillQueues();
		}
		PieceToCreateInfo info = queue.Dequeue();
		// Refilling as soon as the queue empties also appends to the other queue: with 12 per
		// refill, once player 1 has taken all 12, the second queue grows from 12 to 24.
		if ( queue.Count == 0 ) {
			RefillQueues();
		}

		type = info.type;
		item = info.item;
		return info.tilePosition;
	}

	//---------------------------------------------------------------------

	protected void RefillQueues() {
    	List<Piece.PieceType> types = LevelManager.instance.pieceTypesAvailable;
    	List<Piece.PieceItem> items = LevelManager.instance.pieceItemsAvailable;

		if ( piecesToEnqueue <= 0 ) {
			// A setting of zero or less is replaced by 2, so a refill always adds pieces.
			piecesToEnqueue = 2;
		}

		for ( int i=0; i<piecesToEnqueue; ++i ) {
			PieceToCreateInfo piece;
	    	piece = new PieceToCreateInfo();
	    	// Each coordinate is 1 to 5, since integer Random.Range excludes the upper bound.
	    	piece.tilePosition = new Vector2(Random.Range(1,6),Random.Range(1,6));
			piece.type = types[Random.Range(0, types.Count)];
			piece.item = items[Random.Range(0, items.Count)];

			queueOfPiecesOnPanel1.Enqueue( piece );
			queueOfPiecesOnPanel2.Enqueue( piece );
		}
	}
}
