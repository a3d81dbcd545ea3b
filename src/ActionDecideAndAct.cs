/*
 * An action that runs a nested decision tree: each Act asks rootNode for an action and runs it,
 * and does nothing when either is null.
 */
using UnityEngine;

public class ActionDecideAndAct : IAction {
	public DecisionTreeNode rootNode;

	public override void Act() {
		if(rootNode == null)
			return;
			
		IAction currentAction = rootNode.Decide();
		if(currentAction != null) {
			currentAction.Act();
		}
	}
}
