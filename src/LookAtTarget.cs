/*
 * Turns its object (a camera following the gyrocopter, for instance) smoothly towards target,
 * closing the gap by speed times the frame time each frame.
 */
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
	public Transform target;
	public float speed = 1f;

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}

		Vector3 direction = target.position - transform.position;
		if (direction.sqrMagnitude > 0.0001f)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), speed * Time.deltaTime);
		}
	}
}
