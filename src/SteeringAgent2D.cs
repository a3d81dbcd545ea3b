/*
 * Agent for the XY plane: it asks algorithms for 2D steering, drops z, and faces left or right by
 * setting the Y rotation from the sign of horizontal velocity.
 */
using UnityEngine;

public class SteeringAgent2D : SteeringAgent {	
	protected override Vector3 GetMovement ()
	{
		if(steeringAlgorithm == null)
			return Vector3.zero;
		
		Vector3 steering = steeringAlgorithm.LinearSteering2D(this);
		steering.z = 0;
		return steering;
	}
	
	protected override void FaceDirection ()
	{
		Vector3 eulerAngles = transform.eulerAngles;
		
		// Zero horizontal velocity keeps the current facing.
		if(velocity.x > 0) {
			eulerAngles.y = 180;
		} else if(velocity.x < 0) {
			eulerAngles.y = 0;
		}
		
		transform.eulerAngles = eulerAngles;
	}
}
