/*
 * Reacts to something falling into this trigger. A falling piece destroys the owning piece, or
 * after one frame it is reported to the owning player's move controller. A falling player pushes
 * the owning player away. Awake ties the component to a PlayerActionManager or, failing that, to a
 * Piece in its parents, and isReacting blocks new hits while the coroutine runs.
 */
using UnityEngine;

public class ReactToObjectFalling : MonoBehaviour
{
    protected PlayerActionManager player;
    protected Piece piece;

    public ParticleSystem collisionParticles;

    protected bool isReacting = false;

    protected virtual void Awake()
    {
        player = GetComponentInParent<PlayerActionManager>();
        // A Piece is looked up only when no player owns this object; if neither is found, the
        // component removes itself.
        if (player == null)
        {
			piece = GetComponentInParent<Piece>();
			if (piece == null) {
				Destroy(this);
			}
        }
    }

    void OnEnable()
    {
        isReacting = false;
    }

    void OnTriggerStay(Collider other)
    {
        // Colliders that share this object's parent belong to the same owner and are ignored.
        if (other.transform.parent == transform.parent)
            return;
        
        if (isReacting)
            return;
        
        MoveController mc = other.GetComponentInParent<MoveController>();
        // A grounded controller is not falling, so it is skipped; a collider with no
        // MoveController still goes on.
        if (mc != null && !mc.isOnTheAir)
            return;

        Piece piece = other.GetComponentInParent<Piece>();
        if (piece == null)
        {
            PlayerDropped(other.GetComponentInParent<PlayerActionManager>());
        }
        else
        {
            TransformDropped(piece.transform);
        }
    }

    public virtual void TransformDropped(Transform objectFalling)
    {
        if (collisionParticles != null)
        {
            collisionParticles.Stop();
            collisionParticles.Play();
        }

        if (piece != null)
        {
            piece.DestroyWithCollision(objectFalling);
            // Clearing the reference makes any later falling object skip the destruction call.
            piece = null;
        }

        if(player != null)
            StartCoroutine(FallOnPlayer(objectFalling));
    }

    protected System.Collections.IEnumerator FallOnPlayer(Transform objectFalling)
    {
        isReacting = true;

		if (collisionParticles != null) {
			collisionParticles.Stop();
			collisionParticles.transform.position = transform.position;
			collisionParticles.Play ();
		}

        // Waits one frame before it tells the move controller that an object landed on top.
        yield return null;

        player.playerMoveController.ObjectFellOnTop(this.transform.root);

        isReacting = false;
    }

    public void PlayerDropped(PlayerActionManager playerFalling)
    {
        if (playerFalling == null)
            return;

        if (player != null)
        {
            // The vector points from the falling player to this one and is flattened to the ground
            // plane, so the push goes away from the faller.
            Vector3 fallingDirection = (transform.position - playerFalling.transform.position);
            fallingDirection.y = 0;

            Directions directionToPush = DirectionUtilities.VectorToDirectionStrict(fallingDirection);
            player.Push(directionToPush);
        }
    }
}
