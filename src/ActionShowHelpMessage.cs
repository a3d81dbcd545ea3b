/*
 * Shows or hides the help widget message. Hiding wins over showing, and the message can be
 * localized before it is shown for the given seconds.
 */
using UnityEngine;

public class ActionShowHelpMessage : IAction
{
	public string	message;
	public float 	seconds = 5;
	public bool		hideInstead;
	public bool		shouldTranslate;

	public override void Act()
	{
		if(hideInstead)
			HelpWidgetUI.HideHelpMessage();
		else if(shouldTranslate)
			HelpWidgetUI.ShowHelpMessage(Localization.Get(message), seconds);
		else
			HelpWidgetUI.ShowHelpMessage(message, seconds);
	}
}
