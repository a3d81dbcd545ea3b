/*
 * Gives a sine-wave acceleration along up, peaking at maxAcceleration times amplitude; with rate 2
 * the period is about 3.14 seconds.
 */
using UnityEngine;

public class SteeringOscillate : ISteeringAlgorithm {
	public float amplitude = 0.5f;
	public float rate = 2;
	public bool useLocalUp = true;
	
	public override Vector3 LinearSteering(SteeringAgent agent) {
		return  useLocalUp ? agent.transform.up * agent.maxAcceleration * amplitude * Mathf.Sin(Time.time * rate) :
							  Vector3.up * agent.maxAcceleration * amplitude * Mathf.Sin(Time.time * rate);
	}
	
	public override Vector2 LinearSteering2D (SteeringAgent2D agent)
	{
		// The 2D result reuses the 3D one, with z dropped by the conversion.
		return LinearSteering(agent);
	}
}
