/*
 * Passes when the Animation exists and is not playing. If none is assigned, the first one under
 * the root is used; a missing one fails.
 */
using UnityEngine;

public class ConditionAnimationIsNotPlaying : ICondition {

	public Animation animationToCheck;

	void Start(){
		if(animationToCheck == null){
			animationToCheck = transform.root.GetComponentInChildren<Animation>();
		}
	}
	
	public override bool Test ()
	{
		return animationToCheck != null && !animationToCheck.isPlaying;
	}



}
