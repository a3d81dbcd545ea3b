/*
 * Acts each time the object is enabled, or each time it is disabled when playOnDisable is set.
 */
using UnityEngine;

public class ActionTriggererOnEnable : ActionTriggerer {

	public bool playOnDisable = false;
	
	void OnEnable(){
		if( !playOnDisable ){
			Act();
		}
	}
	
	void OnDisable(){
		if( playOnDisable ){
			Act();
		}
	}
}
