/*
 * Calling LockMenu with any menu other than this object hides this object at the end of the
 * current frame; OnEnable sets the flag back to active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIBlockMenu : MonoBehaviour
{
	protected bool shouldActivateOnFrameEnd = false;
	
	public void LockMenu(GameObject menu)
	{
		if(gameObject != menu)
		{
			shouldActivateOnFrameEnd = false;
			StartCoroutine(DeactivateOnFrameEnd());
		}
	}
	
	void OnEnable()
	{
		shouldActivateOnFrameEnd = true;
	}
	
	protected IEnumerator DeactivateOnFrameEnd()
	{
		yield return new WaitForEndOfFrame();
		gameObject.SetActive(shouldActivateOnFrameEnd);
	} 
}
