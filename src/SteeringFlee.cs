/*
 * Returns full acceleration pointing away from target, measured from this component's own
 * transform rather than the agent's.
 */
using UnityEngine;

public class SteeringFlee : ISteeringAlgorithm {
	public Transform target;
	
	public override Vector3 LinearSteering (SteeringAgent agent)
	{
		if(target == null)
			return Vector3.zero;
		
		Vector3 dir = (transform.position - target.position);
		dir.Normalize();
		
		if(agent!=null)
			dir *= agent.maxAcceleration;
		
		return dir;
	}
}
