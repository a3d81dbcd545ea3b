using UnityEngine;

public class RotateContinuosly : MonoBehaviour
{	
	public float speed = 1;
	public bool localY = true;

	// Update is called once per frame
	void Update ()
	{
		transform.Rotate(localY ? transform.up : Vector3.up, speed * Time.deltaTime, Space.World);
	}
}
