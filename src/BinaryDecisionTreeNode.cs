/*
 * Branches on a condition and recurses into trueNode or falseNode until a leaf returns an action.
 */
using UnityEngine;

public class BinaryDecisionTreeNode : DecisionTreeNode {
	public ICondition condition;
	public DecisionTreeNode trueNode;
	public DecisionTreeNode falseNode;
	
	public override IAction Decide() {
		// A passing test with no trueNode falls through to falseNode; a null condition throws
		// here.
		if(condition.Test() && trueNode!=null) {
			return trueNode.Decide();
		}
		
		if(falseNode!=null) {
			return falseNode.Decide();
		}
		
		return null;
	}
}
