/*
 * Handles colliders entering the laser. A mirror piece is passed to the Titan as a hit. A player
 * is told that an object landed on them, through ReactToObjectFalling when the player has one and
 * through ObjectFellOnTop otherwise.
 */
using UnityEngine;

public class TitanLaser : MonoBehaviour
{
    public Titan titan;
    
    protected void OnTriggerEnter(Collider collider)
    {
        if (!enabled)
        {
            return;
        }

        // Both lookups start at the collider's root, so a hit on any child collider counts.
        PlayerMoveController moveController = collider.transform.root.GetComponent <PlayerMoveController>();
        if (moveController == null)
        {
            if (titan != null)
            {
                Piece p = collider.transform.root.GetComponentInChildren <Piece>();
                if (p != null && p.type == Piece.PieceType.Mirror)
                {
                    titan.OnHitReceived(p);
                }
            }
            
            return;
        }
        
        ReactToObjectFalling react = moveController.GetComponentInChildren <ReactToObjectFalling>();
        if (react != null)
        {
            react.TransformDropped(transform);
        }
        else
        {
            moveController.ObjectFellOnTop(transform);            
        }
    }
}
