/*
 * Relays animation and lifecycle callbacks from a piece's visual object to the Piece found under
 * the same hierarchy root. In Start it copies this object's break and land clips onto that Piece.
 * Every relay does nothing when no Piece was found.
 */
using UnityEngine;

public class PieceTypeObject : MonoBehaviour
{
	public Piece piece;
	public AudioClip breakClip;
	public AudioClip landClip;

    void Start()
    {
		
        // The search starts from the root, so the Piece can sit on another branch rather than on a
        // parent of this object.
        piece = transform.root.GetComponentInChildren<Piece>();
		if (piece != null) {
			piece.breakClip = breakClip;
			piece.droppedClip = landClip;
		}
    }

	public void OnDeactivatePiece() {
		if (piece != null)
			piece.SoftDestruction();
    }

	public void DestroyItem() {
		if (piece != null)
			piece.DestroyItem();
	}

	public void OnAnimationEnded() {
		if (piece != null)
			piece.HardDestruction();
	}

	public void EnableMovement() {
		if (piece != null) {
			MoveController move = piece.GetComponent<MoveController>();
			if (move != null)
				move.canBeMoved = true;
		}
	}

	public void DisableMovement() {
		if (piece != null) {
			MoveController move = piece.GetComponent<MoveController>();
			if (move != null)
				move.canBeMoved = false;
		}
	}
}
