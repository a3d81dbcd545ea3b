/*
 * Inverts the wrapped condition's result and passes initialize and finalize straight through to
 * it.
 */
using UnityEngine;

public class ConditionNOT : ICondition {

	public ICondition condition;

	public override bool Test (){
		return !condition.Test();
	}

	public override void InitializeCondition (){
		condition.InitializeCondition();
	}
	
	public override void FinalizeCondition (){
		condition.FinalizeCondition();
	}
	
}
