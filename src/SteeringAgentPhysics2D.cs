/*
 * Pushes a Rigidbody2D with AddForce instead of translating, running its loop after each physics
 * step. Setting isStopped stops that loop; Play starts a single one.
 */
using UnityEngine;
using System.Collections;

public class SteeringAgentPhysics2D : SteeringAgent {
	public override bool isStopped {
		get {
			return mIsStopped;
		}
		protected set {
			// Unlike the base setter, this one acts even when the value does not change.
			mIsStopped = value;
			StopAllCoroutines();
		}
	}
	
	protected override IEnumerator Move() {
		while(!isStopped) {
			Vector3 increment = GetMovement();
			
			if(increment != Vector3.zero) {
				// Velocity is built exactly as in the base agent but with the fixed time step, and
				// the capped velocity itself is passed to AddForce as the force each step.
				if(increment.magnitude > maxAcceleration) {
					increment = increment.normalized * maxAcceleration;
				}
				
				float time = Time.fixedDeltaTime;
				velocity += increment * time;
				
				if(!useY)
					velocity.y = 0;
				
				if(velocity.sqrMagnitude > maxSpeed*maxSpeed) {
					velocity.Normalize();
					velocity *= maxSpeed;
				}
				
				//physics
				GetComponent<Rigidbody2D>().AddForce(velocity);
			}
			
			yield return new WaitForFixedUpdate();
		}
	}
}
