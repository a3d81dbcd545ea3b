/*
 * Enables the assigned script, or disables it when disableInstead is set; a null script does
 * nothing.
 */
using UnityEngine;

public class ActionEnableScript : IAction {

	public MonoBehaviour	script;
	public bool				disableInstead = false;

	public override void Act(){
		if(script != null){
			script.enabled = !disableInstead;
		}
	}

}
