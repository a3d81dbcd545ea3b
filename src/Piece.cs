/*
 * Base behaviour for a board piece defined by a type and an item. Changing either property asks
 * PieceAppearanceManager to rebuild the look, and Start forces that once. Two pieces combo on a
 * matching type and/or item, checked from both sides so that a subclass can add matches.
 * HardDestruction runs SoftDestruction, which notifies destroyListeners and frees the tile, then
 * removes the object.
 */
using UnityEngine;
using System.Collections;

public class Piece : MonoBehaviour
{
	[System.Serializable]
	public enum PieceType {
		Water,
		Brick,
		Stone,
		Wood,
		Sand,
		Grass,
		Gem,
		Last,
		None,
		Fireworks,
		MolemanDebris,
		Metallic,
		Magic,
		Fire,
		Titan,
		Mirror,
	};

	[System.Serializable]
	public enum PieceItem {
		Shovel,
		PickAxe,
		Mallet,
		Anvil,
		Saw,
		Ladder,
		Cube,
		Last,
		None,
	}

	/// <summary>
	/// Used as bit flags: All is 3, with both Type and Item set, and matches are merged with
	/// bitwise or.
	/// </summary>
	public enum ComboResult {
		None = 0,
		Type = 1,
		Item = 2,
		All = Type | Item
	}

	protected MoveController moveController;
	public Animator animator;
	public Animator pieceTypeAnimator;
	public Transform itemParent;
	public Transform pieceParent;
	protected bool mPerformingCombo;

	public static int hashed_TR_Combo = Animator.StringToHash("TR_Combo");
	public static int hashed_F_ComboScore = Animator.StringToHash("F_ComboScore");
	public static int hashed_TR_Destroyed = Animator.StringToHash("TR_Destroyed");

	public delegate void PieceEvent( Piece piece );
	public PieceEvent destroyListeners;

	/// <summary>
	/// Static, so one subscriber list covers all pieces; it is called at the end of each piece's
	/// Start.
	/// </summary>
	public static PieceEvent creationListeners;

	protected AudioSource audio;
	[SerializeField][HideInInspector]
	public AudioClip droppedClip;
	[SerializeField][HideInInspector]
	public AudioClip breakClip;

	[SerializeField][HideInInspector] protected PieceType mType = PieceType.None;
	[SerializeField][HideInInspector] protected PieceItem mItem = PieceItem.None;
	[SerializeField] protected bool mCanMakeCombo = true;

	//-----------------------------------------------------

	public PieceType type {
		get { return mType; }
		set {
			// An unchanged value returns before the appearance refresh, which is why Start clears
			// the stored value first.
			if ( mType == value ) {
				return;
			}
			mType = value;
			if ( PieceAppearanceManager.instance != null ) {
				GameObject pieceGO = PieceAppearanceManager.instance.UpdatePieceByType( this );
				if ( pieceGO != null ) {
					// The type animator is swapped for the one on the new look; a null look keeps
					// the old animator.
					pieceTypeAnimator = pieceGO.GetComponentInChildren<Animator>();
				}
			}
		}
	}
	public PieceItem item {
		get { return mItem; }
		set {
			if ( mItem == value ) {
				return;
			}
			mItem = value;
			if ( PieceAppearanceManager.instance != null ) {
				PieceAppearanceManager.instance.UpdatePieceByItem( this );
			}
		}
	}

	public PieceTile tile { get { return moveController.tile; } }

	public bool canMakeCombo {		
		get {
			if ( !mCanMakeCombo ) {
				return false;
			}
			if ( moveController != null ) {
				// A piece in the air, or one still moving with nothing on top of it, cannot combo
				// even when combos are enabled.
				if ( moveController.isOnTheAir || ( moveController.stillMoving && moveController.controllerOnTop == null ) ) {
					return false;
				}
			}
			return true;
		}
		set {
			mCanMakeCombo = value;
		}
	}
	public bool performingCombo {
		get { return mPerformingCombo; }
		protected set { mPerformingCombo = value; }
	}

	//-----------------------------------------------------

	void Awake() {
		moveController = GetComponent<MoveController>();
		performingCombo = false;
		audio = GetComponent<AudioSource>();
	}

