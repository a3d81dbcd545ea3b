using UnityEngine;

public class SteeringRandomMovement : ISteeringAlgorithm {
	public float amplitude = 0.5f;
	
	public override Vector3 LinearSteering(SteeringAgent agent) {
		return Random.insideUnitSphere * amplitude;
	}
	
	public override Vector2 LinearSteering2D (SteeringAgent2D agent)
	{
		return Random.insideUnitCircle * amplitude;
	}
}
