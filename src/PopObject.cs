/*
 * Moves this object to a target, reparents the target under transformPlaceholder and hides it.
 * After a delay it shows the target again and plays this object's Animation, if it has one.
 */
using UnityEngine;
using System.Collections;

public class PopObject : MonoBehaviour {

	public Transform transformPlaceholder;

	public void Pop (GameObject objectToPop, float delay) {
		if(objectToPop == null) {
			return;
		}
		
		transform.position = objectToPop.transform.position;
		objectToPop.transform.parent = transformPlaceholder;
		
		StartCoroutine(WaitToActivate(objectToPop, delay));
	}
	
	protected IEnumerator WaitToActivate(GameObject objectToPop, float delay) {
		if(objectToPop == null) {
			yield break;
		}
		
		objectToPop.SetActive(false);
		
		yield return new WaitForSeconds(delay);
		
		// Checked again because the object may have been destroyed during the wait.
		if(objectToPop == null) {
			yield break;
		}
		
		objectToPop.SetActive(true);
		
		if(GetComponent<Animation>() != null) {
			GetComponent<Animation>().Play();
		}
	}
}
