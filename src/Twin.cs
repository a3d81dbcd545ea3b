/*
 * Runs a twin boss's state machine: Update dispatches on state, and LateUpdate updates the
 * Animator one frame after a change. Handlers read changedState to act once in their first frame.
 * Without outside events it cycles between Idle and Moving on timers. A player moving onto a
 * peripheral tile switches it to ThrowingBall, which launches a TwinFireball from a free corner
 * and counts it until the fireball reports its destruction. Magic, Support and Damaged come from
 * public calls; Damaged, ThrowingBall and the end of magic return to Moving or Idle depending on
 * lastState.
 */
using UnityEngine;
using UnityEngine.Events;

public class Twin : MonoBehaviour
{
    public delegate void BossEvent();

    public enum State
    {
        Idle,
        Moving,
        ThrowingBall,
        Support,
        Magic,
        Damaged
    }
    
    /// <summary>
    /// Keeps the state before the current one. Unlike previousState it is not synced in LateUpdate,
    /// so returns from Damaged, ThrowingBall and Magic can resume Moving.
    /// </summary>
    protected State lastState = State.Idle;
    protected State previousState = State.Idle;
    protected State mState = State.Idle;
    
    protected float mSecondsInState = 0;
    protected bool wasDamaged = false;
    protected bool mChangedState = false;

    public int lifes = 5;
    protected int mCurrentLifes = 0;
    public PiecesPanel panel;

    public BossEvent damageListeners;
    public BossEvent deathListeners;
    
    public UnityEvent deathEvent;
    
    public Animator animator;
    
    public static int hashed_TR_ThrowBall = Animator.StringToHash("TR_ThrowBall");
    public static int hashed_B_Moving = Animator.StringToHash("B_Moving");
    public static int hashed_B_Support = Animator.StringToHash("B_Support");
    public static int hashed_B_Magic = Animator.StringToHash("B_Magic");
    public static int hashed_TR_Damaged = Animator.StringToHash("TR_Damaged");

    public float secondsIdle = 2;
    public float secondsMoving = 8;

    protected Vector3 targetPosition;
    protected PieceTile targetTile;

    public State state
    {
        get
        {
            return mState;
        }
        // Unlike Titan, this setter does not touch the Animator; UpdateAnimator runs from
        // LateUpdate once previousState has caught up.
        protected set
        {
            if (mState == value)
            {
                return;
            }

            lastState = mState;
            previousState = mState;
            mState = value;
            changedState = true;
            mSecondsInState = 0;
        }
    }

    public float secondsInState
    {
        get
        {
            return mSecondsInState;
        }
        protected set
        {
            mSecondsInState = value;
        }
    }

    public bool changedState
    {
        get
        {
            return mChangedState;
        }
        protected set
        {
            mChangedState = value;
            if (mChangedState)
            {
                mSecondsInState = 0;
            }
        }
    }
    
    public int currentLifes
    {
        get
        {
            return mCurrentLifes;
        }
        protected set
        {
            mCurrentLifes = value;
        }
    }

    public bool vulnerable
    {
        get
        {
            return true;
        }
    }

    protected void Awake()
    {
        // Lives start full, at the inspector value of lifes.
        currentLifes = lifes;

        // Subscribed in Awake and removed in OnDestroy, so OnMagicEnded is heard for the whole
        // life of the twin.
        if (magicEffect != null)
        {
            magicEffect.endListeners += OnMagicEnded;
        }
    }

    protected void Start()
    {
        LevelManager.instance.startListeners += OnLevelStarted;
    }

    protected void OnDestroy()
    {
        if (LevelManager.instance != null)
        {
            LevelManager.instance.startListeners -= OnLevelStarted;
        }

        // Reverses the OnLevelStarted subscriptions: the join event and every current player's
        // move controller.
        PlayerActionManager.joinListeners -= OnPlayerJoined;
        PlayerActionManager [] players = PlayerActionManager.GetPlayers();
        for (int i = 0; i < players.Length; i++)
        {
            MoveController moveController = players[i].playerMoveController;
            if (moveController != null)
            {
                moveController.instanceMoveListeners -= OnPlayerMoved;
            }
        }

        if (magicEffect != null)
        {
            magicEffect.endListeners -= OnMagicEnded;
        }
    }

    protected void OnLevelStarted(LevelInfo level)
    {
        state = State.Idle;

        // Without a panel no player subscriptions are made, so OnPlayerMoved never starts a throw.
        if (panel == null)
        {
            Debug.LogError("No panel for " + transform.name);
            return;
        }

        // Subscribes for later joins and replays OnPlayerJoined for players already present, so
        // every player's moves are heard.
        PlayerActionManager.joinListeners += OnPlayerJoined;
        PlayerActionManager[] players = PlayerActionManager.GetPlayers();
        for (int i = 0; i < players.Length; i++)
        {
            OnPlayerJoined(players[i]);
        }
    }

