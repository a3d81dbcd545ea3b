/*
 * Drives a burrowing enemy through a timed cycle on a pieces panel. Once the level starts it stays
 * submerged, then emerges at a random free tile while a drill starts hitting. It stays exposed
 * until a timer runs out or a piece lies above it, then submerges and leaves a debris pile. Update
 * sends each frame to one handler per state; a handler runs its entry block while changedState is
 * true and picks the next state from secondsInState or animationEnded. A hit while exposed
 * switches to Damaged, which skips the debris, and a combo holding a piece of typeForCombo spawns
 * a power-up on a border tile.
 */
using UnityEngine;

public class Moleman : MonoBehaviour
{
    public enum State
    {
        Submerged,
        PreEmerging,
        Emerging,
        Exposed,
        Submerging,
        Damaged,
        Idle
    }

    /// <summary>
    /// Entry flag that every state handler reads; LateUpdate decides when it is cleared.
    /// </summary>
    protected bool mChangedState;
    public EnemyDamageable damageable;
    public PiecesPanel panel;

    // Seconds
    
    public float secondsSubmerged = 8f;
    /// <summary>
    /// Timed from entering Emerging. Once it passes, the drill is told to start hitting every frame
    /// until secondsDrilling ends the state, so with the defaults it hits from 1 s to 2 s.
    /// </summary>
    public float secondsBeforeHitting = 1f;
    public float secondsDrilling = 2f;
    public float secondsEmerged = 6f;

    protected float mSecondsInState;
    /// <summary>
    /// Set by OnHitReceived and cleared by the next Submerged entry, which skips LeaveDebris while
    /// it is set.
    /// </summary>
    protected bool wasDamaged;
    protected PieceTile mTargetTile;
    protected Animator animator;
    protected bool animationEnded;
    public EnemyMoveController moveController;
    public MolemanDrill molemanDrill;

    public GameObject holePrefab;
    public GameObject debrisPilePrefab;
    public GameObject powerUpPrefab;
    public ParticleSystem[] debrisParticles = new ParticleSystem[0];

    public Piece.PieceType typeForCombo = Piece.PieceType.MolemanDebris;

    public LayerMask piecesLayer;

    protected State previousState = State.Idle;
    protected State mState = State.Idle;

