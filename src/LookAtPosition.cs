/*
 * Turns its object, about the vertical axis only, to face targetTransform while one is set, and
 * otherwise the last target position given. The way to a target position is taken when it is
 * given, so an object walking to that point keeps facing that way after passing it. With neither
 * set it leaves the rotation alone.
 */
using UnityEngine;

public class LookAtPosition : MonoBehaviour
{
	public Transform targetTransform;

	protected Vector3 mTarget;
	protected Vector3 targetDirection;
	public Vector3 target
	{
		get { return mTarget; }
		set
		{
			mTarget = value;
			targetDirection = mTarget - transform.position;
		}
	}

	void LateUpdate()
	{
		Vector3 direction = targetTransform != null ? targetTransform.position - transform.position : targetDirection;
		direction.y = 0;
		if (direction.sqrMagnitude > 0.0001f)
		{
			transform.rotation = Quaternion.LookRotation(direction);
		}
	}
}
