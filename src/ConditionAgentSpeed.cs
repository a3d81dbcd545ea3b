/*
 * Reports whether something moves faster than threshold. It reads either the agent's velocity or
 * this transform's movement measured between frames. Update does the measuring and runs only when
 * useRealMovement enables the component.
 */
using UnityEngine;

public class ConditionAgentSpeed : ICondition {

	public bool useRealMovement;
	public bool considerStoppedAlso = true;
	public float threshold = 1f;
	public SteeringAgent agent;

	protected Vector3 lastPosition;
	protected Vector3 lastSpeed;

	void Start(){
		if(agent == null){
			agent = transform.root.GetComponentInChildren<SteeringAgent>();
		}
		enabled = useRealMovement;
	}

	public void UseRealMovement(bool _useRealMovement = false){
		useRealMovement = _useRealMovement;
		enabled = useRealMovement;
	}

	public override bool Test ()
	{
		if(useRealMovement){
			// Compares squared values to avoid a square root: threshold 2 passes when squared
			// speed exceeds 4.
			return lastSpeed.sqrMagnitude > threshold * threshold;
		}else{
			// With considerStoppedAlso, a stopped agent counts as not moving even if it has
			// leftover velocity.
			if(considerStoppedAlso && agent.isStopped)
				return false;
			else
				return agent.velocity.sqrMagnitude > threshold * threshold;
		}
	}

	void OnEnable(){
		if(useRealMovement){
			lastPosition = transform.position;
		}
		// Clears any speed left from an earlier enabled period; the first measurement uses the
		// position saved just above.
		lastSpeed = Vector3.zero;
	}

	void Update(){
		lastSpeed = (transform.position - lastPosition) / Time.deltaTime;
		lastPosition = transform.position;
	}

}
