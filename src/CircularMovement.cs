/*
 * Offsets the transform each frame by sine and cosine waves of time since level load, one wave per
 * axis.
 */
using UnityEngine;

public class CircularMovement : MonoBehaviour {

	public Vector3 speed = Vector3.one;
	public Vector3 amplitude = Vector3.one;

	// Update is called once per frame
	void Update () {
        Vector3 movement = Vector3.Scale(new Vector3(Mathf.Sin(Time.timeSinceLevelLoad * speed.x), Mathf.Cos(Time.timeSinceLevelLoad * speed.y), Mathf.Cos(Time.timeSinceLevelLoad * speed.z)), amplitude);
        // The offset is a velocity scaled by frame time, so the path swings amplitude / speed either
        // way on each axis whatever the frame rate.
        transform.position += movement * Time.deltaTime;
	}
}
