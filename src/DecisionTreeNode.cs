/*
 * Base tree node whose default Decide yields no action, so callers must handle null.
 */
using UnityEngine;

public class DecisionTreeNode : MonoBehaviour {
	//finds action to carry out and returns it
	public virtual IAction Decide() {
		return null;
	}
}
