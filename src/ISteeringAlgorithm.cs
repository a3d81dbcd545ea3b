/*
 * Base for steering algorithms, which return an acceleration that the agent clamps and integrates
 * into its velocity; every default returns zero.
 */
using UnityEngine;

public class ISteeringAlgorithm : MonoBehaviour {
	public virtual Vector3 LinearSteering(SteeringAgent agent) {
		return Vector3.zero;
	}
	
	public virtual Vector2 LinearSteering2D(SteeringAgent2D agent) {
		return Vector2.zero;
	}
	
	public virtual Vector3 getAngularSteering(SteeringAgent agent) {
		//not implemented
		return Vector3.zero;
	}
}
