/*
 * Every frame gives this object the main camera's orientation, so it faces the screen like a
 * billboard.
 */
using UnityEngine;

public class UILookAtCamera : MonoBehaviour
{	
	void LateUpdate()
	{
		transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward,
			Camera.main.transform.rotation * Vector3.up);
	}
}
