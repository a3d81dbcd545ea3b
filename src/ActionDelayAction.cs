/*
 * Runs a list of actions after a delay chosen by typeDelay: a count of frames, the end of the
 * frame, a number of seconds, or the next fixed update.
 */
using UnityEngine;
using System.Collections;

public class ActionDelayAction : IAction {

	public int                frames;
	public IAction[]		  actions = new IAction[0];
	public TypeDelay          typeDelay = TypeDelay.Seconds;
	public float              seconds = 1.0f;
	public bool               cancelOnAct = true;

	public override void Act(){
		// Does nothing while this component is disabled or the list is empty.
		if(actions.Length > 0 && enabled){
			if(cancelOnAct){
				// A repeated Act restarts the wait, so earlier pending runs never fire; without
				// cancelOnAct each Act schedules its own run.
				StopAllCoroutines();
			}
			StartCoroutine(DelayAction());
		}
	}

	IEnumerator DelayAction(){
		switch(typeDelay){
		case TypeDelay.Frames:
			// With frames at 0 there is no yield, so the actions run immediately inside Act.
			for(int i=0;i<frames;i++){
				yield return 0;
			}
			break;
		case TypeDelay.EndOfFrame:
			yield return new WaitForEndOfFrame();
			break;
		case TypeDelay.Seconds:
			yield return new WaitForSeconds(seconds);
			break;
		case TypeDelay.FixedUpdate:
			yield return new WaitForFixedUpdate();
			break;
		}
		for(int i=0;i<actions.Length;i++){
			actions[i].Act();
		}
	}
}
