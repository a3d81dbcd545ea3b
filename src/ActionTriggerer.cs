/*
 * Runs each child action in order, then invokes actionEvents; InitializeAction and FinalizeAction
 * are passed on to every child.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActionTriggerer : IAction {
	
	public UnityEvent actionEvents;
	public IAction[] actions = new IAction[0];

	public override void InitializeAction(){
		for(int i = 0; i < actions.Length ; i++){
			actions[i].InitializeAction();
		}
	}
	
	/// <summary>
	/// Public entry point that subclasses call to run Act.
	/// </summary>
	public void ForceAct(){
		Act();
	}
	
	public override void Act(){
		foreach(IAction action in actions){
			action.Act();
		}
		
		actionEvents.Invoke();
	}
	
	public override void FinalizeAction(){
		for(int i = 0; i < actions.Length ; i++){
			actions[i].FinalizeAction();
		}
	}
}
