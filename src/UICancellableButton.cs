/*
 * Two-state button. In normal mode, a click that meets the conditions runs actionOk and switches
 * to cancel mode. In cancel mode, a click runs the optional cancel action and returns to normal
 * mode. Two objects are shown or hidden to match the mode.
 */
using UnityEngine;

public class UICancellableButton : UIOneClickButton
{	
	public IAction actionCancel;
	public GameObject objectToShowForCancelling;
	public GameObject objectToShowForNormalState;
	
	protected bool isInNormalMode = true;
	
	void OnEnable()
	{
		ShowNormalState(true);
	}
	
	protected override void OnClick()
	{
		// Other buttons are notified before this one changes state; this button ignores its own
		// broadcast.
		NotifyOnClick();

		if(isInNormalMode)
		{
			if(reachCondition)
			{
				actionOk.Act();
				ShowNormalState(false);
			}	
		}
		else
		{
			if(actionCancel != null)
			{
				actionCancel.Act();
			}
			ShowNormalState(true);
		}
	}

	public override void DeactivateButton()
	{
		base.DeactivateButton();
		
		if(objectToShowForNormalState!=null)
		{
			objectToShowForNormalState.SetActive(true);
		}
		if(objectToShowForCancelling!=null)
		{
			objectToShowForCancelling.SetActive(false);
		}
		isInNormalMode = true;
	}
	
	public void ShowNormalState(bool normalStateEnabled = true)
	{
		if(objectToShowForCancelling != null)
		{
			objectToShowForCancelling.SetActive(!normalStateEnabled);
		}
		
		if(objectToShowForNormalState!=null)
		{
			objectToShowForNormalState.SetActive(normalStateEnabled);
		}
		
		isInNormalMode = normalStateEnabled;
	}
}
