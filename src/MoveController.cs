/*
 * Grid-bound movement for objects on a PiecesPanel. Displace and Slide pick a neighbouring tile,
 * chain the push through any occupant, and reserve that tile as targetTile. The Move coroutine
 * started in Awake then moves the transform there each frame and calls OnTargetReached on arrival.
 * stillMoving links the two halves: it blocks new displacements, and its changes are broadcast to
 * the static and per-instance move listeners. A controller standing on this one via
 * controllerOnTop is carried along and counts toward stillMoving.
 */
using UnityEngine;
using System.Collections;

public class MoveController : MonoBehaviour {

	public delegate void LifeCycleEvent(MoveController controller);
	public static LifeCycleEvent creationListeners;
	public static LifeCycleEvent destructionListeners;

	public delegate void MoveEvent(MoveController controller, bool willMove);
	public static MoveEvent moveListeners;
	public MoveEvent instanceMoveListeners;

	public bool usePeripheralTiles;
	public float moveTime = 0.25f;
	public bool canBeDragged = true;

	[SerializeField]
	protected bool mCanBeMoved = true;
	/// <summary>
	/// Stopping and restarting the same enumerator resumes Move where it paused instead of
	/// rerunning its first frame.
	/// </summary>
	public bool canBeMoved {
		get { return mCanBeMoved; }
		set {
			if (mCanBeMoved == value)
				return;

			mCanBeMoved = value;
			StopCoroutine(moveCoroutine);
			if (mCanBeMoved)
				StartCoroutine(moveCoroutine);
		}
	}

	public PiecesPanel panel;
	public virtual PieceTile tile { get { return targetTile; } }

	protected PieceTile mTargetTile;
	public virtual PieceTile targetTile {
		get { return mTargetTile; }
		set {
			mTargetTile = value;
			if (targetTile != null) {
				targetPosition = targetTile.transform.position;
			} else {
				targetPosition = transform.position;
			}
		}
	}
	protected Vector3 targetPosition;

	// to allow pseudo-chain displacement
	public bool canPush = true;
	protected MoveController pusher;
	protected MoveController mPushed;
	public virtual MoveController pushed {
		get { return mPushed; }
		protected set {
			mPushed = value;
		}
	}
	/// <summary>
	/// Walks the pusher chain back to its first link. A controller that pushes itself ends the
	/// walk, and two controllers pushing each other resolve to this one.
	/// </summary>
	public MoveController rootPusher {
		get {
			if (pusher == null || pusher == this)
				return pusher;
			if (this == pusher.pusher)
				return this;
			return pusher.rootPusher;
		}
	}

	protected bool mStillMoving;
	public virtual bool stillMoving {
		// Also reports moving while the controller on top is still moving, so TryToDisplace
		// refuses this one until the rider has settled.
		get { return mStillMoving || controllerOnTop != null && controllerOnTop.stillMoving; }
		protected set {
			// Listeners fire only on a real change; MarkAsStopped writes the field directly and
			// notifies nobody.
			if(mStillMoving == value)
				return;
			mStillMoving = value;
			if (moveListeners != null) {
				moveListeners (this, mStillMoving);
			}
			if (instanceMoveListeners != null) {
				instanceMoveListeners (this, mStillMoving);
			}
		}
	}

	protected System.Collections.IEnumerator moveCoroutine;

	protected bool mShouldSlide;
	public virtual bool shouldSlide {
		get { return mShouldSlide; }
		set { mShouldSlide = value; }
	}

	public bool canBeWalkedOver;

	public bool canHaveObjectsOnTop {
		get { return canBeWalkedOver && !isOnTheAir && !stillMoving; }
	}
	protected bool mIsOnTheAir;
	public bool isOnTheAir {
		get { return mIsOnTheAir; }
		set {
			mIsOnTheAir = value;
			if (value) {
				stillMoving = true;
			}
		}
	}
	[HideInInspector]
	public MoveController controllerOnTop;