    protected void OnPlayerJoined(PlayerActionManager player)
    {
        if (player == null)
        {
            return;
        }
        
        MoveController moveController = player.playerMoveController;
        if (moveController != null)
        {
            moveController.instanceMoveListeners += OnPlayerMoved;
        }
    }
    
    public void UpdateAnimator()
    {
        if (animator == null)
        {
            return;
        }
        
        // Idle and Moving reset the Magic and Support bools. Support and Magic set only their own
        // bool, so it stays set until an Idle or Moving refresh. Damaged and ThrowingBall fire
        // triggers.
        switch (state)
        {
            case State.Idle:
                animator.SetBool(hashed_B_Moving, false);
                animator.SetBool(hashed_B_Magic, false);
                animator.SetBool(hashed_B_Support, false);
                break;
            case State.Support:
                animator.SetBool(hashed_B_Support, true);
                break;
            case State.Moving:
                animator.SetBool(hashed_B_Moving, true);
                animator.SetBool(hashed_B_Magic, false);
                animator.SetBool(hashed_B_Support, false);
                break;
            case State.Magic:
                animator.SetBool(hashed_B_Magic, true);
                break;
            case State.Damaged:
                animator.SetTrigger(hashed_TR_Damaged);
                break;
            case State.ThrowingBall:
                animator.SetTrigger(hashed_TR_ThrowBall);
                break;
            default:
                break;
        }
    }

    protected void Update()
    {
        secondsInState += Time.deltaTime;

        switch (state)
        {
            case State.Idle:
                Idle();
                break;
            case State.Support:
                Support();
                break;
            case State.Moving:
                Moving();
                break;
            case State.Magic:
                Magic();
                break;
            case State.Damaged:
                Damaged();
                break;
            case State.ThrowingBall:
                ThrowingBall();
                break;
            default:
                break;
        }
    }
    
    protected void Idle()
    {
        // With the defaults, Idle lasts 2 seconds and Moving 8 before they swap.
        if (secondsInState > secondsIdle)
        {
            state = State.Moving;
        }
    }
    
    protected void Support()
    {
    }

    protected void Moving()
    {
        // changedState is true during the first Update in a new state, so the direction is chosen
        // once per entry.
        if (changedState)
        {
            direction.x = Random.Range(-1, 2);
            direction.z = Random.Range(-1, 2);
            
            direction.x = Random.Range(-1, 2);
            direction.z = Random.Range(-1, 2);
            // Each component is -1, 0 or 1 because the int max is excluded. A diagonal keeps one
            // random axis, so (1, -1) becomes (0, -1) or (1, 0).
            if (direction.x != 0 && direction.z != 0)
            {
                if (Random.value < 0.5f)
                {
                    direction.x = 0;
                }
                else
                {
                    direction.z = 0;
                }
            }
        }

        if (secondsInState > secondsMoving)
        {
            state = State.Idle;
        }
    }
    
    protected void Magic()
    {
        // Starts the effect once on entry; OnMagicEnded handles leaving Magic.
        if (changedState && magicEffect != null)
        {
            magicEffect.Animate();
        }
    }
    
    protected void Damaged()
    {
        // Stops any running magic effect on entry.
        if (changedState && magicEffect != null)
        {
            magicEffect.Stop();
        }

        if (animationEnded)
        {
            // Resumes Moving if the twin was moving before the hit, otherwise goes Idle.
            if (lastState == State.Moving)
            {
                state = State.Moving;
            }
            else
            {
                state = State.Idle;
            }

            animationEnded = false;
        }
    }

    protected void ThrowingBall()
    {
        // With castFireBalls false nothing in this state runs; OnPlayerMoved checks the same flag
        // before entering it.
        if (!castFireBalls)
        {
            return;
        }
        
        if (changedState)
        {
            // Only one fireball is out at a time: fireballsToWaitFor rises in CreateFireball and
            // falls as each fireball is destroyed.
            if (fireballsToWaitFor < 1)
            {
                // With no free corner nothing is shot, and the early return also skips the
                // immediate exit below.
                PieceTile [] freeTiles = panel.GetFreeCorners();
                if (freeTiles.Length == 0)
                {
                    return;
                }

                PieceTile targetTile = freeTiles[Random.Range(0, freeTiles.Length)];
                // Stored before shooting, because ShootingDirection reads tileToShootFireballs.
                tileToShootFireballs = targetTile;

                TwinFireball fireball = CreateFireball();
                if (fireball != null)
                {
                    fireball.Shot(targetTile, ShootingDirection(targetTile));
                }
            }
            
            // Without an Animator the throw is not waited on, and the state returns at once.
            if (animator == null)
            {
                if (lastState == State.Moving)
                {
                    state = State.Moving;
                }
                else
                {
                    state = State.Idle;
                }
            }
        }
        
        if (animationEnded)
        {
            if (lastState == State.Moving)
            {
                state = State.Moving;
            }
            else
            {
                state = State.Idle;
            }

            animationEnded = false;
        }
    }

