/*
 * Adds up frame time in Update, and Test passes once secondsToWait has gone by. The counter
 * restarts on each passing Test when shouldRestartOnInitialize is false, and otherwise only in
 * InitializeCondition.
 */
using UnityEngine;

public class ConditionWaitForSeconds : ICondition {
	protected float secondsSinceLastTime = 0;
	public float secondsToWait = 1;
	public bool shouldRestartOnInitialize = true;
	
	public override bool Test () {
		if(secondsSinceLastTime>=secondsToWait) {
			if(!shouldRestartOnInitialize)
				secondsSinceLastTime = 0;
			return true;
		} 
		
		return false;
	}
	
	void Update() {
		secondsSinceLastTime += Time.deltaTime;
	}
	
	public override void InitializeCondition() {
		if(shouldRestartOnInitialize)
			secondsSinceLastTime = 0;
	}
}
