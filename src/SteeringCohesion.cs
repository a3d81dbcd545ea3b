/*
 * Steers toward the average position of the remaining targets and returns a unit direction;
 * destroyed targets are pruned on every call.
 */
using UnityEngine;
using System.Collections.Generic;

public class SteeringCohesion : ISteeringAlgorithm {
	public List<GameObject> targets = new List<GameObject>();
	
	public override Vector3 LinearSteering(SteeringAgent agent) {
		//remove the targets that have left the game
		targets.RemoveAll(o=> o == null);
		
		Vector3 targetsCenter = new Vector3();

		for(int i=0; i<targets.Count; ++i) {
			targetsCenter += targets[i].transform.position;
		}
		
		targetsCenter /= (float)targets.Count;
		
		// Only the direction is kept, so the result has length 1 whatever the agent's
		// maxAcceleration.
		targetsCenter -= agent.transform.position;
		targetsCenter.Normalize();
		
		return targetsCenter;
	}
}
