/*
 * Passes while a matching collider is in this trigger. That is objectToCheck if it is set, and
 * otherwise any collider with a component named className.
 */
using UnityEngine;

public class ConditionEntityOnTrigger : ICondition {
	
	public string		className;
	public GameObject	objectToCheck;
	public bool			oneTimeOnly = true;
	public bool			destroyOnCheck = true;
	
	protected bool		entityInside = false;
	protected bool		conditionRevisited;
	
	public override bool Test ()
	{
		// With oneTimeOnly, a passing Test stops further detection, and with destroyOnCheck the
		// object is destroyed in the next LateUpdate.
		conditionRevisited = entityInside && oneTimeOnly;
		return entityInside;
	}
	
	void LateUpdate(){
		if(conditionRevisited && destroyOnCheck){
			Destroy(gameObject);
		}
		// Cleared every LateUpdate, so the flag only reflects trigger callbacks since the last
		// frame.
		entityInside = false;
	}
	
	void OnTriggerStay(Collider other){
		if(conditionRevisited || other == null || (objectToCheck == null && (className == null || className.Equals(string.Empty))))
			return;
		
		if(other != null){
			if(objectToCheck != null){
				if(other.gameObject == objectToCheck){
					entityInside = true;
					return;
				}
			}else{
				if(className == null || className.Equals(string.Empty) || other.GetComponent(className) != null){
					entityInside = true;
					return;
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other){
		OnTriggerStay (other);
	}
}
