/*
 * Fires an Animator trigger by hashedName, using the first Animator under the root when none is
 * assigned.
 */
using UnityEngine;

public class ActionTriggerAnimatorController : IAction {
	
	[HideInInspector]
	public int hashedName = 0;
	
	public Animator animator;
	
	void Start(){
		if(animator == null){
			animator = transform.root.GetComponentInChildren<Animator>();
		}
	}
	
	public override void Act(){
		animator.SetTrigger(hashedName);
	}
	

}
