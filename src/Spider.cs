/*
 * Runs a boss whose claw carries a special piece. It waits with the piece set on a tile, lifts it
 * to movingHeight, carries it above a random free tile, lowers it there and waits again. Holding
 * no piece, or recovering from damage, sends it to GrabbingPiece, which climbs and creates a claw
 * piece through the panel's PieceCreator. Each handler runs an entry block while changedState is
 * true; LateUpdate clears that flag a frame later and is where UpdateAnimator is called. Type or
 * All combos of specialPieceType damage the boss, and a static creation hook replaces destroyed
 * special pieces other than the held one.
 */
using UnityEngine;
using System.Collections;

public class Spider : MonoBehaviour
{
    public enum State
    {
        Idle,
        Rising,
        Moving,
        Lowering,
        GrabbingPiece,
        Damaged
    }

    public delegate void BossEvent();

    protected State previousState = State.Idle;
    protected State mState = State.Idle;

    // Seconds
    public float secondsIdle = 10f;
    public float secondsDamaged = 3f;
    /// <summary>
    /// Height above the tile at which the claw rises and travels; Lowering then descends that same
    /// distance.
    /// </summary>
    public float movingHeight = 10f;
    public float grabbingHeight = 10f;
    /// <summary>
    /// Speeds in units per second, applied through MoveClaw: clawSpeed while moving, raiseSpeed
    /// while rising or grabbing, lowerSpeed while lowering.
    /// </summary>
    public float clawSpeed = 5f;
    public float raiseSpeed = 3f;
    public float lowerSpeed = 7f;
    /// <summary>
    /// Number of pieces created one by one when the level starts, with a random gap of 0.25 to 1 s
    /// between them.
    /// </summary>
    public int numberOfMetallicPieces = 2;
    public Piece.PieceType specialPieceType = Piece.PieceType.Metallic;

    protected float mSecondsInState;
    protected bool mChangedState;
    public EnemyDamageable damageable;
    public PiecesPanel panel;
    public BossEvent damageListeners;
    public BossEvent deathListeners;
    public UnityEngine.Events.UnityEvent damageEvent;
    public UnityEngine.Events.UnityEvent deathEvent;
    public Animator animator;
    protected bool animationEnded;
    public Animator clawAnimator;
    protected Vector3 targetPosition;
    /// <summary>
    /// Picked in Moving. It is reserved for the held piece while lowering and idle, and released
    /// when the claw reaches the top of a rise.
    /// </summary>
    protected PieceTile targetTile;
    public Transform clawTransform;

    /// <summary>
    /// piecePrefab builds board pieces through RestorePieces; clawPiecePrefab builds the piece the
    /// claw carries.
    /// </summary>
    public GameObject piecePrefab;
    public GameObject clawPiecePrefab;

    public Transform pieceGrabTransform;

    /// <summary>
    /// The carried piece stays parented to the claw, even while set down in Idle. Once destroyed it
    /// reads as null under Unity object equality, which sends the spider back to GrabbingPiece.
    /// </summary>
    protected Piece pieceGrabbed;
    protected MoveController pieceMoveController;

    protected PieceCreator pieceCreator;

    protected int currentNumberOfPieces;

