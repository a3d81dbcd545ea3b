/*
 * Base component for actions; all three hooks are empty, so overriding them is optional.
 */
using UnityEngine;

public class IAction : MonoBehaviour {
	
	public virtual void Act(){
	}
	
	public virtual void InitializeAction(){
	}
	
	public virtual void FinalizeAction(){
	}
}
