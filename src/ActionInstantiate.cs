/*
 * Creates an instance of prefab through GameObjectUtils and places it at this object's position
 * and rotation.
 */
using UnityEngine;

public class ActionInstantiate : IAction {

	public GameObject  prefab;

	public override void Act(){
		GameObject instance = GameObjectUtils.Instantiate(prefab, true, null);
		instance.transform.position = transform.position;
		instance.transform.rotation = transform.rotation;
	}

}
