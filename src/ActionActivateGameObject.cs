/*
 * Sets the assigned object active or inactive per shouldActivate; does nothing when none is
 * assigned.
 */
using UnityEngine;

public class ActionActivateGameObject : IAction {

	public GameObject objectToActivate;
	public bool shouldActivate = true;

	public override void Act(){
		if(objectToActivate){
			objectToActivate.SetActive(shouldActivate);
		}
	}

}
