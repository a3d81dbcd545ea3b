/*
 * Passes once Trigger is called. Without persist it passes once and resets; with persist it stays
 * true until InitializeCondition.
 */
using UnityEngine;

public class ConditionTriggerable : ICondition {
	
	public bool persist;
	protected bool hasBeenTriggered;
	
	public override void InitializeCondition (){
		hasBeenTriggered = false;
	}
	
	public override bool Test (){
		if(hasBeenTriggered){
			if(!persist){
				hasBeenTriggered = false;
			}
			return true;
		}
		return false;
	}
	
	public void Trigger(){
		hasBeenTriggered = true;
	}
}
