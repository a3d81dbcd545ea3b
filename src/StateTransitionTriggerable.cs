/*
 * A transition fired by calling Trigger instead of by a condition. The next IsTriggered poll
 * consumes the flag, and the empty enable hooks replace the base ones that call the condition.
 */
using UnityEngine;

public class StateTransitionTriggerable : StateTransition {	
	protected bool triggered = false;
	
	void OnEnable() {
	}
	
	public override bool IsTriggered(State state) {
		if(triggered) {
			triggered = false;
			TransitionToTargetState(state);
			return true;
		}
		
		return false;
	}
	
	void OnDisable() {
	}

	// to be invoked by an event
	public void Trigger() {
		triggered = true;
	}
}
