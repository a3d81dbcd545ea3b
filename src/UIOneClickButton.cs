using UnityEngine;

public class UIOneClickButton : MonoBehaviour
{
	public ICondition conditions;
	public IAction actionOk;
	
	public UISprite imageSprite; 				// Image!
	public Color deactivatedColor = Color.gray;
	
	public GameObject cancelObject;
	
	public bool buttonSelected = false;			// True if button is selected
	
	protected bool reachCondition = false;		// True if button meets conditions
	
	protected SceneTouchManager sceneTouchManager;
	protected AudioManager audioManager;
	
	public AudioClip soundClickButton;
	
	void Start()
	{
		GameObject sceneTouchObject = GameObject.FindGameObjectWithTag("SceneTouchManager");
		
		if(sceneTouchObject != null)
		{
			sceneTouchManager = sceneTouchObject.GetComponent<SceneTouchManager>();
		}
		
		if(sceneTouchManager != null)
		{
			sceneTouchManager.touchListeners += OnClickInOtherButton;
		}
		
		audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
	}
	
	void OnDestroy()
	{
		if(sceneTouchManager != null)
		{
			sceneTouchManager.touchListeners -= OnClickInOtherButton;
		}
	}
	
	protected virtual void Update()
	{	
		// Check for requirements. If it has no conditions, button should do the action
		if(conditions == null)
		{
			reachCondition = true;
		}
		else
		{
			reachCondition = conditions.Test();
		}
		
		if(reachCondition && !buttonSelected)
		{
			// Button does action. Show it as white!
			if(imageSprite != null)
				imageSprite.color = Color.white;
		}
		else
		{	
			// Button cant do action. Show it as gray!
			if(!buttonSelected && imageSprite != null)
				imageSprite.color = deactivatedColor;
		}
	}
	
	public void UpdateGraphicalState()
	{
		Update();
	}
	
	protected virtual void OnClick ()
	{
		NotifyOnClick();
		
		// Play sound when clicking
		if(soundClickButton!=null)
		{
			audioManager.PlayFXAtPoint(soundClickButton, transform.position, 1);
		}
		
		if(reachCondition)
		{
			// Do button action
			actionOk.Act();
			
			// Change to active
			ActivateButton();
		}
		else
		{
			DeactivateButton();
		}
	}
	
	protected virtual void NotifyOnClick()
	{
		transform.root.BroadcastMessage("OnClickInOtherButton", gameObject, SendMessageOptions.DontRequireReceiver);
		if(transform.root != Camera.main.transform.root)
		{
			Camera.main.transform.root.BroadcastMessage("OnClickInOtherButton", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void ActivateButton()
	{
		// Change color to active (green)
		if(imageSprite != null)
			imageSprite.color = Color.green;

		if(cancelObject != null)
			cancelObject.SetActive(true);

		buttonSelected = true;
	}
	
	public virtual void DeactivateButton()
	{
		// Change color to inactive (white)
		if(imageSprite != null)
			imageSprite.color = Color.white;

		// Hide cancel button
		if(cancelObject != null)
			cancelObject.SetActive(false);
			
		buttonSelected = false;
	}
	
	/*
		Perform actions when other button is clicked
	*/
	public virtual void OnClickInOtherButton(GameObject button)
	{
		if(button != gameObject)
		{
			// Deactivate button
			DeactivateButton();
		}
	}
}
