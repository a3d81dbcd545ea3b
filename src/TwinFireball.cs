/*
 * Moves a fireball tile by tile along the panel border and removes it on impact. Shot places it on
 * the starting tile, picks a neighbour and starts the MoveController. After that, each arrival
 * reported to OnBallMoved picks the next border step. The ball goes when no tile lies ahead or
 * another object holds the next tile, and OnDestroy tells the owning Twin so it can throw again.
 */
using UnityEngine;

public class TwinFireball : MonoBehaviour
{
    public MoveController moveController;
    public LookAtPosition lookAt;

    public PiecesPanel panel;
    
    public Vector3 direction;

    protected Animator ballAnimator;
    public Twin twin;

    public static int hashed_TR_Cast = Animator.StringToHash("TR_Cast");
    public static int hashed_TR_Hit = Animator.StringToHash("TR_Hit");

    public UnityEngine.Audio.AudioMixerGroup audioMixerGroup;
    public AudioClip hitClip;
    public AudioClip appearClip;

    protected void Start()
    {
        // Without an Animator, DestroyOnHit destroys the ball at once instead of waiting for the
        // hit animation.
        ballAnimator = GetComponent <Animator>();
        if (moveController != null)
        {
            moveController.instanceMoveListeners += OnBallMoved;
        }
    }
    
    protected void OnDestroy()
    {
        if (moveController != null)
        {
            moveController.instanceMoveListeners -= OnBallMoved;
        }

        if (twin != null)
        {
            twin.FireballDestroyed(this);
        }
    }
    
    protected void LateUpdate()
    {
        if (moveController.tile == null)
        {
            Debug.Log("No tile!");
        }

        updatedThisFrame = false;
    }
    
    public void Shot(PieceTile startingTile, Vector3 shotDirection)
    {
        // A zero direction becomes right or left with even odds, so there is always a step to try.
        if (shotDirection.sqrMagnitude == 0)
        {
            shotDirection = Random.value < 0.5f ? Vector3.right : Vector3.left;
        }

        AudioManager audioManager = AudioManager.instance;
        if (audioManager != null)
        {
            audioManager.PlayFXAtPointInGroup(appearClip, transform.position, audioMixerGroup);
        }

        PieceTile targetTile = panel.GetTileFromPosition(startingTile, (int)shotDirection.x, (int)shotDirection.z);
        if (startingTile != null)
        {
            transform.position = startingTile.transform.position;
        }

        // If no tile lies that way, the horizontal part is mirrored: (1,0,0) becomes (-1,0,0).
        if (targetTile == null)
        {
            shotDirection.x *= -1f;
            targetTile = panel.GetTileFromPosition(startingTile, (int)shotDirection.x, (int)shotDirection.z);
        }
        
        if (targetTile == null)
        {
            shotDirection.x *= -1f;
            shotDirection.z *= -1f;
            targetTile = panel.GetTileFromPosition(startingTile, (int)shotDirection.x, (int)shotDirection.z);
        }

        if (targetTile == null)
        {
            shotDirection.z *= -1f;
            targetTile = panel.GetTileFromPosition(startingTile, (int)shotDirection.x, (int)shotDirection.z);
        }

        moveController.targetTile = targetTile;
        // The direction is worked out again at the target tile, so the ball turns to follow the
        // border from there.
        direction = DirectionToMove(shotDirection, targetTile);
        moveController.Displace(direction);
        moveController.Resume();
    }
    
    /// <summary>
    /// Same border-following rule as in Twin: drop one axis of a diagonal on an edge, then try the
    /// straight step and the two quarter turns.
    /// </summary>
    protected Vector3 DirectionToMove(Vector3 direction_, PieceTile currentTile)
    {
        Vector3 direction = direction_;
        
        if (direction.x != 0 && direction.z != 0)
        {
            if (currentTile.x == 0 || currentTile.x == panel.columns - 1)
            {
                direction.x = 0;
            }
            else if (currentTile.y == 0 || currentTile.y == panel.rows - 1)
            {
                direction.z = 0;
            }
        }

        int nextX = currentTile.x + (int)direction.x;
        int nextY = currentTile.y + (int)direction.z;

        bool isInBorder = panel.TileIsInBorder(nextX, nextY);
        if (!isInBorder)
        {
            nextX = currentTile.x + (int)direction.z;
            nextY = currentTile.y - (int)direction.x;

            isInBorder = panel.TileIsInBorder(nextX, nextY);
            if (!isInBorder)
            {
                nextX = currentTile.x - (int)direction.z;
                nextY = currentTile.y + (int)direction.x;

                isInBorder = panel.TileIsInBorder(nextX, nextY);
                if (isInBorder)
                {
                    direction = new Vector3(-direction.z, 0, direction.x);
                }
            }
            else
            {
                direction = new Vector3(direction.z, 0, -direction.x);
            }
        }
        
        return direction;
    }
    
    protected void OnBallMoved(MoveController controller, bool willMove)
    {
        // Skips notices sent while a move is pending, and any second arrival notice in one frame;
        // LateUpdate resets the flag.
        if (willMove || panel == null || updatedThisFrame)
        {
            return;
        }

        PieceTile targetTile = controller.tile;
        if (direction.sqrMagnitude == 0)
        {
            direction = Random.value < 0.5f ? Vector3.right : Vector3.left;
        }

        direction = DirectionToMove(direction, targetTile);
        PieceTile tileInDirection = panel.GetTileFromPosition(targetTile, (int)direction.x, (int)direction.z);

        if (tileInDirection != null)
        {
            updatedThisFrame = true;
            moveController.Displace(direction);
        }

        // The ball hits when no tile lies ahead, or when a controller under another root holds
        // that tile; its own root is ignored.
        bool willCast = tileInDirection == null;
        if (!willCast)
        {
            MoveController cont = panel.ControllerAt(tileInDirection);
            if (cont != null)
            {
                Transform root = cont.transform.root;
                if (root != transform.root)
                {
                    // An occupant with ReactToObjectFalling is told the ball dropped on it. A
                    // fireball occupant is destroyed too, so two fireballs that collide both go.
                    ReactToObjectFalling react = cont.gameObject.GetComponentInChildren <ReactToObjectFalling>();
                    if (react != null)
                    {
                        react.TransformDropped(transform);
                    }

                    TwinFireball otherFireball = root.GetComponent <TwinFireball>();
                    if (otherFireball != null)
                    {
                        otherFireball.DestroyOnHit();
                    }

                    willCast = true;
                }
            }
        }

        if (willCast)
        {
            DestroyOnHit();
        }
        else if (tileInDirection != null)
        {
            moveController.targetTile = tileInDirection;
            moveController.Displace(direction);
        }
    }
    
    public void DestroyOnHit()
    {
        AudioManager audioManager = AudioManager.instance;
        if (audioManager != null)
        {
            audioManager.PlayFXAtPointInGroup(hitClip, transform.position, audioMixerGroup);
        }
        
        // With an Animator, the object lives until the hit animation calls AnimationEnded.
        if (ballAnimator != null)
        {
            ballAnimator.SetTrigger(hashed_TR_Hit);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Cleared in every LateUpdate, so at most one step is chosen per frame.
    /// </summary>
    protected bool updatedThisFrame = false;

    public void AnimationEnded()
    {
        Destroy(gameObject);
    }
}
