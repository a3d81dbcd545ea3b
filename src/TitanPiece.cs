/*
 * Runs a piece through a timed laser cycle. Idle waits secondsBetweenLasers, Rising and Lowering
 * wait for an animation-end callback, Rotating turns rotationTransform over secondsRotating, and
 * Shooting lasts a set time. Update dispatches on state each frame, and assigning state resets the
 * timer, sets changedState and pushes flags to the animators. PerformCombo turns the cycle toward
 * the titan, which ends in Overheat and then in hard destruction once EndOverheat is called. While
 * the move controller is still moving, state reads as Locked and the cycle pauses.
 */
using UnityEngine;

public class TitanPiece : Piece
{
    public enum State
    {
        Idle,
        Rising,
        Rotating,
        Shooting,
        Lowering,
        Overheat,
        Locked
    }

    public TitanLaser laser;

    public Animator laserAnimator;

    public Animator pieceAnimator;

    public Transform rotationTransform;

    protected bool attackBoss;

    public Titan titan;

    protected State previousState = State.Idle;
    protected State mState = State.Idle;

    public State state {
        get {
            // If the moveController is in movement, return lock animation!
            if (moveController != null && moveController.stillMoving)
            {
                return State.Locked;
            }

            return mState;
        }

        set {
            // Assigning the current value is ignored, so previousState and the timer change only
            // on a real transition.
            if (mState == value)
                return;

            previousState = mState;
            mState = value;

            changedState = true;
            mSecondsInState = 0;

            UpdateAnimator();
        }
    }

    public static int hashed_B_Risen = Animator.StringToHash("B_Risen");

    public static int hashed_B_Charge = Animator.StringToHash("B_Charge");

    public static int hashed_B_Attack = Animator.StringToHash("B_Attack");

    public static int hashed_B_AttackingBoss = Animator.StringToHash("B_Boss");

    protected bool mChangedState = false;

    public bool changedState { 
        get {
            return mChangedState;
        }
        protected set {
            mChangedState = value;
            if (mChangedState) {
                mSecondsInState = 0f;
            }
        }
    }

    public float secondsBetweenLasers = 10;
    public float secondsRotating = 2;
    public float secondsShootingLaser = 2;
	public float secondsToShotTitan = .75f;

    protected float rotationSpeed = 1;

    protected float mSecondsInState = 0f;

    public float secondsInState { 
        get {
            return mSecondsInState;
        }
		protected set {
			mSecondsInState = value;
		}
    }

    protected float targetYRotation = 0f;
    protected bool animatorChanged = false;
    protected bool overheatEnded = false;

	protected override void Start(){
		base.Start ();
		// With int arguments Random.Range returns 0 to 3, so the piece starts at one of four
		// quarter-turn headings.
		transform.Rotate (Vector3.up, 90 * Random.Range (0, 4));
	}

    /// <summary>
    /// The laser flags follow the current state on each call. The piece animator's risen flag
    /// changes only on Rising and Lowering, so other states keep its last value.
    /// </summary>
    public void UpdateAnimator()
    {
        if (laserAnimator != null)
        {
            laserAnimator.SetBool(hashed_B_Attack, state == State.Shooting);
            laserAnimator.SetBool(hashed_B_Charge, state == State.Rising);
            laserAnimator.SetBool (hashed_B_AttackingBoss, attackBoss);
        }

        if (pieceAnimator != null)
        {
            switch (state)
            {
                case State.Rising:
                    pieceAnimator.SetBool(hashed_B_Risen, true);
                    break;
                case State.Lowering: 
                    pieceAnimator.SetBool(hashed_B_Risen, false);
                    break;
                case State.Overheat:
                    pieceAnimator.SetTrigger(hashed_TR_Combo);
                    break;
            }
        }

        if (pieceAnimator != null)
            pieceAnimator.SetBool(hashed_B_Attack, state == State.Shooting);
    }

    void Update()
    {
        // The timer keeps growing while state reads Locked, so Idle can already be past its limit
        // when movement stops.
        secondsInState += Time.deltaTime;

        switch (state)
        {
            case State.Idle: 
                Idle();
                break;
            case State.Rising:
                Rise();
                break;
            case State.Rotating:
                Rotating();
                break;
            case State.Shooting:
                Attacking();
                break;
            case State.Lowering:
                Lower();
                break;
            case State.Locked:
                Locked();
                break;
            case State.Overheat:
                Overheat();
                break;
        }
    }

    protected void Idle()
    {
        if (secondsInState > secondsBetweenLasers)
        {
            state = State.Rising;
        }

        // Every Idle frame snaps the head back to the heading left by the last rotation.
        Vector3 rotation = rotationTransform.eulerAngles;
        rotation.y = targetYRotation;
        rotationTransform.eulerAngles = rotation;
    }

