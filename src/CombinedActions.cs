/*
 * Runs each action in the array in order, without passing on initialize or finalize.
 */
using UnityEngine;

public class CombinedActions : IAction {

	public IAction[] actions;

	public override void Act(){
		foreach(IAction action in actions){
			action.Act();
		}
	}

}
