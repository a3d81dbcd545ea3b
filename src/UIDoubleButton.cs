using UnityEngine;

public class UIDoubleButton : UIOneClickButton
{
	public GameObject tooltip; 			// Tootltip activated when button is clicked
	
	public string previousSpriteName;	//	Save the last loaded image of the spriteToReplace  
	public UISprite spriteToReplace;
	public string confirmSprite;		// Sprite used when button is going to do the processing
	
	public AudioClip soundFirstClick;
	public AudioClip soundSecondClick;
	
	void Awake()
	{
		if(spriteToReplace != null)
		{
			previousSpriteName = spriteToReplace.spriteName;
		}
	}
	
	void OnEnable()
	{
		ShowTooltip(false);
	}

	void OnDisable()
	{
		
	}
	
	protected override void OnClick ()
	{
		if(!enabled) return;
		
		NotifyOnClick();
		
		if(Confirm())
		{
			actionOk.Act();
			DeactivateButton();	
			
			if(soundSecondClick != null)
				audioManager.PlayFXAtPoint(soundSecondClick, transform.position, 1);
		}
		else
		{
			if(soundFirstClick != null)
				audioManager.PlayFXAtPoint(soundFirstClick, transform.position, 1);
		}
	}
	
	/*
		Return: 
			true if button can execute action			
	*/
	private bool Confirm()
	{		
		if(!buttonSelected)
		{
			// Tooltip enabled				
			ShowTooltip(true);
			
			if(reachCondition)
			{
				// Activates the button and change sprite				
				ActivateButton();
				
				buttonSelected = true;
			}
			
			return false;
		}
	
		// Decided!
		return true;
	}
	
	public override void ActivateButton()
	{
		if(confirmSprite != null && spriteToReplace != null)
		{
			// Change image
			previousSpriteName = spriteToReplace.spriteName;
			
			spriteToReplace.spriteName = confirmSprite;
			spriteToReplace.MakePixelPerfect();
		}
		
		ShowTooltip(true);
	}

	public override void DeactivateButton()
	{
		if(this != null)
		{
			buttonSelected = false;
			
			// Change sprite and tooltip
			ShowTooltip(false);
			
			if(spriteToReplace != null)
			{
				spriteToReplace.spriteName = previousSpriteName;
				spriteToReplace.MakePixelPerfect();
			}
		}
	}
	
	public void ShowTooltip(bool show)
	{
		if(tooltip != null && tooltip.activeSelf != show)
		{
			// Show tooltip
			tooltip.SetActive(show);
			
			if(show)
			{
				// Reposition
				tooltip.SendMessage("ConfigureToolTip", gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}	
	}
}