    protected void Rise()
    {
        // Waits for OnAnimationEnded to set animatorChanged before rotating.
        if (animatorChanged)
        {
            animatorChanged = false;
            state = State.Rotating;
        }
    }

    protected void Rotating()
    {
        if (secondsInState > secondsRotating)
        {
            state = State.Shooting;

            // If it's attacking the player (not the boss), it will reset the rotation!
            if (!attackBoss)
            {
                // Snapping to the target removes any leftover error from per-frame rotation.
                Vector3 rotation = rotationTransform.eulerAngles;
                rotation.y = targetYRotation;
                rotationTransform.eulerAngles = rotation;
            }

            return;
        }

        // The target is computed on the first frames after entering Rotating, and on every frame
        // when aiming at the titan, so the speed keeps fitting the remaining time.
        if (changedState || attackBoss)
        {
            float rotationToReach = 90f;

            if (attackBoss && titan != null)
            {
                Quaternion rot = Quaternion.LookRotation(titan.vulnerableSpot.position - rotationTransform.position);
                // Angle against the vertical axle (Y)
                rotationToReach = rot.eulerAngles.y - rotationTransform.eulerAngles.y;

                if (Mathf.Abs(rotationToReach) > 180)
                {
                    // Keeps the turn on the shorter side: 270 becomes -90, and -200 becomes 160.
                    rotationToReach -= rotationToReach > 0 ? 360 : -360;
                }

            }

            targetYRotation = (rotationTransform.eulerAngles.y + rotationToReach);
            // Spreads the turn over the time left; for example, 90 degrees with secondsRotating 2
            // and 0.5 seconds elapsed gives 60 degrees per second.
            rotationSpeed = rotationToReach / (secondsRotating - secondsInState);
        }

        // Rotates the titan head so that it will look at the target
        rotationTransform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime);
    }

    protected void Charging()
    {
        if (animatorChanged)
        {
            animatorChanged = false;
            state = State.Shooting;
        }
    }

    protected void Attacking()
    {
		bool nextState = false;
		if (attackBoss) {
			// If attacking the boss, stay on Shooting until the shot time has passed
			nextState = (secondsInState > secondsToShotTitan);
		} else {
			nextState = (secondsInState > secondsShootingLaser);
		}

        if (nextState)
        {
            // The boss path passes through Lowering first, which clears the risen flag, and then
            // enters Overheat, which fires the combo trigger.
            state = State.Lowering;

            // When finishes boss attack, go into "Overheat", which disables
            // all other pieces of the titan and prepares for the boss to be attacked.
            if (attackBoss)
            {
                animatorChanged = false;
                state = State.Overheat;
                attackBoss = false;
            }
            return;
        }

        // The hit is reported only while changedState is still set from entering Shooting, not on
        // every Shooting frame.
        if (changedState && attackBoss && titan != null)
        {
            titan.OnHitReceived(this);
        }
    }

    protected void CoolDown()
    {
        if (animatorChanged)
        {
            animatorChanged = false;
            state = State.Lowering;
        }
    }

    protected void Lower()
    {
        // Returns to Idle only after the lowering animation reports its end.
        if (animatorChanged)
        {
            animatorChanged = false;
            state = State.Idle;
        }
    }

    protected void Locked()
    {
    }

    protected void Overheat()
    {
        // The flag is set through EndOverheat, usually from TitanPieceNotifier.
        if (overheatEnded)
        {
            overheatEnded = false;
            HardDestruction();
        }
    }

    void LateUpdate()
    {
        // A transition leaves previousState at the old value, so the first LateUpdate only syncs
        // it. A later LateUpdate re-applies the animator and clears changedState, which keeps
        // changedState true through the next Update.
        if (previousState != state)
        {
            previousState = state;
        }
        else if (changedState)
        {
            UpdateAnimator();
            this.changedState = false;
        }
    }

    public void OnAnimationEnded()
    {
        // This flag is consumed and cleared by Rise and Lower.
        animatorChanged = true;
    }


    public void EndOverheat() {
        overheatEnded = true;
    }

	public override void PerformCombo (int score)
	{
		attackBoss = true;
        // A head that is already rotating keeps going and re-aims at the titan; any other state
        // restarts from Rising.
        state = state == State.Rotating ? State.Rotating : State.Rising;

        // After a real transition, the stale animation-end flag is dropped so Rise waits for a
        // fresh callback.
        if(state != previousState)
            animatorChanged = false;
        
        canMakeCombo = false;
        performingCombo = true;
        this.moveController.canBeMoved = false;
        UpdateAnimator();
        changedState = true;
    }
}
