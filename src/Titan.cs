/*
 * Drives a boss through a timed state machine. Update dispatches on state each frame, and each
 * state handler picks the next state from elapsed seconds or from the animationEnded flag. The
 * state and currentAttack setters push every change into the body, king and per-attack Animators.
 * Idle picks an attack, Positioning and Charging lead to Attacking, and the attack ends in Idle or
 * in Repositioning and then Idle. Damage comes from outside: OnComboDone records the pieces of a
 * matching combo, and OnHitReceived applies a hit only for a piece from that combo. Listeners are
 * attached in Awake and Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class Titan : MonoBehaviour 
{
    public enum State 
    {
        Positioning,
        Charging,
        Attacking,
        Damaged,
        Idle,
        Repositioning
    }
    
    public enum TitanAttacks
    {
        Shake,
        Smoke,
        Laser,
        None
    }
    
    /// <summary>
    /// Holds the old state after a change until LateUpdate syncs it; LateUpdate uses that mismatch
    /// to time its extra animator refresh.
    /// </summary>
    protected State previousState = State.Idle;
    protected State mState = State.Idle;
    protected TitanAttacks mCurrentAttack = TitanAttacks.None;
    /// <summary>
    /// Holds only real attacks, because the currentAttack setter skips None; Idle reads it to
    /// alternate between Shake and Smoke.
    /// </summary>
    protected TitanAttacks previousAttack = TitanAttacks.None;
    
    protected bool mChangedState = false;
    public EnemyDamageable damageable;
    public PiecesPanel panel;
    
    public float secondsSmoke = 5;
    public float secondsChargingLaser = 5;
    public float secondsLaser = 8;
    public float secondsIdle = 8;
    /// <summary>
    /// Zeroed on every state change and advanced by Update, so secondsIdle, secondsLaser and the
    /// other timers measure time spent in the current state.
    /// </summary>
    protected float mSecondsInState;

    protected bool wasDamaged;
    
    protected Animator animator;
    public Animator kingAnimator;
    /// <summary>
    /// Chosen by UpdateAttackAnimation from the three attack animators and set to null when the
    /// attack is None; UpdateAnimator writes its bools to whichever one is chosen.
    /// </summary>
    protected Animator attackAnimator;
    public Animator shakeAttackAnimator;
    public Animator smokeAttackAnimator;
    public Animator laserAttackAnimator;
    public Transform vulnerableSpot;
    protected PlayerActionManager playerToLookAt;

    public static int hashed_TR_Smoke = Animator.StringToHash("TR_Smoke");
    public static int hashed_TR_Laser = Animator.StringToHash("TR_Laser");
    public static int hashed_TR_Shake = Animator.StringToHash("TR_Shake");
    public static int hashed_B_Positioning = Animator.StringToHash("B_Positioning");
    public static int hashed_B_Charge = Animator.StringToHash("B_Charge");
    public static int hashed_B_Attack = Animator.StringToHash("B_Attack");
    public static int hashed_TR_Damaged = Animator.StringToHash("TR_Damaged");
    public static int hashed_TR_Idle = Animator.StringToHash("TR_Idle");
    public static int hashed_BT_Position = Animator.StringToHash("BT_Position");
    
    /// <summary>
    /// Setting the same state does nothing, so timers and triggers are not restarted. A real change
    /// records the old state, raises changedState, zeroes the timer and refreshes the animators at
    /// once.
    /// </summary>
    public State state
    {
        get
        {
            return mState;
        }
        protected set
        {
            if (mState == value)
            {
                return;
            }

            previousState = mState;
            mState = value;
            changedState = true;
            mSecondsInState = 0;
            UpdateAnimator();
        }
    }
    
    /// <summary>
    /// Stays true until LateUpdate clears it on the frame after a change.
    /// </summary>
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
    
    /// <summary>
    /// Only Damaged blocks hits, so hits during the damage animation deal no further damage.
    /// </summary>
    public bool vulnerable
    {
        get
        {
            return state != State.Damaged;
        }
    }
    
    public TitanAttacks currentAttack
    {
        get
        {
            return mCurrentAttack;
        }
        set
        {
            if (mCurrentAttack == value)
            {
                return;
            }

            // None is not recorded, so after Shake ends with None, previousAttack stays Shake.
            if (mCurrentAttack != TitanAttacks.None)
            {
                previousAttack = mCurrentAttack;
            }

            mCurrentAttack = value;
            
            // The attack animator must be chosen before UpdateAnimator writes the attack and
            // charge bools to it.
            UpdateAttackAnimation();
            UpdateAnimator();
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
    
    protected void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        // Piece.creationListeners is static, so OnDestroy removes this subscription again.
        Piece.creationListeners += OnPieceCreated;
    }
    
    protected void Start()
    {
        LevelManager.instance.startListeners += OnLevelStarted;
        // Only combos from the validator of this Titan's own panel are heard; with no validator,
        // OnComboDone never runs and no hit can count.
        PanelValidator validator = PanelValidator.GetPanelValidatorForPanel(panel);
        if (validator != null)
        {
            validator.comboListeners += OnComboDone;
        }
    }
    
    protected void OnDestroy()
    {
        if (LevelManager.instance != null)
        {
            LevelManager.instance.startListeners -= OnLevelStarted;
        }

        PanelValidator validator = PanelValidator.GetPanelValidatorForPanel(panel);
        if (validator != null)
        {
            validator.comboListeners -= OnComboDone;
        }

        Piece.creationListeners -= OnPieceCreated;
    }
    
    protected void OnLevelStarted(LevelInfo level)
    {
        state = State.Idle;
        currentAttack = TitanAttacks.None;
    }

    public void UpdateAnimator()
    {
        if (animator == null)
        {
            return;
        }
        
        // The three bools are rewritten on every call, so the animators always mirror the current
        // state; triggers fire only for Idle and Damaged.
        bool attacking = state == State.Attacking;
        
        animator.SetBool(hashed_B_Attack, attacking);
        animator.SetBool(hashed_B_Positioning, state == State.Positioning);
        animator.SetBool(hashed_B_Charge, state == State.Charging);

        switch (state)
        {
            case State.Idle:
                animator.SetTrigger(hashed_TR_Idle);
                break;
            case State.Damaged:
                animator.SetTrigger(hashed_TR_Damaged);
                // Damaged also reaches the attack and king animators, so whichever attack is
                // playing gets the damage trigger.
                if (attackAnimator != null)
                {
                    attackAnimator.SetTrigger(hashed_TR_Damaged);
                }

                if (kingAnimator != null)
                {
                    kingAnimator.SetTrigger(hashed_TR_Damaged);
                }

                break;
            default:
                break;
        }

        if (attackAnimator != null)
        {
            attackAnimator.SetBool(hashed_B_Attack, attacking);
            attackAnimator.SetBool(hashed_B_Charge, state == State.Charging);
        }

        if (kingAnimator != null)
        {
            kingAnimator.SetBool(hashed_B_Attack, attacking);
        }
    }
    
    protected void UpdateAttackAnimation()
    {
        // Each attack selects its animator and fires the matching trigger on the body and the
        // king; None detaches the attack animator without firing a trigger.
        switch (currentAttack)
        {
            case TitanAttacks.Smoke:
                attackAnimator = smokeAttackAnimator;
                if (animator != null)
                {
                    animator.SetTrigger(hashed_TR_Smoke);
                }

                if (kingAnimator != null)
                {
                    kingAnimator.SetTrigger(hashed_TR_Smoke);
                }

                break;
            case TitanAttacks.Laser:
                attackAnimator = laserAttackAnimator;
                if (animator != null)
                {
                    animator.SetTrigger(hashed_TR_Laser);
                }

                if (kingAnimator != null)
                {
                    kingAnimator.SetTrigger(hashed_TR_Laser);
                }

                break;
            case TitanAttacks.Shake:
                attackAnimator = shakeAttackAnimator;

                if (animator != null)
                {
                    animator.SetTrigger(hashed_TR_Shake);
                }

                if (kingAnimator != null)
                {
                    kingAnimator.SetTrigger(hashed_TR_Shake);
                }

                break;
            default:
                attackAnimator = null;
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
            case State.Positioning:
                Positioning();
                break;
            case State.Charging:
                Charging();
                break;
            case State.Attacking:
                Attacking();
                break;
            case State.Repositioning:
                Repositioning();
                break;
            case State.Damaged:
                Damaged();
                break;
            default:
                break;
        }
    }
    
    protected void Idle()
    {
        if (secondsInState > secondsIdle)
        {
            // After Shake comes Smoke; after Smoke, or with no previous attack, comes Shake. Laser
            // is never picked here.
            switch (previousAttack)
            {
                case TitanAttacks.Shake:
                    currentAttack = TitanAttacks.Smoke;
                    break;
                case TitanAttacks.Smoke:
                    currentAttack = TitanAttacks.Shake;
                    break;
                default:
                    currentAttack = TitanAttacks.Shake;
                    break;
            }

            // The int overload of Random.Range excludes its max, so this picks 0 to rows-3 and
            // scales it to 0..1. With 7 rows it yields 0, 0.25, 0.5, 0.75 or 1 for the BT_Position
            // blend.
            float position = (float)Random.Range(0, panel.rows - 2) / (float)(panel.rows - 3);
            animator.SetFloat(hashed_BT_Position, position);
            
            // The attack is set before the state, so the attack trigger fires while still Idle.
            // The change to Positioning then refreshes the bools with the new attack animator in
            // place.
            state = State.Positioning;
        }
    }

    /// <summary>
    /// Set by OnAnimationEnded and cleared by the handler that consumes it, so one animation end
    /// advances one transition.
    /// </summary>
    protected bool animationEnded = false;
    
    protected void Positioning()
    {
        // Shake needs no positioning animation and moves on in its first frame.
        if (animationEnded || currentAttack == TitanAttacks.Shake)
        {
            state = State.Charging;
            animationEnded = false;
        }
    }

    protected void Repositioning()
    {
        if (animationEnded)
        {
            state = State.Idle;
            animationEnded = false;
        }
    }
    
    protected void Charging()
    {
        // Only Laser waits secondsChargingLaser; the other attacks pass straight to Attacking.
        if (currentAttack == TitanAttacks.Laser)
        {
            if (secondsInState > secondsChargingLaser)
            {
                state = State.Attacking;
            }
        }
        else
        {
            state = State.Attacking;
        }
    }

    protected void Attacking()
    {
        switch (currentAttack)
        {
            case TitanAttacks.None:
                state = State.Idle;
                break;
            case TitanAttacks.Shake:
                AttackWithShake();
                break;
            case TitanAttacks.Laser:
                AttackWithLaser();
                break;
            case TitanAttacks.Smoke:
                AttackWithSmoke();
                break;
            default:
                break;
        }
    }

    protected void Damaged()
    {
        // OnHitReceived set Damaged while the attack animator was still selected, so it received
        // TR_Damaged before being detached here.
        currentAttack = TitanAttacks.None;
        // Leaves Damaged when the animation reports its end, or after 5 seconds otherwise.
        if (animationEnded || secondsInState > 5)
        {
            state = State.Idle;
            animationEnded = false;
        }
    }
    
    protected void AttackWithLaser()
    {
        // The state changes first, so UpdateAnimator clears the laser animator's bools before
        // setting None detaches it.
        if (secondsInState > secondsLaser)
        {
            state = State.Repositioning;
            currentAttack = TitanAttacks.None;
        }
    }
    
    protected void AttackWithShake()
    {
        // Shake ends with its animation and goes straight to Idle, without Repositioning.
        if (animationEnded)
        {
            state = State.Idle;
            currentAttack = TitanAttacks.None;
            animationEnded = false;
        }
    }
    
    protected void AttackWithSmoke()
    {
        // Same order as the laser: the smoke animator's bools are cleared before it is detached.
        if (secondsInState > secondsSmoke)
        {
            state = State.Repositioning;
            currentAttack = TitanAttacks.None;
        }
    }
    
    public void OnAnimationEnded()
    {
        animationEnded = true;
    }

    protected void LateUpdate()
    {
        // On the frame of a change, previousState only catches up. On the next frame
        // UpdateAnimator runs once more and changedState is cleared. For example, Idle to
        // Positioning in frame N refreshes the animators from the setter in N and again here in
        // N+1.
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

    public void OnHitReceived(Piece piece)
    {
        // Only a piece from the latest matching combo counts. Clearing the set limits each combo
        // to one hit, even if several of its pieces arrive.
        if (!piecesInCombo.Contains(piece))
        {
            return;
        }

        piecesInCombo.Clear();

        // While Damaged, the combo is still used up but deals no damage.
        if (vulnerable)
        {        
            damageable.OnHitReceived(1);
            state = State.Damaged;
        }
    }

    /// <summary>
    /// Filled by OnComboDone and emptied by OnHitReceived; each new matching combo replaces the old
    /// set.
    /// </summary>
    protected HashSet<Piece> piecesInCombo = new HashSet<Piece>();
    public Piece.PieceType typeForCombo = Piece.PieceType.Titan;

    protected void OnPieceCreated(Piece piece)
    {
        if (piece.type != typeForCombo)
        {
            return;
        }

        // Links each new piece of the combo type to this Titan through its TitanPiece component.
        TitanPiece enemyPiece = piece.GetComponent<TitanPiece>();
        if (enemyPiece != null)
        {
            enemyPiece.titan = this;
        }
    }

    protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo)
    {
        if (typeForCombo == Piece.PieceType.None || panel == null)
        {
            return;
        }

        // Only a combo with result Type and a piece type equal to typeForCombo is recorded.
        if (comboInfo.comboType != Piece.ComboResult.Type || comboInfo.pieceType != typeForCombo)
        {
            return;
        }

        piecesInCombo.Clear();

        for (int i = 0; i < pieces.Count; i++)
        {
            piecesInCombo.Add(pieces[i]);
        }
    }
}