	protected virtual void Awake() {
		moveCoroutine = Move ();
		targetPosition = transform.position;
		if (canBeMoved) {
			StartCoroutine (moveCoroutine);
		}
	}

	protected virtual void OnDestroy() {
		stillMoving = false;
		if (destructionListeners != null) {
			destructionListeners (this);
		}
		StopCoroutine(moveCoroutine);
	}

	public virtual bool Displace(Vector3 delta, MoveController pusher_ = null) {
		int x = 0;
		int y = 0;
		// Keeps only the dominant horizontal axis, and ties go to z. For example, delta (0.3, 0,
		// -0.8) becomes x = 0, y = -1.
		if (Mathf.Abs (delta.x) > Mathf.Abs (delta.z)) {
			x = delta.x < 0 ? -1 : (delta.x > 0 ? 1 : 0);
		} else {
			y = delta.z < 0 ? -1 : (delta.z > 0 ? 1 : 0);
		}

		return TryToDisplace (x, y, pusher_);
	}

	protected virtual bool TryToDisplace(int x, int y, MoveController pusher_) {
		// remove dependency on last pushed controller
		pushed = null;

		// Because pushed was cleared first, a failed attempt leaves no stale link. A controller
		// still travelling or locked refuses outright.
		if (stillMoving || !canBeMoved) {
			return false;
		}

		PieceTile validTile = panel.GetTileFromPosition (tile, x, y);
		if (validTile == null)
			return false;

		// handle chained displacements
		MoveController moveController = panel.ControllerAt (validTile);
		bool valid = false;
		if (moveController == null || moveController == this){
			valid = TileIsValidToGo (validTile);
		}
		else if(canPush) {
			// Recursively asks the occupant to move the same way with this as its pusher, so a row
			// of pieces moves together or not at all.
			valid = moveController.TryToDisplace (x, y, this);
			if (!valid) {
				// this can be valid if one of the tiles behind pinches with this controller
				MoveController outPusher = pusher;
				// pusher is swapped to the prospective pusher only so rootPusher and Pinched see
				// the chain as it would be, and it is restored right after.
				pusher = pusher_;
				MoveController root = rootPusher;
				if(root != this && root != pusher_ && Pinched(pusher_)) {
					valid = true;
				}
				pusher = outPusher;
			}
		}

        // Assigning targetTile also refreshes targetPosition, which is what the Move coroutine
        // steers toward.
        if (valid) { 
			targetTile = validTile;
			stillMoving = true;
			pusher = pusher_;
			pushed = moveController;
		}
		return valid;
	}

	protected virtual bool Pinched(MoveController otherController) {
		return false;
	}

	public virtual void Slide(Vector3 delta, MoveController pusher_ = null) {
		// shouldSlide stays true only while each step succeeds. OnTargetReached repeats the step
		// on arrival, so the piece keeps going until it is blocked.
		shouldSlide = Displace (delta, pusher_);
	}

	public virtual void MarkAsStopped() {
		mStillMoving = false;
	}
		
	public virtual void ObjectFellOnTop(Transform objectFalling) {
		Piece piece = transform.GetComponent<Piece> ();
		// if this is a collider (like a wall for instance), no need to do anything
		if (piece != null) {
			piece.DestroyWithCollision (objectFalling);
		}
	}

	protected virtual bool TileIsValidToGo(PieceTile tile_) {
		return tile_ != null && tile_.availableForPieces;
	}

	/// <summary>
	/// Claims the tile and announces movement to listeners without setting the moving flag.
	/// </summary>
	public void ReserveTile(PieceTile tile_) {
		targetTile = tile_;
		if (moveListeners != null) {
			moveListeners (this, true);
		}
		if (instanceMoveListeners != null) {
			instanceMoveListeners (this, true);
		}
	}