	protected virtual void Start() {
		// The setters skip an unchanged value: a part with no look yet is cleared first, so it gets one.
		PieceType startType = mType;
		PieceItem startItem = mItem;
		if ( pieceParent != null && pieceParent.childCount == 0 ) {
			mType = PieceType.None;
		}
		if ( itemParent != null && itemParent.childCount == 0 ) {
			mItem = PieceItem.None;
		}
		// Example: a Stone piece with an empty pieceParent first stores None, so assigning Stone
		// is a change and builds the look.
		type = startType;
		item = startItem;

		if ( creationListeners != null ) {
			creationListeners( this );
		}
	}

	public virtual ComboResult CheckComboWithPiece( Piece piece, ComboResult startingCombo = ComboResult.All ) {
		if ( !canMakeCombo || piece == null || !piece.canMakeCombo ) {
			return ComboResult.None;
		}
		if ( piece == this ) {
			return ComboResult.All;
		}
		return InternalCheckComboWithPiece( piece, startingCombo, true );
	}

	//-----------------------------------------------------

	protected virtual ComboResult InternalCheckComboWithPiece( Piece piece, ComboResult startingCombo = ComboResult.All, bool allowBounce = false ) {
		if ( startingCombo == ComboResult.None ) {
			return ComboResult.None;
		}
		ComboResult result = ComboResult.None;
		// Only flags present in startingCombo are tested. Example: Stone with Shovel against Stone
		// with Saw under All gives Type.
		if ( ( startingCombo & ComboResult.Item ) == ComboResult.Item && piece.item == item ) {
			result = result | ComboResult.Item;
		}
		if ( ( startingCombo & ComboResult.Type ) == ComboResult.Type && piece.type == type ) {
			result = result | ComboResult.Type;
		}
		if ( allowBounce ) {
			// One bounce only: the other piece runs its own check back with allowBounce false, so
			// an override there can add flags and the calls stop there.
			result = result | piece.InternalCheckComboWithPiece( this, startingCombo, false );
		}
		return result;
	}

	public virtual void PerformCombo( int score ) {
		canMakeCombo = false;
		performingCombo = true;
		if ( pieceTypeAnimator != null ) {
			pieceTypeAnimator.SetTrigger( hashed_TR_Combo );
			float comboFactor = Mathf.Min( 1.0f, (score-1.0f)/3.0f );
			pieceTypeAnimator.SetFloat( hashed_F_ComboScore, comboFactor );
			// This branch uses moveController without a null check and stops the piece from being
			// moved or walked over while the animation plays.
			moveController.canBeMoved = false;
			moveController.canBeWalkedOver = false;
			if ( animator != null ) {
				animator.SetTrigger( hashed_TR_Combo );
			} else {
				// With no main animator, removal is timed here: HardDestruction runs 1.2 seconds
				// later.
				StartCoroutine( DeferredDestroy( 1.2f ) );
			}
		} else {
			HardDestruction();
		}
	}

	public void SoftDestruction() {
		if ( destroyListeners != null ) {
			destroyListeners( this );
		}

		if ( moveController != null ) {
			// Releases the tile reservation but leaves the GameObject alive, so a caller that
			// keeps the object can use this alone.
			moveController.ReserveTile( null );
		}
	}
	public void HardDestruction() {
		SoftDestruction();
		Destroy( gameObject );
	}

	public void DestroyItem() {
		if ( itemParent == null ) {
			return;
		}
		// Destroy is deferred to the end of the frame, so childCount doesn't shrink while this
		// loop walks the children.
		for ( int i=0; i<itemParent.childCount; ++i ) {
			Destroy( itemParent.GetChild(i).gameObject );
		}
	}

	protected IEnumerator DeferredDestroy( float delay ) {
		yield return new WaitForSeconds( delay );
		HardDestruction();
	}

	public virtual void DestroyWithCollision( Transform transformThatCollided ) {
		OnPieceBroken();
		// With a type animator, only the destroyed trigger is set and the object is not removed
		// here.
		if ( pieceTypeAnimator != null ) {
			pieceTypeAnimator.SetTrigger( hashed_TR_Destroyed );
		} else {
			HardDestruction();
		}
	}

	/// <summary>
	/// Receives the OnObjectDropped message that ObjectDropper sends upwards when the piece lands.
	/// </summary>
	public void OnObjectDropped() {
		if ( audio != null ) {
			audio.PlayOneShotRandomized( droppedClip, 0.8f, 1.2f );
		}
	}
	public void OnPieceBroken() {
		if ( audio != null ) {
			audio.PlayOneShotRandomized( breakClip, 0.8f, 1.2f );
		}
	}
}
