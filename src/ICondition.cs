/*
 * Base condition: Test always fails and the initialize and finalize hooks do nothing until a
 * subclass overrides them.
 */
using UnityEngine;

public class ICondition : MonoBehaviour {
	public virtual bool Test() {
		return false;
	}
	
	public virtual void InitializeCondition() {
		
	}
	
	public virtual void FinalizeCondition() {
		
	}
}