	// allows stop() and resume() control
	public void Stop() {
		StopCoroutine (moveCoroutine);
		stillMoving = false;
	}
	public void Resume() {
		StopCoroutine (moveCoroutine);
		StartCoroutine (moveCoroutine);
	}

	// since interaction with pieces should not be physical, lerp positions
	protected System.Collections.IEnumerator Move() {
		yield return null;

		// Speed is 1 / moveTime units per second, so with 0.25 a distance of 1 takes 0.25 s. The
		// threshold is compared to squared distances, so 0.01 means 0.1 units.
		float invMoveTime = 1f / moveTime;
		float distanceThreshold = 0.01f;
		Vector3 vectorToControllerOnTop = Vector3.zero;
		while (true) {
			if (!canBeMoved)
				yield break;

			if (isOnTheAir) {
				yield return null;
				continue;
			}
			
			Vector3 directionToMove = targetPosition - transform.position;
			stillMoving = Vector3.SqrMagnitude (directionToMove) > distanceThreshold;
			if (stillMoving) {
				// get vector to controller on top
				if (controllerOnTop != null) {
					// The horizontal offset is taken before this step so the rider keeps the same
					// relative place after it.
					vectorToControllerOnTop = transform.position - controllerOnTop.transform.position;
					vectorToControllerOnTop.y = 0f;
				}

				// move closer to the target
				transform.position = Vector3.MoveTowards (transform.position, targetPosition, Time.deltaTime * invMoveTime);

				bool needsToMove = Vector3.SqrMagnitude (transform.position - targetPosition) > distanceThreshold;
				if (!needsToMove) {
					OnTargetReached (directionToMove, targetPosition);
				}

				// if has a controller on top and it's not moving, need to move it
				if (controllerOnTop != null && !controllerOnTop.stillMoving) {
					// update its position to stick with this object
					Vector3 onTopPosition = transform.position + vectorToControllerOnTop;
					onTopPosition.y = controllerOnTop.transform.position.y;
					controllerOnTop.transform.position = onTopPosition;
					// Setting the rider's targetPosition to where it was placed keeps its own Move
					// coroutine from pulling it back.
					controllerOnTop.targetPosition = onTopPosition;

					// and set it internally as moving
					controllerOnTop.stillMoving = stillMoving;
				}
			} else {
				OnTargetReached (directionToMove, targetPosition);
			}

			yield return null;
		}
	}

	protected virtual void OnTargetReached(Vector3 directionToMove, Vector3 targetPosition) {
		// make sure it's exactly at the tile
		transform.position = targetPosition;
		// The snap above removes the leftover below the threshold. Clearing stillMoving before the
		// slide retry lets TryToDisplace accept the next step.
		stillMoving = false;

		// try to slide again
		if (shouldSlide) {
			shouldSlide = Displace (directionToMove, pusher);
		}
	}

	/// <summary>
	/// Pushes this controller one tile from its current targetTile, with x taking priority: (1, -1)
	/// is treated as (1, 0). A zero direction counts as success. The move fails if the tile is
	/// missing, the same, unavailable, or held by a controller that itself refuses. On success only
	/// targetTile changes, and Move carries the transform there.
	/// </summary>
	public virtual bool RejectedTo(int x, int y) {
		if (x == 0 && y == 0) {
			return true;
		}

		// make sure only one axis is specified
		if (x != 0) {
			y = 0;
		} else if (y != 0) {
			x = 0;
		}

		PieceTile validTile = panel.GetTileFromPosition (targetTile, x, y);

		// if can't move to that position, validation fails
		if (validTile == null || validTile == targetTile || !TileIsValidToGo (validTile)) {
			return false;
		}

		// if it's not a null move controller nor it's this object, can't receive the collision
		MoveController controller = panel.ControllerAt (validTile);
		if (controller != null && controller != this && !controller.RejectedTo (x, y)) {
			return false;
		}

		// if got here, assume as valid
		targetTile = validTile;

		return true;
	}
}
