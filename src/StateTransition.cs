/*
 * Moves control from one State component to another when its condition passes. IsTriggered is
 * polled with the current state; on success it disables that state, runs the optional action,
 * fires the animator trigger and enables targetState. The condition is initialized when this
 * component is enabled and finalized when it is disabled.
 */
using UnityEngine;

public class StateTransition : MonoBehaviour {
	public ICondition condition;
	public IAction action;
	public State targetState;

	[HideInInspector]
	public int hashedTriggerName;//the animator trigger set on a state change
	public Animator animator;
	protected ActionTriggerAnimatorController trigger;
	
	void OnEnable() {
		if(condition != null) {
			condition.InitializeCondition();
		}
	}
	
	public virtual bool IsTriggered(State state) {
		if(condition!=null && condition.Test()) {
			TransitionToTargetState(state);
			return true;
		}
		
		return false;
	}

	protected void TransitionToTargetState(State state) {
		// The action runs only when a current state is passed in.
		if(state != null) {
			state.enabled = false;
			if(action != null)
				action.Act();
		}

		if(animator != null) {
			animator.SetTrigger(hashedTriggerName);
		}
		
		if(targetState != null) {
			targetState.enabled = true;	
		} else {
			Debug.LogError("["+gameObject.name+"] StateTransition null targetState");
		}
	}
	
	void OnDisable() {
		if(condition != null) {
			condition.FinalizeCondition();
		}
	}
}
