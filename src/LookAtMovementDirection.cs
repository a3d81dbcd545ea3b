/*
 * Turns its object smoothly to face the way it has moved since the last frame, whatever moves it.
 * Standing still keeps the rotation it has.
 */
using UnityEngine;

public class LookAtMovementDirection : MonoBehaviour
{
	public float speed = 5f;

	protected Vector3 lastPosition;

	void OnEnable()
	{
		lastPosition = transform.position;
	}

	void LateUpdate()
	{
		Vector3 movement = transform.position - lastPosition;
		lastPosition = transform.position;
		if (movement.sqrMagnitude > 0.000001f)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(movement), speed * Time.deltaTime);
		}
	}
}
