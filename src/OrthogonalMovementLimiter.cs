/*
 * Limits a movement vector to one horizontal axis when useOneAxisOnly is set, keeping whichever of
 * x or z has the larger magnitude.
 */
using UnityEngine;

public class OrthogonalMovementLimiter : MonoBehaviour {
	public bool useOneAxisOnly;
	
	public Vector3 FilterMovement(SteeringAgent agent, Vector3 increment) {		
		Vector3 filteredIncrement = FilterMovement(agent.transform.position, increment);
		// Filtering yields zero only for a zero increment, and in that case the agent's velocity
		// is cleared as well.
		if(filteredIncrement == Vector3.zero)
			agent.velocity = Vector3.zero;
		
		return filteredIncrement;
	}
	
	public Vector3 FilterMovement(Vector3 position, Vector3 movement) {
		if(movement == Vector3.zero)
			return movement;
		
		Vector3 fMovement = movement;
		
		if(useOneAxisOnly) {
			// Ties keep z, so (3, 0, 3) becomes (0, 0, 3); y always passes through unchanged.
			if(Mathf.Abs(movement.x) > Mathf.Abs(movement.z)) {
				//move on the angle
				fMovement.z = 0;
			} else {
				//move on the depth
				fMovement.x = 0;
			}
		}
		
		return fMovement;
	}
}
