/*
 * Detaches the assigned object from its parent, or detaches this object when none is assigned.
 */
using UnityEngine;

public class ActionUnparentObject : IAction {

	public GameObject objectToUnparent;

	 public override void Act(){

		if(objectToUnparent != null){
			objectToUnparent.transform.parent = null;
		}else{
			transform.parent = null;
		}
	}
}
