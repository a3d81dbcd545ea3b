/*
 * Hands the configured steering algorithm to the agent and starts it; does nothing if either is
 * missing.
 */
using UnityEngine;

public class ActionAdapterSteeringBehaviour : IAction {
	
	public ISteeringAlgorithm steeringAlgorithm;
	
	public SteeringAgent agent;
	
	public override void Act(){
		if(agent == null || steeringAlgorithm == null)
			return;
		if(agent != null){
			agent.steeringAlgorithm = steeringAlgorithm;
			agent.Play();
		}
	}

}
