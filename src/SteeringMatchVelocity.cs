/*
 * Returns the acceleration that would bring the agent's velocity to the target's within
 * timeToTarget, clamped to maxAcceleration; for example, a gap of 1 over 0.5 s gives 2.
 */
using UnityEngine;

public class SteeringMatchVelocity : ISteeringAlgorithm {
	public SteeringAgent target;
	public float timeToTarget = 0.5f;
	protected float sqrMaxAcceleration;
	
	public override Vector3 LinearSteering(SteeringAgent agent) {
		if(agent == null || target == null)
			return Vector3.zero;
		
		Vector3 direction = target.velocity - agent.velocity;
		direction /= timeToTarget;
		
		if(direction.magnitude>agent.maxAcceleration) {
			direction.Normalize();
			direction *= agent.maxAcceleration;
		}

		return direction;
	}
}
