/*
 * Moves a GameObject by integrating its steering algorithm's acceleration in a per-frame
 * coroutine. Each pass clamps the acceleration to maxAcceleration, adds it to velocity scaled by
 * frame time, optionally flattens Y, caps the speed at maxSpeed, translates, and may turn toward
 * the movement direction. The loop runs only while isStopped is false, so the agent stays still
 * until Play clears it and restarts the coroutine; Stop sets it and zeroes velocity.
 */
using UnityEngine;
using System.Collections;

public class SteeringAgent : MonoBehaviour {
	public float maxSpeed = 5;
	public float maxAcceleration = 5;
	[HideInInspector]
	public Vector3 velocity;
	public ISteeringAlgorithm steeringAlgorithm;
	public bool useY = false; //ignore Y axis
	
	protected bool mIsStopped = true;
	public virtual bool isStopped { 
		get {
			return mIsStopped;
		}
		protected set {
			if(mIsStopped == value) return;
			mIsStopped = value;
		}
	}
	
	public bool faceMovementDirection = true;
	public float facingSpeed = 3;
	
	protected bool running = false;

	void OnEnable() {
		StartCoroutine(Move());
	}
	
	void OnDisable() {
		running = false;
		StopAllCoroutines();
	}
	
	protected virtual IEnumerator Move() {
		// The running flag keeps Play from starting a second loop while one is active, which would
		// apply velocity twice per frame.
		if(running) yield break;
		
		running = true;
		
		while(!isStopped) {
			float time = Time.deltaTime;
			Vector3 increment = GetMovement();
			
			if(increment != Vector3.zero) {
				float magnitude = increment.magnitude;
				increment = increment.normalized * magnitude;
				
				// Example: with maxAcceleration 5, a steering of length 8 is clamped to 5 and adds
				// 0.1 to velocity in a 0.02 s frame.
				if(magnitude>maxAcceleration) {
					increment = increment.normalized * maxAcceleration;
				}
				
				velocity += increment * time;
				
				if(!useY)
					velocity.y = 0;
				
				// Comparing squared values avoids a square root; with maxSpeed 5, any velocity
				// whose squared length is over 25 is rescaled to length 5.
				if(velocity.sqrMagnitude>maxSpeed*maxSpeed) {
					velocity.Normalize();
					velocity *= maxSpeed;
				}
			}
			
			//apply velocity
			transform.Translate(velocity * time, Space.World);
			
			//orientation
			if(faceMovementDirection && velocity != Vector3.zero) {
				FaceDirection();
			}
			
			yield return null;
		}
		
		running = false;
	}
			
	protected virtual Vector3 GetMovement() {
		if(steeringAlgorithm == null)
			return Vector3.zero;
		
		return steeringAlgorithm.LinearSteering(this);
	}
	
	protected virtual void FaceDirection() {
		Vector3 orientation = velocity.normalized;
		Vector3 angle = Quaternion.LookRotation(orientation).eulerAngles;
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(angle), Time.deltaTime*facingSpeed);
	}
	
	public void Stop() {
		isStopped = true;
		velocity = Vector3.zero;
	}
	
	public void Play() {
		isStopped = false;
		StartCoroutine(Move());
	}
}
