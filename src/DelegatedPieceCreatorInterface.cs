/*
 * Contract that supplies each next piece's position, type and item, given how many pieces were
 * created before.
 */
using UnityEngine;

public interface DelegatedPieceCreatorInterface
{
	Vector2 NextPieceToCreate(DelegatedPieceCreator delegatedCreator, int piecesCreatedBefore, out Piece.PieceType type, out Piece.PieceItem item);
}
