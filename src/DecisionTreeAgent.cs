/*
 * Each frame walks the decision tree from rootNode and runs the chosen action, and skips the frame
 * when there is no tree or no action.
 */
using UnityEngine;

public class DecisionTreeAgent : MonoBehaviour {
	public DecisionTreeNode rootNode;

	// Update is called once per frame
	void Update () {
		if(rootNode==null)
			return;
			
		IAction action = rootNode.Decide();
		if(action!=null) {
			action.Act();
		}
	}
}
