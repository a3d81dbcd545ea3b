/*
 * Records an OnClick message and reports it once: Test returns true a single time per click, then
 * resets.
 */
using UnityEngine;

public class ConditionClickOnObject : ICondition {

	protected bool wasClicked;
	
	public override bool Test ()
	{
		bool value = wasClicked;
		wasClicked = false;
		return value;
	}
	
	public override void InitializeCondition ()
	{
		wasClicked = false;
	}
	
	void OnClick(){
		wasClicked = true;
	}
}
