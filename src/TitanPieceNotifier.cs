/*
 * Forwards an EndOverheat call to the assigned TitanPiece, and does nothing when none is set.
 */
using UnityEngine;

public class TitanPieceNotifier : MonoBehaviour
{
    public TitanPiece titanPiece;

    public void EndOverheat() {
        if (titanPiece == null)
            return;
        
        titanPiece.EndOverheat();
    }
}
