/*
 * Forces the object's x Euler angle to -15 degrees every frame, leaving y and z unchanged.
 */
using UnityEngine;

public class TiltConstant : MonoBehaviour 
{
	public Vector3 target;
	public Vector3 eulerA;
	public float current;

	public float angle = 30;

	void Update () 
	{
		Vector3 local = transform.eulerAngles;
		local.x = -15;
		transform.eulerAngles = local;
	}
}
