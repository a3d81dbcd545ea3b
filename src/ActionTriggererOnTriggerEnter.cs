/*
 * On trigger entry, broadcasts the collider as ColliderDetected to this object and its children,
 * then acts.
 */
using UnityEngine;

public class ActionTriggererOnTriggerEnter : ActionTriggerer {
	
	void OnTriggerEnter(Collider other){
		BroadcastMessage("ColliderDetected", other, SendMessageOptions.DontRequireReceiver);
		Act();
	}
}
