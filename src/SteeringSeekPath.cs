/*
 * Follows a list of waypoints, using the seek algorithm for intermediate points and the arrive
 * algorithm for the last one. Assigning path chooses the first target and active algorithm. Each
 * LinearSteering call steers toward that target until it is within threshold, then takes the next
 * point from the front of the list. When the list is empty, the agent's velocity is cleared and
 * hasArrived stops further steering.
 */
using UnityEngine;
using System.Collections.Generic;

public class SteeringSeekPath : ISteeringAlgorithm {
	public SteeringSeek seekAlgorithm;
	public SteeringArrive arriveAlgorithm;
	public SteeringSeek activeAlgorithm;
	
	protected List<Vector3> mPath;
	public List<Vector3> path {
		get {
			return mPath;
		}
		// The assigned list is held by reference and consumed in place by LinearSteering.
		set {
			mPath = value;
			hasArrived = true;
			
			//refresh the algorithm
			//State procedure obliges you to make the path at the right time
			Vector3 start = transform.position;
			// A null or empty path leaves hasArrived true, so steering stays zero.
			if(mPath!=null && mPath.Count>0) {
				start = path[0];
				hasArrived = false;
			}
			
			if(mPath!=null && mPath.Count>1) {
				if(seekAlgorithm!=null) {
					seekAlgorithm.targetPos = start;
					activeAlgorithm = seekAlgorithm;
				}
			} else if(mPath!=null && mPath.Count == 1) {
				 if(arriveAlgorithm!=null) {
					arriveAlgorithm.targetPos = start;
					activeAlgorithm = arriveAlgorithm;
				}
			}
		}
	}
	
	public float threshold = 0.1f;
	protected float sqrThreshold = 0.01f;
	
	public bool hasArrived = true;
	
	public override Vector3 LinearSteering(SteeringAgent agent) {
		// Until a path is assigned, activeAlgorithm may be unset, so this early return must come
		// first.
		if(hasArrived) {
			return Vector3.zero;
		}
		
		// get the square range from the target	
		float currentThresholdSqr = (agent.transform.position - activeAlgorithm.targetPos).sqrMagnitude;
		
		// if we are not there yet, keep steering to the current target
		if (currentThresholdSqr > threshold*threshold) 
			return activeAlgorithm.LinearSteering(agent);

		// Example: for path [A, B], seek first targets A; on reaching A it targets A again and
		// removes it, leaving [B]; the next call hands B to arrive and empties the list; reaching
		// B then ends the path.
		if(path.Count>1) {
			// if there are more points on the path, aim for the next one
			activeAlgorithm = seekAlgorithm;
			seekAlgorithm.targetPos = path[0];
			path.RemoveAt(0);
			return seekAlgorithm.LinearSteering(agent);
		} else if(path.Count == 1) {
			// if we are at the end of the path, aim for the final destination
			activeAlgorithm = arriveAlgorithm;
			arriveAlgorithm.targetPos = path[0];
			path.RemoveAt(0);
			
			return arriveAlgorithm.LinearSteering(agent);
		} 
		
		//no points on the path
		activeAlgorithm = arriveAlgorithm;
		// Clearing velocity directly stops the agent at once instead of leaving it to coast.
		agent.velocity = Vector3.zero;
		seekAlgorithm.targetPos = agent.transform.position;
		hasArrived = true;

		return Vector3.zero;
	}
}
