using UnityEngine;

/// <summary>
/// Passes when either condition passes. When the first passes, the second isn't tested, so any
/// state its Test would clear is kept. Initialize and finalize reach both conditions.
/// </summary>
public class ConditionBinaryOR : ICondition {

	public ICondition firstCondition;
	public ICondition secondCondition;

	public override bool Test ()
	{
		return firstCondition.Test() || secondCondition.Test();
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
