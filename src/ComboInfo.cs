/*
 * Records one combo found on the panel: its piece count, a score, the combo kind and, when that
 * kind carries the Type or Item flag, the type or item read from the first piece.
 */
using System.Collections.Generic;

public class ComboInfo
{
	public int amount;
	public int score;
	public Piece.ComboResult comboType;
	public Piece.PieceType pieceType = Piece.PieceType.None;
	public Piece.PieceItem pieceItem = Piece.PieceItem.None;

	public ComboInfo(List<Piece> comboPieces, Piece.ComboResult comboType_, int piecesForCombo)
	{
		amount = comboPieces.Count;
		comboType = comboType_;
		// A minimum-size combo scores 1; for example, 5 pieces with piecesForCombo 3 score 3.
		score = amount - piecesForCombo + 1;

		if ((comboType & Piece.ComboResult.Type) == Piece.ComboResult.Type)
		{
			pieceType = comboPieces[0].type;
		}

		if ((comboType & Piece.ComboResult.Item) == Piece.ComboResult.Item)
		{
			pieceItem = comboPieces[0].item;
		}
	}

	public override string ToString()
	{
		return string.Format("Combo type [{0}]: {1} pieceType = {2} item = {3}", score, comboType, pieceType, pieceItem);
	}
}
