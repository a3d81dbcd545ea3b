/*
 * Cross-fades an Animation to a clip over clipFadeTime.
 */
using UnityEngine;

public class ActionPlayAnimationClip : IAction {

	public Animation		animation;
	public AnimationClip	clip;
	public AnimationClipType	clipType;
	public float			clipFadeTime = 0.1f;

	void Start(){
		// When clipType is set, both the Animation and the clip come from the first
		// AnimationClipHolder under the root, overriding inspector values.
		if( clipType != AnimationClipType.None){
			AnimationClipHolder holder = transform.root.GetComponentInChildren<AnimationClipHolder>();
			if(holder != null){
				animation = holder.animation;
				clip = holder.GetClipByType(clipType);
			}
		}

		// Falls back to the first Animation under the root when neither the inspector nor a holder
		// supplied one.
		if(animation == null){
			animation = transform.root.GetComponentInChildren<Animation>();
		}
	}

	public override void Act(){
		if(animation != null && clip != null){
			animation.CrossFade(clip.name, clipFadeTime);
		}
	}

}