    // ----------------------
    // Properties
    // ----------------------
    public State state
    {
        get { return mState; }
        protected set
        {
            if (mState == value)
            {
                return;
            }

            previousState = mState;

            // No animator parameter is set here; LateUpdate sets them on the frame it clears
            // changedState.
            mState = value;
            changedState = true;
            mSecondsInState = 0f;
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

    public bool changedState
    {
        get { return mChangedState; }
        protected set
        {
            mChangedState = value;

            if (mChangedState)
            {
                mSecondsInState = 0f;
            }
        }
    }

    public bool vulnerable
    {
        get { return true; }
    }

    // ----------------------
    // Monobehaviour methods
    // ----------------------
    void Awake()
    {
        if (damageable != null)
        {
            damageable.damageListeners += OnHit;
            damageable.deathListeners += OnDefeat;
        }
    }

    void Start()
    {
        LevelManager.instance.startListeners += OnLevelStarted;

        // The event is static, so the unsubscribe in OnDestroy is what stops it from calling this
        // component afterwards.
        Piece.creationListeners += OnPieceCreated;
    }

    void OnDestroy()
    {
        if (LevelManager.instance != null)
        {
            LevelManager.instance.startListeners -= OnLevelStarted;
        }

        Piece.creationListeners -= OnPieceCreated;

        if (panel != null)
        {
            PanelValidator panelValidator = PanelValidator.GetPanelValidatorForPanel(panel);
            if (panelValidator != null)
            {
                panelValidator.comboListeners -= OnComboDone;
            }
        }

        if (damageable != null)
        {
            damageable.damageListeners -= OnHit;
            damageable.deathListeners -= OnDefeat;
        }

        StopCoroutine(DropInitialPieces());
    }

    void OnLevelStarted(LevelInfo level)
    {
        state = State.Idle;

        // Panel, validator and creator are checked in that order. The first missing one is logged,
        // and combo damage and the initial pieces are skipped.
        if (panel == null)
        {
            Debug.LogError("No panel for " + transform.name);
            return;
        }

        PanelValidator panelValidator = PanelValidator.GetPanelValidatorForPanel(panel);
        if (panelValidator == null)
        {
            Debug.LogError("No panel validator for " + transform.name);
            return;
        }

        pieceCreator = PieceCreator.GetPieceCreatorForPanel(panel);
        if (pieceCreator == null)
        {
            Debug.LogError("No piece creator for " + transform.name);
            return;
        }

        panelValidator.comboListeners += OnComboDone;

        StopCoroutine(DropInitialPieces());
        StartCoroutine(DropInitialPieces());
    }

    IEnumerator DropInitialPieces()
    {
        // Example: with 2 pieces, the first is created at once and the second 0.25 to 1 s later.
        for (int i = 0; i < numberOfMetallicPieces; i++)
        {
            RestorePieces(1);

            yield return new WaitForSeconds(Random.Range(0.25f, 1f));
        }
    }

    public static int hashed_TR_GrabbingPiece = Animator.StringToHash("TR_GrabbingPiece");
    public static int hashed_B_Moving = Animator.StringToHash("B_Moving");
    public static int hashed_B_Rising = Animator.StringToHash("B_Rising");
    public static int hashed_B_Lowering = Animator.StringToHash("B_Lowering");
    public static int hashed_TR_Damaged = Animator.StringToHash("TR_Damaged");

    public void UpdateAnimator()
    {
        if (animator == null)
        {
            return;
        }

        if (clawAnimator == null)
        {
            return;
        }

        switch (state)
        {
            // Idle clears only B_Moving, so B_Lowering from the descent stays set until Rising or
            // Moving clears it.
            case State.Idle:
                animator.SetBool(hashed_B_Moving, false);
                clawAnimator.SetBool(hashed_B_Moving, false);
                break;
            case State.Rising:
                animator.SetBool(hashed_B_Rising, true);
                animator.SetBool(hashed_B_Lowering, false);

                clawAnimator.SetBool(hashed_B_Rising, true);
                clawAnimator.SetBool(hashed_B_Lowering, false);
                break;
            case State.Moving:
                animator.SetBool(hashed_B_Moving, true);
                clawAnimator.SetBool(hashed_B_Moving, true);

                animator.SetBool(hashed_B_Rising, false);
                animator.SetBool(hashed_B_Lowering, false);

                clawAnimator.SetBool(hashed_B_Rising, false);
                clawAnimator.SetBool(hashed_B_Lowering, false);
                break;
            case State.Lowering:

                animator.SetBool(hashed_B_Rising, false);
                animator.SetBool(hashed_B_Lowering, true);

                clawAnimator.SetBool(hashed_B_Rising, false);
                clawAnimator.SetBool(hashed_B_Lowering, true);
                break;
            case State.Damaged:
                animator.SetTrigger(hashed_TR_Damaged);
                clawAnimator.SetTrigger(hashed_TR_Damaged);
                break;
            case State.GrabbingPiece:
                animator.SetTrigger(hashed_TR_GrabbingPiece);
                clawAnimator.SetTrigger(hashed_TR_GrabbingPiece);
                break;
        }
    }

    void Update()
    {
        secondsInState += Time.deltaTime;

        switch (state)
        {
            case State.Idle:
                Idle();
                break;
            case State.Rising:
                Rising();
                break;
            case State.Moving:
                Moving();
                break;
            case State.Lowering:
                Lowering();
                break;
            case State.Damaged:
                Damaged();
                break;
            case State.GrabbingPiece:
                GrabbingPiece();
                break;
        }
    }

    protected void Idle()
    {
        if (changedState)
        {
            // Back on the board the piece may form combos again, and it reserves and stops on the
            // tile it was lowered onto.
            if (pieceGrabbed != null)
            {
                pieceGrabbed.canMakeCombo = true;
            }

            if (pieceMoveController != null)
            {
                pieceMoveController.isOnTheAir = false;
                pieceMoveController.ReserveTile(targetTile);

                pieceMoveController.MarkAsStopped();
            }
        }

        if (pieceGrabbed == null)
        {
            state = State.GrabbingPiece;
        }
        else if (secondsInState > secondsIdle)
        {
            // Example with defaults: 10 s after the piece is set down, the claw aims 10 units
            // straight above where it is.
            state = State.Rising;
            targetPosition = clawTransform.position + Vector3.up * movingHeight;
        }
    }

    protected void Rising()
    {
        if (changedState)
        {
            // While lifted, the piece cannot make combos and keeps its reservation on the old tile
            // until the climb ends.
            if (pieceGrabbed != null)
            {
                pieceGrabbed.canMakeCombo = false;
            }

            if (pieceMoveController != null)
            {
                pieceMoveController.isOnTheAir = true;

                pieceMoveController.MarkAsStopped();
                pieceMoveController.ReserveTile(targetTile);
            }
        }

        MoveClaw(raiseSpeed);

        // MoveTowards lands exactly on the target once it is within one step, so this equality is
        // reached.
        if (clawTransform.position == targetPosition)
        {
            if (pieceMoveController != null)
            {
                pieceMoveController.ReserveTile(null);
            }

            state = State.Moving;
        }
    }

    protected void Moving()
    {
        if (changedState)
        {
            // With no free tile, targetPosition is left as the previous state set it. Once the
            // claw reaches it, Lowering finds no tile and sends the spider to GrabbingPiece.
            targetTile = panel.GetRandomFreeTile(false);
            if (targetTile != null)
            {
                targetPosition = targetTile.transform.position + Vector3.up * movingHeight;

                if (pieceGrabbed != null)
                {
                    ObjectDropper objectDropper = pieceGrabbed.GetComponentInChildren<ObjectDropper>();
                    if (objectDropper != null)
                    {
                        objectDropper.targetTile = targetTile;
                    }
                }
            }
        }

        MoveClaw(clawSpeed);

        if (pieceGrabbed == null)
        {
            state = State.GrabbingPiece;
        }
        else if (clawTransform.position == targetPosition)
        {
            state = State.Lowering;
        }
    }

    protected void Lowering()
    {
        if (changedState)
        {
            if (pieceMoveController != null)
            {
                pieceMoveController.ReserveTile(targetTile);
            }

            if (targetTile != null)
            {
                targetPosition = targetTile.transform.position;
            }
            else
            {
                state = State.GrabbingPiece;
                return;
            }
        }

        // Example with defaults: the claw descends movingHeight, 10 units, at lowerSpeed 7, which
        // takes about 1.4 s.
        MoveClaw(lowerSpeed);

        if (clawTransform.position == targetPosition)
        {
            // On arrival the piece gets its tile and the spider goes Idle; CheckNoTilesLeft runs
            // after each placement.
            pieceMoveController.isOnTheAir = false;
            pieceMoveController.targetTile = targetTile;

            state = State.Idle;

            if (panel != null)
            {
                panel.CheckNoTilesLeft();
            }
        }
    }

    protected void Damaged()
    {
        if (secondsInState > secondsDamaged)
        {
            state = State.GrabbingPiece;
        }
    }

    protected void GrabbingPiece()
    {
        // The height reference is the held piece if there is one, otherwise the claw itself when
        // previousState is Idle, otherwise the panel; grabbingHeight is added above it.
        if (pieceGrabbed != null)
        {
            targetPosition = pieceGrabbed.transform.position + Vector3.up * grabbingHeight;
        }
        else if (previousState == State.Idle)
        {
            targetPosition = clawTransform.position + Vector3.up * grabbingHeight;
        }
        else
        {
            targetPosition = panel.transform.position + Vector3.up * grabbingHeight;
        }

        // Only a claw at or below the target height climbs. Rising is reused for the climb,
        // including its entry block on the first frame. Its switch to Moving on arrival signals
        // that the claw reached the height, so a claw piece may be created.
        if (clawTransform.position.y <= targetPosition.y)
        {
            // Example: with grabbingHeight 10, a claw 6 units from the target point climbs at
            // raiseSpeed 3 and arrives in 2 s, and only then does the claw piece appear.
            Rising();

            if (state != State.GrabbingPiece)
            {
                Piece piece = pieceCreator.CreatePiece(specialPieceType, Piece.PieceItem.None, clawPiecePrefab);
                AssignPieceToClaw(piece);
            }
        }

        if (pieceGrabbed != null)
        {
            state = State.Moving;
        }
    }

    // ----------------------
    // Public methods
    // ----------------------
    public void OnAnimationEnded()
    {
        animationEnded = true;
    }

    void LateUpdate()
    {
        // The transition frame only syncs previousState, so changedState lasts through the new
        // state's first Update. The animator is updated after that Update, and the flag is then
        // cleared.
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

    protected void OnComboDone(PanelValidator validator, System.Collections.Generic.List<Piece> pieces, ComboInfo comboInfo)
    {
        // vulnerable is always true, so only death blocks combo damage.
        if (damageable.isDead || !vulnerable)
        {
            return;
        }

        if (comboInfo.comboType == Piece.ComboResult.Type || comboInfo.comboType == Piece.ComboResult.All)
        {
            // Each qualifying combo deals one hit, however many pieces it clears.
            if (comboInfo.pieceType == specialPieceType)
            {
                damageable.OnHitReceived(1);
            }
        }
    }

    protected void RestorePieces(int pieceToRestore)
    {
        for (int i = 0; i < pieceToRestore; i++)
        {
            pieceCreator.CreatePiece(specialPieceType, Piece.PieceItem.None, piecePrefab);
        }
    }

    protected void OnPieceCreated(Piece piece)
    {
        if (piece.type == specialPieceType)
        {
            piece.destroyListeners += OnPieceDestroyed;

            currentNumberOfPieces++;
        }
    }

    protected void OnPieceDestroyed(Piece piece)
    {
        // The held piece is excluded, so losing it creates no board replacement; GrabbingPiece
        // makes its successor instead.
        if (piece.type == specialPieceType && piece != pieceGrabbed)
        {
            piece.destroyListeners -= OnPieceDestroyed;

            currentNumberOfPieces--;

            RestorePieces(1);
        }
    }

    protected void AssignPieceToClaw(Piece piece)
    {
        if (pieceGrabbed == null)
        {
            pieceGrabbed = piece;

            if (pieceGrabbed != null)
            {
                // A new claw piece is assigned from GrabbingPiece, so it starts unable to make
                // combos until Idle allows them.
                pieceGrabbed.canMakeCombo = state == State.Idle;

                pieceGrabbed.transform.parent = pieceGrabTransform;
                pieceGrabbed.transform.localPosition = Vector3.zero;
                pieceGrabbed.transform.localRotation = Quaternion.identity;

                pieceMoveController = pieceGrabbed.GetComponent<MoveController>();
                if (pieceMoveController != null)
                {
                    pieceMoveController.canBeMoved = false;
                    pieceMoveController.canBeWalkedOver = false;
                    pieceMoveController.enabled = false;
                }

                ObjectDropper objectDropper = pieceGrabbed.GetComponentInChildren<ObjectDropper>();
                if (objectDropper != null)
                {
                    objectDropper.targetTile = targetTile;
                    objectDropper.fallingSpeedFactor = -1;
                }
            }
        }
    }

    protected void MoveClaw(float speed)
    {
        // Example: speed 5 at 60 frames per second moves about 0.083 units per frame, never past
        // targetPosition.
        clawTransform.position = Vector3.MoveTowards(clawTransform.position, targetPosition, speed * Time.deltaTime);
    }

    public void Defeat()
    {
        damageable.Defeat();
    }

    // ----------------------
    // Damageable methods
    // ----------------------
    public void OnDefeat(EnemyDamageable damageable, int lifesLost)
    {
        StopCoroutine(InternalOnDefeat());
        StartCoroutine(InternalOnDefeat());
    }

    /// <summary>
    /// StartCoroutine runs this up to its first yield at once, so the listeners fire during
    /// OnDefeat. StopAllCoroutines also ends DropInitialPieces if it is still running.
    /// </summary>
    protected IEnumerator InternalOnDefeat()
    {
        if (deathListeners != null)
        {
            deathListeners();
        }
        deathEvent.Invoke();

        StopAllCoroutines();

        yield break;
    }

    /// <summary>
    /// Called when the spider takes damage.
    /// </summary>
    public void OnHit(EnemyDamageable damageable, int lifesLost)
    {
        // A hit that kills skips Damaged. Repeated hits while already Damaged leave the timer
        // running, since the setter ignores an unchanged state.
        if (!damageable.isDead)
        {
            state = State.Damaged;
        }
    }
}
