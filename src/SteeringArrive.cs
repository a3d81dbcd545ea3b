/*
 * Seek that slows down near the target: it turns the seek direction into a desired velocity and
 * returns the acceleration that reaches it within timeToTarget.
 */
using UnityEngine;

public class SteeringArrive : SteeringSeek {
	public float slowDownRadius = 10;
	public float timeToTarget = 0.5f;
	
	public override Vector3 LinearSteering (SteeringAgent agent)
	{
		// Dividing by maxAcceleration turns seek's scaled output back into a unit vector, and seek
		// has also just updated distanceToTarget.
		Vector3 direction = base.LinearSteering(agent)/agent.maxAcceleration;
	
		if(direction == Vector3.zero) 
			return direction;
		
		//rescale
		direction *= agent.maxSpeed * Mathf.Min(1, distanceToTarget/slowDownRadius);
		
		//acceleration adjustement for time
		direction -= agent.velocity;
		// Example: maxSpeed 5, distance 4 and radius 10 give a desired speed of 2; from rest over
		// 0.5 s that asks for 4, within a limit of 5.
		direction /= timeToTarget;
		
		if(direction.magnitude>agent.maxAcceleration) {
			direction.Normalize();
			direction *= agent.maxAcceleration;
		}

		return direction;
	}
}
