/*
 * Polls its condition every frame while enabled and acts each frame the condition passes.
 * Initialize and Finalize start and stop polling by toggling enabled.
 */
using UnityEngine;

public class ActionTriggererOnCondition : ActionTriggerer {
	public ICondition condition;
	
	public override void InitializeAction (){
		base.InitializeAction ();
		if(condition != null){
			condition.InitializeCondition();
		}
		// If the component was disabled, this also fires OnEnable, which initializes the condition
		// a second time.
		enabled = true;
	}
	
	public override void FinalizeAction (){
		base.FinalizeAction ();
		if(condition != null){
			condition.FinalizeCondition();
		}
		enabled = false;
	}
	
	void OnEnable(){
		if(condition != null){
			condition.InitializeCondition();
		}
	}
	
	void Update () {
		if(condition.Test()){
			ForceAct();
		}
	}
	
	void OnDisable(){
		if(condition != null){
			condition.FinalizeCondition();
		}
	}
}
