/*
 * Runs a combo for a piece that also throws effects: particles and a firework spawn at the piece's
 * position, and the firework, if it has a Firework component, is sent to the linked gyrocopter.
 * The combo animation then runs as in the base class.
 */
using UnityEngine;

public class FireworksPiece : Piece
{
	public GameObject fireworkPrefab;
	public GameObject particlesPrefab;
	public Gyrocopter gyrocopter;

	//---------------------------------------------------------------------

	public override void PerformCombo( int score ) {
		canMakeCombo = false;
		performingCombo = true;

		if ( particlesPrefab != null ) {
			GameObject particles = GameObjectUtils.Instantiate( particlesPrefab );
			particles.transform.position = transform.position;
		}
		if ( fireworkPrefab != null ) {
			GameObject firework = GameObjectUtils.Instantiate( fireworkPrefab );
			firework.transform.position = transform.position;
			Firework item = firework.GetComponent<Firework>();
			if ( item != null ) {
				item.GoToGyrocopter( gyrocopter );
			}
		}

		if ( pieceTypeAnimator != null ) {
			pieceTypeAnimator.SetTrigger( hashed_TR_Combo );
			// Maps the score to 0..1 for the animator: a score of 1 gives 0, 2 gives 0.33, and 4
			// or more gives 1.
			float comboFactor = Mathf.Min( 1.0f, (score-1.0f)/3.0f );
			pieceTypeAnimator.SetFloat( hashed_F_ComboScore, comboFactor );
			moveController.canBeMoved = false;
			moveController.canBeWalkedOver = false;
			if ( animator != null ) {
				animator.SetTrigger( hashed_TR_Combo );
			} else {
				StartCoroutine( DeferredDestroy( 1.2f ) );
			}
		} else {
			SoftDestruction();
			Destroy( gameObject );
		}
	}
}
