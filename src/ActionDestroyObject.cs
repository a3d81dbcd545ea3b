/*
 * Destroys the assigned object when acted on; if none is assigned, nothing happens.
 */
using UnityEngine;

public class ActionDestroyObject : IAction {

	public GameObject objectToDestroy;

	public override void Act(){

		if(objectToDestroy == null)
			return;

		Destroy(objectToDestroy);
	}
}
