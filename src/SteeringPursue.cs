/*
 * Seeks the point where pursueTarget will be, projecting its velocity over the time the agent
 * needs to close the gap at its current speed, capped at maxPredictionTime.
 */
using UnityEngine;

public class SteeringPursue : SteeringSeek {	
	public SteeringAgent pursueTarget;
	public float maxPredictionTime = 4;
	
	public override Vector3 LinearSteering(SteeringAgent agent) {
		targetPos = pursueTarget.transform.position;
		
		var distance = (pursueTarget.transform.position - transform.position).magnitude;
		var speed = agent.velocity.magnitude;
		// Example: distance 20 and maxPredictionTime 4 give a threshold of 5; at speed 2 the full
		// 4 seconds is projected, and at speed 10 only 2.
		if (speed < distance/maxPredictionTime) {
			targetPos += pursueTarget.velocity * maxPredictionTime;
		}
		else {
			targetPos += pursueTarget.velocity * distance/speed;
		}
		return base.LinearSteering(agent);
	}
}
