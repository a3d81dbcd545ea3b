/*
 * Pushes the assigned UI prefab onto the shared UIStack when the action runs.
 */
using UnityEngine;
using UI.Panels;

public class ActionPushUI : IAction
{
	public GameObject	uiPrefab;

	override public void Act()
	{
		UIStack.instance.PushUI(uiPrefab);
	}
}
