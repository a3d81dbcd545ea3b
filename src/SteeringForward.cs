/*
 * Accelerates at full strength along the agent's forward axis in 3D, or along its right axis for
 * 2D agents.
 */
using UnityEngine;

public class SteeringForward : ISteeringAlgorithm {	
	public override Vector3 LinearSteering (SteeringAgent agent)
	{
		return agent.transform.forward*agent.maxAcceleration;
	}
	
	public override Vector2 LinearSteering2D (SteeringAgent2D agent)
	{
		return agent.transform.right*agent.maxAcceleration;
	}
}