    // ----------------------
    // Monobehaviour methods
    // ----------------------
    void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        transform.position = panel.GetRandomFreeTile(false).transform.position;
    }

    void Start()
    {
        LevelManager.instance.startListeners += OnLevelStarted;

        PanelValidator panelValidator = PanelValidator.GetPanelValidatorForPanel(panel);
        if (panelValidator != null)
        {
            panelValidator.comboListeners += OnComboDone;
        }
    }

    void OnDestroy()
    {
        if (LevelManager.instance != null)
        {
            LevelManager.instance.startListeners -= OnLevelStarted;
        }

        PanelValidator panelValidator = PanelValidator.GetPanelValidatorForPanel(panel);
        if (panelValidator != null)
        {
            panelValidator.comboListeners -= OnComboDone;
        }
    }

    void OnLevelStarted(LevelInfo level)
    {
        // Leaving Idle starts the cycle. Update has no case for Idle, so before this the moleman
        // does nothing.
        state = State.Submerged;
    }

    // ----------------------
    // Public methods
    // ----------------------
    public State state
    {
        get { return mState; }
        protected set
        {
            // Assigning the current state is a no-op, so the timer and the entry blocks are not
            // restarted.
            if (mState == value)
            {
                return;
            }

            previousState = mState;

            mState = value;
            changedState = true;
            mSecondsInState = 0f;

            UpdateAnimator();
        }
    }

    public bool changedState
    {
        get { return mChangedState; }
        protected set
        {
            mChangedState = value;

            if (mChangedState)
            {
                mSecondsInState = 0;
            }
        }
    }

    public bool vulnerable
    {
        get
        {
            // Only Submerging and Exposed count, though OnHitReceived itself reacts only in
            // Exposed.
            return state == State.Submerging ||
                state == State.Exposed;
        }
    }

    public float secondsInState
    {
        get { return mSecondsInState; }
        protected set
        {
            mSecondsInState = value;
        }
    }

    public PieceTile targetTile
    {
        get { return mTargetTile; }
        set
        {
            if (mTargetTile == value)
            {
                return;
            }

            mTargetTile = value;
            if (mTargetTile != null)
            {
                transform.position = mTargetTile.transform.position;
            }
        }
    }

    public static int hashed_B_Submerged = Animator.StringToHash("B_Submerged");
    public static int hashedTR_Submerging = Animator.StringToHash("TR_Submerging");
    public static int hashedTR_Emerging = Animator.StringToHash("TR_Emerging");
    public static int hashedTR_Damaged = Animator.StringToHash("TR_Damaged");

    public void UpdateAnimator()
    {
        if (animator == null)
        {
            return;
        }

        // Idle and PreEmerging have no case and leave the animator unchanged.
        switch (state)
        {
            case State.Emerging:
                animator.SetTrigger(hashedTR_Emerging);
                break;
            case State.Exposed:
                animator.SetBool(hashed_B_Submerged, false);
                break;
            case State.Submerging:
                animator.SetTrigger(hashedTR_Submerging);
                break;
            case State.Submerged:
                animator.SetBool(hashed_B_Submerged, true);
                break;
            case State.Damaged:
                animator.SetTrigger(hashedTR_Damaged);
                break;
        }
    }

    void Update()
    {
        secondsInState += Time.deltaTime;

        switch (state)
        {
            case State.Emerging:
                Emerging();
                break;
            case State.Exposed:
                Exposed();
                break;
            case State.Submerging:
                Submerging();
                break;
            case State.Submerged:
                Submerged();
                break;
            case State.Damaged:
                Damaged();
                break;
        }
    }

    protected void Emerging()
    {
        if (changedState)
        {
            // A free tile is picked again on each emergence. The targetTile setter moves the
            // moleman there before the hole is spawned at its position; with no free tile the old
            // position is kept.
            targetTile = panel.GetRandomFreeTile(false);

            if (targetTile == null)
            {
                panel.CheckNoTilesLeft();
            }

            if (holePrefab != null)
            {
                GameObject holeObject = GameObjectUtils.Instantiate(holePrefab);
                holeObject.transform.position = transform.position;
                holeObject.transform.Rotate(transform.up, Random.value * 360f);
            }

            for (int i = 0; i < debrisParticles.Length; i++)
            {
                debrisParticles[i].Stop();
                debrisParticles[i].Play();
            }
        }

        if (molemanDrill != null && secondsInState > secondsBeforeHitting)
        {
            molemanDrill.StartHitting();
        }

        // Example with defaults: the state ends once more than 2 s have passed, and the particles
        // restarted on entry are stopped.
        if (secondsInState > secondsDrilling)
        {
            state = State.Exposed;

            for (int i = 0; i < debrisParticles.Length; i++)
            {
                debrisParticles[i].Stop();
            }
        }
    }

    protected void Exposed()
    {
        if (changedState)
        {
            moveController.targetTile = targetTile;
            if (molemanDrill != null)
            {
                molemanDrill.StartHitting();
            }
        }

        if (animationEnded && molemanDrill != null)
        {
            molemanDrill.StartHitting();
        }

        // Example with defaults: after 6 s exposed the moleman submerges even if nothing lies
        // above it. The return skips the raycast on that frame.
        if (secondsInState > secondsEmerged)
        {
            state = State.Submerging;
            return;
        }

        Debug.DrawRay(transform.position, Vector3.up * 10, Color.cyan);
        // Any collider on piecesLayer within 10 units straight above sends the moleman under
        // early. DrawRay only shows this ray in the editor.
        if (Physics.Raycast(transform.position, Vector3.up, 10, piecesLayer))
        {
            state = State.Submerging;
        }
    }

    protected void Submerging()
    {
        // The submerge animation has to report its end through OnAnimationEnded before the state
        // advances.
        if (animationEnded)
        {
            state = State.Submerged;
            animationEnded = false;

            for (int i = 0; i < debrisParticles.Length; i++)
            {
                debrisParticles[i].Play();
            }
        }

        if (molemanDrill != null)
        {
            molemanDrill.StartHitting();
        }
    }

    protected void Damaged()
    {
        // Waits for the damage animation to report its end, then returns to Submerged without
        // leaving a debris pile.
        if (animationEnded)
        {
            state = State.Submerged;
            animationEnded = false;
        }
    }

    protected void Submerged()
    {
        if (changedState)
        {
            if (molemanDrill != null)
            {
                molemanDrill.StopHitting();
            }

            if (!wasDamaged)
            {
                LeaveDebris();
            }

            wasDamaged = false;
            moveController.targetTile = null;

            for (int i = 0; i < debrisParticles.Length; i++)
            {
                debrisParticles[i].Stop();
            }
        }

        // Example with defaults: 8 s after submerging, the moleman emerges again.
        if (secondsInState > secondsSubmerged)
        {
            state = State.Emerging;
            return;
        }
    }

    public void OnAnimationEnded()
    {
        animationEnded = true;
    }

    protected void LeaveDebris()
    {
        // Uses the tile reported by the move controller, not targetTile. With no tile, no debris
        // is placed.
        PieceTile pieceTile = this.moveController.tile;

        if (pieceTile == null)
        {
            return;
        }

        GameObject debrisObject = GameObjectUtils.Instantiate(debrisPilePrefab);
        debrisObject.transform.position = pieceTile.transform.position;
        debrisObject.transform.Rotate(transform.up, Random.value * 360f);

        // This local shadows the moleman's own moveController field, which is reached through
        // this.
        MoveController moveController = debrisObject.GetComponent<MoveController>();
        if (moveController != null)
        {
            moveController.panel = this.moveController.panel;
            moveController.ReserveTile(pieceTile);
        }
    }

    void LateUpdate()
    {
        // A two-step handshake. The frame a state is entered only syncs previousState, so
        // changedState lasts into the next Update, where the new state's entry block runs. This
        // branch then re-applies the animator parameters and clears the flag.
        if (previousState != state)
        {
            previousState = state;
        }
        else if (changedState)
        {
            UpdateAnimator();
            changedState = false;
        }
    }

    public void OnHitReceived()
    {
        if (state != State.Exposed)
        {
            return;
        }

        damageable.OnHitReceived(1);
        wasDamaged = true;
        state = State.Damaged;
    }

    protected void OnComboDone(PanelValidator validator, System.Collections.Generic.List<Piece> pieces, ComboInfo comboInfo)
    {
        if (typeForCombo == Piece.PieceType.None || powerUpPrefab == null ||
            panel == null)
        {
            return;
        }

        // Only combos whose type is ComboResult.Type count.
        if (comboInfo.comboType != Piece.ComboResult.Type)
        {
            return;
        }

        // At most one power-up per combo: the loop returns at the first matching piece, however
        // many match.
        for (int i = 0; i < pieces.Count; i++)
        {
            if (pieces[i].type == typeForCombo)
            {
                PieceTile pieceTile = panel.GetRandomFreeBorderTile();
                GameObject powerUpObject = GameObjectUtils.Instantiate(powerUpPrefab);
                powerUpObject.transform.position = pieceTile.transform.position;

                return;
            }
        }
    }
}
