/*
 * Sends the named message to eventReceiver, or to its own object when none is set, and passes
 * objectParameter when one is assigned. No receiver is required, so unmatched names are ignored.
 */
using UnityEngine;

public class ActionCallMethod : IAction {
	
	public GameObject      eventReceiver;
	public string          message;
	public GameObject      objectParameter;
	
	public override void Act(){
		GameObject target = eventReceiver;
		
		if(eventReceiver == null){
			target = gameObject;
		}
		
		if(objectParameter != null){
			target.SendMessage(message, objectParameter, SendMessageOptions.DontRequireReceiver);
			return;
		}
		
		target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}
}