    protected bool animationEnded = false;
    
    public void OnAnimationEnded()
    {
        animationEnded = true;
    }
    
    public void OnDamageReceived()
    {
        // The state is Damaged before the effect stops, so OnMagicEnded, if it runs, leaves the
        // state alone.
        state = State.Damaged;

        if (magicEffect != null)
        {
            magicEffect.Stop();
        }
    }
    
    protected void LateUpdate()
    {
        // Same sequence as Titan. The frame of a change only syncs previousState; the next frame
        // calls UpdateAnimator and clears changedState, so handlers see changedState in their
        // first Update.
        if (previousState != state)
        {
            previousState = state;
        }
        else if (changedState)
        {
            UpdateAnimator();
            changedState = false;
        }

        updatedThisFrame = false;
    }
    
    public void OnPlayerMoved(MoveController controller, bool willMove)
    {
        // The throw depends on the controller's target tile at the moment the move is announced.
        if (castFireBalls && controller.targetTile != null && controller.targetTile.isPeripheralTile)
        {
            state = State.ThrowingBall;
        }
    }

    protected Vector3 direction;
    public LightEffectAnimator magicEffect; 

    public void OnCastMagic()
    {
        state = State.Magic;
    }
    
    public void OnPerformSupport()
    {
        state = State.Support;
    }
    
    protected void OnMagicEnded(LightEffectAnimator effect)
    {
        if (twinsController != null)
        {
            twinsController.OnTwinMagicEnded();
        }

        // The end of magic always notifies the controller but does not pull the twin out of
        // Damaged.
        if (state == State.Damaged)
        {
            return;
        }

        if (lastState == State.Moving)
        {
            state = State.Moving;
        }
        else
        {
            state = State.Idle;
        }
    }
    
    /// <summary>
    /// Returns a one-step direction whose next tile panel.TileIsInBorder accepts, turning at
    /// corners.
    /// </summary>
    protected Vector3 DirectionToMove(Vector3 direction_, PieceTile currentTile)
    {
        Vector3 direction = direction_;
        
        // A diagonal on an edge column drops x; on an edge row it drops z.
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
        // If the straight step is rejected, tries (x, z) turned to (z, -x), then to (-z, x). For
        // example, right (1,0,0) becomes (0,0,-1), then (0,0,1). If neither is accepted, the
        // direction is returned unchanged.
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

    [HideInInspector]
    public TwinsController twinsController;
    
    //fireball
    public PieceTile tileToShootFireballs;
    
    //Fireball
    public GameObject fireballPrefab;
    
    //Fireball
    protected TwinFireball CreateFireball()
    {
        // The fireball starts at the twin and shares its panel. The twin reference lets it lower
        // fireballsToWaitFor when it is destroyed.
        GameObject gObject = GameObjectUtils.Instantiate(fireballPrefab);
        gObject.transform.position = transform.position;

        TwinFireball fireball = gObject.GetComponent <TwinFireball>();
        if (fireball != null)
        {
            fireball.panel = panel;
            fireball.moveController.panel = panel;
            fireball.twin = this;
            // Counted only when the prefab carries a TwinFireball, matching the decrement in that
            // component's OnDestroy.
            fireballsToWaitFor++;
        }
        
        return fireball;
    }
    
    /// <summary>
    /// Starts from right, or from left with opposite, and bends it along the border at
    /// tileToShootFireballs, which ThrowingBall sets first.
    /// </summary>
    protected Vector3 ShootingDirection(PieceTile tile, bool opposite = false)
    {
        Vector3 direction = Vector3.right;
        if (opposite)
        {
            direction = Vector3.left;
        }
        
        direction = DirectionToMove(direction, tileToShootFireballs);
        
        return direction;
    }

    protected int fireballsToWaitFor = 0;

    public void FireballDestroyed(TwinFireball fireball)
    {
        fireballsToWaitFor --;
    }

    public bool castFireBalls = true;

    protected bool updatedThisFrame = false;
}
