/*
 * Acts in any frame where the key event matches an enabled mode: pressed, held or released.
 * Released is the default.
 */
using UnityEngine;

public class ActionTriggererOnKeyEvent : ActionTriggerer {

	public bool onKeyDown;
	public bool onKeyUp = true;
	public bool onKey;

	public KeyCode key;
	public IAction action;

	void Update () {
		if(onKeyDown && Input.GetKeyDown(key) || onKey && Input.GetKey(key) || onKeyUp && Input.GetKeyUp(key)){
			Act();
		}
	}
}
