/*
 * Plays a slash across a target: it moves along direction from 1.5 offsets before the target to
 * one offset past it while fading, faces the travel direction, and calls back once both tweens
 * end.
 */
using UnityEngine;
using System.Collections;

public class SlashEffect : MonoBehaviour 
{
	public TweenAlpha alphaTween;
	public TweenPosition positionTween;

	public float movementFactor = 2;

	public void SlashOverObject( GameObject target, Vector3 direction, System.Action<SlashEffect> callOnEnd )
	{
		gameObject.SetActive(true);

		Vector3 offset = direction * movementFactor;
		Vector3 position = target.transform.position;

		positionTween.from = position - ( offset * 1.5f );
		positionTween.to = position + ( offset );

		positionTween.ResetToBeginning();
		alphaTween.ResetToBeginning();

		transform.LookAt( transform.position + offset );

		positionTween.PlayForward();
		alphaTween.PlayForward();

		// Waits for the longer of the two tweens including delays, e.g. 0.4 plus 0.1 against 0.3
		// gives 0.5 seconds.
		StartCoroutine( CallAfterSeconds( Mathf.Max( positionTween.duration + positionTween.delay , alphaTween.duration + alphaTween.delay), callOnEnd ) );
	}

	IEnumerator CallAfterSeconds( float seconds , System.Action<SlashEffect> callOnEnd )
	{
		yield return new WaitForSeconds( seconds );

		if( callOnEnd != null )
			callOnEnd( this );
	}
}
