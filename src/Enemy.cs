/*
 * Drives a boss that holds a special piece in a claw, repeatedly carries it to a random free tile,
 * sets it down there for a while, then lifts it again, losing a life on qualifying combos of that
 * piece type. Update dispatches on a state machine; each state handler does its entry work while
 * changedState is set and moves the claw toward targetPosition. LateUpdate clears changedState
 * after a transition and pushes the new state to the two Animators. It also keeps special pieces
 * on the board topped up, recreating one whenever a tracked piece not held by the claw is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class Enemy : MonoBehaviour
{
    public delegate void BossEvent();

    public PiecesPanel panel;
    /// <summary>
    /// Starting life count, copied into currentLifes in Awake.
    /// </summary>
    public int lifes = 5;

    public float secondsIdle = 10;
    public float secondsDamaged = 3;

    public float movingHeight = 10;
    public float grabbingHeight = 10;

    public float clawSpeed = 5;
    public float raiseSpeed = 3;
    public float lowerSpeed = 7;

    public int numberOfMetallicPieces = 2;
    public Piece.PieceType specialPieceType = Piece.PieceType.Metallic;

    /// <summary>
    /// Each damage and death fires both the delegate and the UnityEvent, for code and inspector
    /// listeners.
    /// </summary>
    public BossEvent damageListeners;
    public BossEvent deathListeners;

    public UnityEvent damageEvent;
    public UnityEvent deathEvent;

    //Laser
    public Animator animator;
    protected bool animationEnded;

    //Claw:
    public Animator clawAnimator;
    protected Vector3 targetPosition;
    protected PieceTile targetTile;

    public Transform clawTransform;
    public GameObject piecePrefab;
    public GameObject clawPiecePrefab;
    public Transform pieceGrabTransform;
    protected Piece pieceGrabbed;
    protected MoveController pieceMoveController;

    //Informers
    protected PieceCreator pieceCreator;
    /// <summary>
    /// Count of tracked special pieces: raised when one is created, lowered when a non-held one is
    /// destroyed.
    /// </summary>
    protected int currentNumberOfPieces = 0;

    public enum State
    {
        Idle,
        Rising,
        Moving,
        Lowering,
        GrabbingPiece,
        Damaged,
    }

    protected State previousState;

    protected State mState;
    protected float mSecondsInState;
    protected bool wasDamaged;
    protected bool mChangedState;
    protected int mCurrentLifes;

    //Hashed strings for optimizing:
    static public int hashed_TR_GrabbingPiece = Animator.StringToHash("TR_GrabbingPiece");
    /// <summary>
    /// Animator parameter names are hashed once and shared by every instance for the SetBool and
    /// SetTrigger calls.
    /// </summary>
    static public int hashed_B_Moving = Animator.StringToHash("B_Moving");
    static public int hashed_B_Rising = Animator.StringToHash("B_Rising");
    static public int hashed_B_Lowering = Animator.StringToHash("B_Lowering");
    static public int hashed_TR_Damaged= Animator.StringToHash("TR_Damaged");

    //Properties:
    public State state
    {
        get { return mState; }
        // Assigning the current state is a no-op, so entry work and the timer reset happen only on
        // a real change.
        protected set
        {
            if (mState == value)
                return;

            previousState = mState;
            mState = value;
            changedState = true;
            mSecondsInState = 0;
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

            // Raising the flag also zeroes the state timer.
            if (mChangedState)
                mSecondsInState = 0;
        }
    }

    public int currentLifes
    {
        get { return mCurrentLifes; }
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

    void Awake()
    {
        currentLifes = lifes;
    }

    void Start()
    {
        // Piece.creationListeners is static, so this subscription outlives the object unless
        // removed in OnDestroy.
        LevelManager.instance.startListeners += OnLevelStarted;
        Piece.creationListeners += OnPieceCreated;
    }

    void OnDestroy()
    {
        if (LevelManager.instance != null)
            LevelManager.instance.startListeners -= OnLevelStarted;

        Piece.creationListeners -= OnPieceCreated;

        if (panel != null)
        {
            PanelValidator panelValidator = PanelValidator.GetPanelValidatorForPanel(panel);

            if (panelValidator != null)
                panelValidator.comboListeners -= OnComboDone;
        }
    }

    /// <summary>
    /// Any missing panel, validator or creator logs and stops here, leaving the enemy Idle with no
    /// combo tracking or initial pieces; pieceCreator must be set before GrabbingPiece or
    /// RestorePieces use it.
    /// </summary>
    void OnLevelStarted(LevelInfo level)
    {
        state = State.Idle;
        if (panel == null)
        {
            Debug.LogError("No panel for " + transform.name);
            return;
        }

        PanelValidator validator = PanelValidator.GetPanelValidatorForPanel(panel);

        if (validator == null)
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


        validator.comboListeners += OnComboDone;

        //At the beggining there is some metallic pieces over the grid:
        RestorePieces(numberOfMetallicPieces);
    }

    /// <summary>
    /// Nothing is sent unless both animators are set; movement states toggle bools on both, while
    /// Damaged and GrabbingPiece fire one-shot triggers.
    /// </summary>
    public void UpdateAnimator()
    {
        if (animator == null)
            return;
        if (clawAnimator == null)
            return;

        switch (state)
        {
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
        // The timer advances before dispatch, so a handler's first frame in a state sees one
        // frame's delta rather than zero.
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
        // Entry work runs on the frame after the transition, while changedState is still set; here
        // the held piece rests on its tile, may form combos, and its controller is grounded and
        // stopped.
        if (changedState)
        {
            if (pieceGrabbed != null)
                pieceGrabbed.canMakeCombo = true; //Can make combos if inscene

            if (pieceMoveController != null)
            {
                pieceMoveController.isOnTheAir = false;
                pieceMoveController.MarkAsStopped();
            }
        }

        // With nothing held the claw goes to fetch a piece; otherwise after secondsIdle it lifts
        // the piece movingHeight above the claw's current position.
        if (pieceGrabbed == null)
        {
            state = State.GrabbingPiece;
        }
        else if (secondsInState > secondsIdle)
        {
            state = State.Rising;
            targetPosition = clawTransform.position + (Vector3.up * movingHeight);
        }
    }

    protected void Rising()
    {
        // While airborne the piece cannot combo, and the tile it is leaving stays reserved until
        // the claw reaches height, then is released.
        if (changedState)
        {
            if (pieceGrabbed != null)
                pieceGrabbed.canMakeCombo = false;

            if (pieceMoveController != null)
            {
                pieceMoveController.isOnTheAir = true;
                pieceMoveController.MarkAsStopped();
                pieceMoveController.ReserveTile(targetTile);
            }
        }

        MoveClaw(raiseSpeed);

        if (clawTransform.position == targetPosition)
        {
            if (pieceMoveController != null)
                pieceMoveController.ReserveTile(null);

            state = State.Moving;
        }
    }

    protected void Moving()
    {
        // Aims movingHeight above a random free tile; if none is free, targetTile is null,
        // targetPosition is left unchanged and Lowering will hand over to GrabbingPiece.
        if (changedState)
        {
            targetTile = panel.GetRandomFreeTile(false);
            if (targetTile != null)
            {
                targetPosition = targetTile.transform.position + (Vector3.up * movingHeight);

                //Set as target:
                if (pieceGrabbed != null)
                {
                    ObjectDropper dropper = pieceGrabbed.GetComponentInChildren<ObjectDropper>();
                    if (dropper != null)
                        dropper.targetTile = targetTile;
                }
            }
        }

        MoveClaw(clawSpeed);

        // Losing the held piece at any point while moving sends the claw back to fetch one.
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
        // The destination tile is reserved for the descent, which ends at the tile's own position;
        // arriving returns to Idle and calls panel.CheckNoTilesLeft.
        if (changedState)
        {
            if (pieceMoveController != null)
                pieceMoveController.ReserveTile(targetTile);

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

        MoveClaw(lowerSpeed);

        if (clawTransform.position == targetPosition)
        {
            state = State.Idle;

            //Now the pieces should be created:
            if (panel != null)
                panel.CheckNoTilesLeft();
        }
    }

    protected void Damaged()
    {
        // After secondsDamaged the claw goes back to fetching a piece.
        if (secondsInState > secondsDamaged)
        {
            state = State.GrabbingPiece;
        }
    }

    protected void GrabbingPiece()
    {
        // Target height is grabbingHeight above the held piece, above the claw when previousState
        // is Idle, or above the panel otherwise.
        if (changedState)
        {
            if (pieceGrabbed != null)
                targetPosition = pieceGrabbed.transform.position + (Vector3.up * grabbingHeight);
            else if (previousState == State.Idle)
                targetPosition = clawTransform.position + (Vector3.up * grabbingHeight);
            else
                targetPosition = panel.transform.position + (Vector3.up * grabbingHeight);

        }

        // While below that height the claw climbs through Rising, whose arrival check switches to
        // Moving; only then is a new special piece created from clawPiecePrefab and attached, with
        // state already Moving so it cannot combo.
        if (clawTransform.position.y < targetPosition.y)
        {
            Rising();

            if (state != State.GrabbingPiece)
            {
                Piece piece = pieceCreator.CreatePiece(specialPieceType, Piece.PieceItem.None, clawPiecePrefab);
                AssignPieceToClaw(piece);
            }
        }

        if (pieceGrabbed != null)
            state = State.Moving;
    }

    public void OnAnimationEnded()
    {
        animationEnded = true;
    }

    void LateUpdate()
    {

        // A transition is handled over two LateUpdates: the first only syncs previousState, the
        // next updates both animators and clears changedState, ending the entry window.
        if (previousState != state)
            previousState = state;
        else if (changedState)
        {
            UpdateAnimator();
            changedState = false;
        }
    }

    protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo)
    {
        // Only Type or All combos of specialPieceType cost a life.
        if (comboInfo.comboType == Piece.ComboResult.Type || comboInfo.comboType == Piece.ComboResult.All)
        {
            if (comboInfo.pieceType == specialPieceType)
            {
                OnHitReceived();
            }
        }
    }

    protected void RestorePieces(int pieceToRestore)
    {
        // Needs pieceCreator from OnLevelStarted; these pieces come from piecePrefab, while the
        // claw's own piece uses clawPiecePrefab.
        for (int i = 0; i < pieceToRestore; i++)
        {
            pieceCreator.CreatePiece(specialPieceType, Piece.PieceItem.None, piecePrefab);
        }
    }

    protected void OnPieceCreated(Piece piece)
    {
        // Every special piece created after Start is counted and watched for destruction.
        if (piece.type == specialPieceType)
        {
            piece.destroyListeners += OnPieceDestroyed;
            currentNumberOfPieces++;
        }
    }

    protected void OnPieceDestroyed(Piece piece)
    {
        // The held piece is excluded, so destroying it spawns no replacement and keeps its
        // subscription; any other special piece destroyed is replaced one for one.
        if (piece.type == specialPieceType && piece != pieceGrabbed)
        {
            piece.destroyListeners -= OnPieceDestroyed;
            currentNumberOfPieces--;
            RestorePieces(1);
        }
    }

    protected void AssignPieceToClaw(Piece piece)
    {
        // Ignored while a piece is already held. The piece is parented to the grab point with zero
        // local offset and rotation, and its controller is disabled so it cannot be moved or
        // walked over.
        if (pieceGrabbed == null)
        {
            pieceGrabbed = piece;

            if (pieceGrabbed != null)
            {
                pieceGrabbed.canMakeCombo = state == State.Idle; //If enemy is moving it cant make combos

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

                ObjectDropper dropper = pieceGrabbed.GetComponentInChildren<ObjectDropper>();
                if (dropper != null)
                {
                    // Its dropper gets the current target tile and a falling speed factor of -1.
                    dropper.targetTile = targetTile;
                    dropper.fallingSpeedFactor = -1;
                }
            }
        }
    }

    /// <summary>
    /// MoveTowards never overshoots, so states can test arrival with exact position equality.
    /// </summary>
    protected void MoveClaw(float speed)
    {
        clawTransform.position = Vector3.MoveTowards(clawTransform.position, targetPosition, speed * Time.deltaTime);
    }

    public void Defeat()
    {
        // Zeroing lifes first makes any later OnHitReceived return early.
        currentLifes = 0;

        StartCoroutine(OnDefeat());
    }

    protected IEnumerator OnDefeat()
    {
        UpdateDamageParticles();

        if (deathListeners != null)
            deathListeners();

        deathEvent.Invoke();

        StopAllCoroutines();

        yield break;
    }

    /// <summary>
    /// A hit that leaves lifes above zero fires the damage events and enters Damaged; the last one
    /// runs OnDefeat instead. E.g. with 5 lifes, the fifth qualifying combo defeats the enemy.
    /// </summary>
    public void OnHitReceived()
    {
        if (currentLifes <= 0 || !vulnerable)
            return;

        wasDamaged = true;

        currentLifes--;

        if (currentLifes > 0)
        {
            if (damageListeners != null)
                damageListeners();

            damageEvent.Invoke();

            state = State.Damaged;
        }
        else
        {
            StartCoroutine(OnDefeat());
        }
    }

    protected void UpdateDamageParticles()
    {
    }
}
