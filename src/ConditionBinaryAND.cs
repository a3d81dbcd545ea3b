/*
 * Passes only when both conditions pass. The second isn't tested if the first fails, so any state
 * its Test would clear is kept. Initialize and finalize reach both conditions.
 */
using UnityEngine;

public class ConditionBinaryAND : ICondition {

	public ICondition firstCondition;
	public ICondition secondCondition;

	public override bool Test(){
		return firstCondition.Test() && secondCondition.Test();
	}

	public override void InitializeCondition(){
		firstCondition.InitializeCondition();
		secondCondition.InitializeCondition();
	}

	public override void FinalizeCondition(){
		firstCondition.FinalizeCondition();
		secondCondition.FinalizeCondition();
	}
}
