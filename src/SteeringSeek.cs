/*
 * Returns full acceleration straight toward a point, read from target each call when target is set
 * and from targetPos otherwise, and records the distance for subclasses. Inside radius it returns
 * zero and calls callOnArrive on every such call.
 */
using UnityEngine;
using System;

public class SteeringSeek : ISteeringAlgorithm {
	public Transform target;
	public float radius = 0;
	public Vector3 targetPos;
	protected float mDistanceToTarget;
	public Action callOnArrive;
	
	public float distanceToTarget {
		get {
			return mDistanceToTarget;
		}
		protected set {
			mDistanceToTarget = value;
		}
	}
	
	public override Vector3 LinearSteering(SteeringAgent agent) {
		if(target != null) {
			targetPos = target.transform.position;	
		}
	
		Vector3 direction = targetPos - agent.transform.position;
		
		// At the exact point this returns before distanceToTarget updates, so the previous
		// distance remains.
		if(direction == Vector3.zero)
			return direction;
		
		distanceToTarget = direction.magnitude;
		// With the default radius of 0 this branch never runs.
		if(distanceToTarget<radius) {
			if(callOnArrive!=null)
				callOnArrive();
			
			return Vector3.zero;
		}
	
		direction.Normalize();

		if(agent!=null)
			direction *= agent.maxAcceleration;

		return direction;
	}
	
	public override Vector2 LinearSteering2D (SteeringAgent2D agent)
	{
		return LinearSteering(agent);
	}
}
