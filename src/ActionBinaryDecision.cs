/*
 * Tests the condition once and runs trueAction or falseAction. A missing condition runs neither,
 * and a missing branch does nothing.
 */
using UnityEngine;

public class ActionBinaryDecision : IAction {

	public ICondition 	condition;

	public IAction 		trueAction;
	public IAction 		falseAction;

	public override void Act(){
		if(condition == null)
			return;

		if(condition.Test()){
			if(trueAction != null)
				trueAction.Act();
		}else{
			if(falseAction != null)
				falseAction.Act();
		}
	}

}
