/*
 * Leaf of a decision tree: Decide ends the recursion by returning its stored action, which may be
 * null.
 */
using UnityEngine;

public class DecisionTreeAction : DecisionTreeNode {
	public IAction action;
	
	public override IAction Decide() {
		//when arrived at the end of the decision tree, return the stored action
		return action;
	}
}
