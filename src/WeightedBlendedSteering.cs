/*
 * Blends several steering algorithms by summing each one's output scaled by its weight, for both
 * 3D and 2D agents.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WeightedBlendedSteering : ISteeringAlgorithm {
	[Serializable]
	public struct SteeringAndWeight {
		public ISteeringAlgorithm algorithm;
		public float weight;
	}
	public List<SteeringAndWeight> algorithms = new List<SteeringAndWeight>();
	
	public override Vector3 LinearSteering (SteeringAgent agent)
	{
		Vector3 steering = Vector3.zero;
		
		if(algorithms.Count>0) {
			for(int i=0; i<algorithms.Count; ++i) {
				SteeringAndWeight sw = algorithms[i];
				// Skipping itself stops the blend from recursing without end if it is listed among
				// its own inputs.
				if(sw.algorithm == this) continue;
				
				// Weights are not normalized: two entries of weight 1 that each return length 5 in
				// the same direction sum to 10, and the agent later clamps that to
				// maxAcceleration.
				steering += sw.algorithm.LinearSteering(agent) * sw.weight;
			}
		}
		
		return steering;
	}
	
	public override Vector2 LinearSteering2D (SteeringAgent2D agent)
	{
		Vector2 steering = Vector2.zero;
		
		if(algorithms.Count>0) {
			for(int i=0; i<algorithms.Count; ++i) {
				SteeringAndWeight sw = algorithms[i];
				if(sw.algorithm == this) continue;
				
				steering += sw.algorithm.LinearSteering2D(agent) * sw.weight;
			}
		}
		
		return steering;
	}
}
