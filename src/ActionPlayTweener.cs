/*
 * Plays a UITweener forward or in reverse, optionally rewinding it first so it replays from the
 * start.
 */
using UnityEngine;

public class ActionPlayTweener : IAction {
	public bool        playReverse = false;
	public UITweener   tweener;
	public bool        shouldReset = false;
	
	public override void Act(){
		if(tweener == null)
			return;
		
		if(shouldReset){
			tweener.ResetToBeginning();
		}
		if(playReverse){
			tweener.PlayReverse();
		}else{
			tweener.PlayForward();
		}
	}
}
