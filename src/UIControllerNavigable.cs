/*
 * Drives a menu with directional input and submit and back buttons. When enabled, it becomes the
 * static current controller, remembers the previous one, picks a user input, can pause the game,
 * and collects the enabled child buttons, selecting the first. Each frame, a change of direction
 * moves the selection to the nearest button that way, and submit or back become a click or a
 * UIStack pop. A click fires only on the release of a press this controller saw. canClick tracks
 * that press and is reset when the input or the button list changes, when interaction is stopped
 * and when the menu is disabled. On destroy, the previous controller is re-enabled if its object
 * is the UIStack's current UI.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIControllerNavigable : MonoBehaviour {
	public bool allowInteraction= false;
	[SerializeField][HideInInspector]
	protected bool mStopInteraction= false;
	[HideInInspector]
	public bool stopInteraction
	{
		get {
			return mStopInteraction;
		}
		
		set {
			if(mStopInteraction==value) {
				return;
			}
			
			mStopInteraction= value;
			// Clearing canClick means a press made before the change cannot complete as a click
			// afterwards.
			canClick= false;
		}
	}
	
	protected List<UIButton> buttons= new List<UIButton>();
	public bool shouldPauseGame;

	protected UserInput mUserInput;
	public UserInput userInput {
		get {
			return mUserInput; 
		}
		
		set {
			if(mUserInput==value) {
				return;
			}
			
			// A new input source has to register its own press before a release can click.
			canClick= false;
			mUserInput= value;
		}
	}

	protected UIButton mSelected;
	public UIButton selected {
		get {
			return mSelected;
		}
		
		set {
			if(mSelected==value)
			{
				return;
			}
			
			// The deselect sound plays only when something was selected before. audio stays null
			// until Start, so earlier changes are silent.
			if(mSelected!=null)
			{
				if(audio!=null)
				{
					audio.PlayOneShot(selectOptionClip);
				}
				
				mSelected.SetState(UIButtonColor.State.Normal, false);
				mSelected.gameObject.BroadcastMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			}
			
			mSelected= value;
			if(mSelected!=null)
			{
				mSelected.SetState(UIButtonColor.State.Hover, false);
				mSelected.gameObject.BroadcastMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	protected bool canClick;
	protected AudioSource audio;
	public AudioClip selectOptionClip;
	public AudioClip clickOptionClip;
	
	protected Directions lastDirection;
	
	public float startInactiveTime;
	protected float activateTime= -1f;
	
	void OnEnable()
	{
		// Captured so that OnDestroy can hand control back to the menu that was current before
		// this one.
		previousController= current;
		current= this;
		
		if(allowInteraction && userInput==null)
		{
			if(useDefaultUser)
			{
				userInput= UserInputManager.instance.DefaultUIUserInput();
			}
			else {
				userInput= UserInputManager.instance.UserInputForID(playerId, true);
			}
		}
		
		if(shouldPauseGame)
		{
			PauseInGame.Pause();
		}
		
		if(startInactiveTime>0f)
		{
			// Uses unscaled time so the delay ignores Time.timeScale. For example, 0.5 at an
			// unscaled time of 10 ignores input until 10.5.
			activateTime= Time.unscaledTime + startInactiveTime;
		}
		else {
			activateTime= -1f;
		}
		
		UpdateButtons();
	}
	
	// Use this for initialization
	void Start () {
		// Re-applies the hover state and OnSelect to the button picked in OnEnable.
		if(selected!=null)
		{
			selected.SetState(UIButtonColor.State.Hover, false);
			selected.gameObject.BroadcastMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
		
		audio= GetComponent<AudioSource>();
	}
	
	void OnDisable()
	{
		if(shouldPauseGame)
		{
			PauseInGame.Resume();
		}
		
		UserInputManager manager= UserInputManager.instance;
		if(manager!=null && allowInteraction)
		{
			// When this menu used input, the manager's UI controls are reloaded as it closes.
			manager.LoadUIControls(true);
		}

		canClick= false;
		userInput= null;
	}
	
	void OnDestroy()
	{
		if(previousController==null) {
			return;
		}
		
		UIStack stack= UIStack.instance;
		if(stack==null)
		{
			return;
		}
		
		if(previousController.gameObject==stack.currentUI)
		{
			previousController.enabled= true;
		}
	}
	
	public void UpdateButtons()
	{
		// Passing false excludes inactive children. Disabled UIButton components are then filtered
		// out below.
		UIButton[] all= gameObject.GetComponentsInChildren<UIButton>(false);
		buttons.Clear();
		// Resetting lastDirection means a direction still held when the buttons are refreshed
		// counts as a new move.
		lastDirection= Directions.None;
		canClick= false;
		
		if(all.Length>0)
		{
			for(int i=0; i<all.Length; ++i)
			{
				if(all[i].enabled)
				{
					buttons.Add( all[i] );
				}
			}
			
			if(buttons.Count>0)
			{
				selected= buttons[0];
			}
		}
	}

	void Update () {
		if(!allowInteraction || stopInteraction)
		{
			return;
		}
		
		// Input is requested again every frame until one is available.
		if(userInput==null)
		{
			if(allowInteraction)
			{
				if(useDefaultUser)
				{
					userInput= UserInputManager.instance.DefaultUIUserInput();
				}
				else {
					userInput= UserInputManager.instance.UserInputForID(playerId, true);
				}
			}
			
			if(userInput==null)
			{
				return;
			}
		}
		
		// A positive activateTime means a start delay is pending. -1 means there is none.
		if(activateTime>0f)
		{
			if(activateTime>Time.unscaledTime)
			{
				return;
			}
			else {
				activateTime= -1f;
			}
		}
		
		Vector3 movement= userInput.directionalInput;
		Directions direction= DirectionUtilities.VectorToDirection(movement);		
		OnJoystickEvent(direction, movement);
		
		if(userInput.GetButtonDown(ActionKeys.MenuSubmit))
		{
			OnKeyEvent( ActionKeys.MenuSubmit, KeyState.Down, 0f );
		}
		else if(userInput.GetButtonUp(ActionKeys.MenuSubmit))
		{
			OnKeyEvent( ActionKeys.MenuSubmit, KeyState.Up, userInput.GetButtonTimePressed(ActionKeys.MenuSubmit) );
		}
		
		// If submit handling led to OnDisable, userInput has been cleared, so it is checked again
		// before the back button is read.
		if(userInput==null)
		{
			return;
		}
		
		if(userInput.GetButtonDown(ActionKeys.MenuBack))
		{
			OnKeyEvent(ActionKeys.MenuBack, KeyState.Down, 0f);
		}
		else if(userInput.GetButtonUp(ActionKeys.MenuBack))
		{
			OnKeyEvent(ActionKeys.MenuBack, KeyState.Up, userInput.GetButtonTimePressed(ActionKeys.MenuBack));
		}
	}

	protected void OnJoystickEvent(Directions direction, Vector3 rawMovement)
	{		
		// Only a change of direction moves the selection, so holding a direction moves it once.
		// Passing through None re-arms the next move.
		if(direction==lastDirection) {
			return;
		}
		
		lastDirection= direction;
		
		if(direction==Directions.None)
		{
			return;
		}

		Vector3 directionVector= DirectionUtilities.DirectionToVector(direction);
		// The ground-plane x and z of the direction become screen x and y. The Vector2 converts to
		// a Vector3 with z set to 0.
		SelectNext(new Vector2(directionVector.x, directionVector.z));
	}
	
	protected void OnKeyEvent(ActionKeys actionKey, KeyState keyState, float downTime)
	{
		// Held states are ignored. Only Down and Up matter.
		if(keyState == KeyState.Pressed) 
		{
			return;	
		}
		
		if(actionKey==ActionKeys.Pause)
		{
			UIStack.instance.Pop();
			return;
		}
		
		// A Down sets canClick, and the following Up either pops the menu for back or clicks the
		// selection for submit. An Up without an earlier Down does nothing.
		if(canClick && keyState==KeyState.Up) {
			if(actionKey == ActionKeys.MenuBack)
			{
				UIStack.instance.Pop();
			}
			else if(actionKey==ActionKeys.MenuSubmit)
			{
				ClickCurrent();
			}
		}
		else if(keyState == KeyState.Down) {
			canClick= true;
		}
	}
	
	public void GoBack()
	{
		UIStack.instance.Pop();
	}
	
	public void SelectNext(Vector3 direction)
	{
		if(selected==null && buttons.Count>0)
		{
			selected= buttons[0];
		}
		
		UIButton next= null;
		float minDistance= float.MaxValue;
		//find the button that's closest to the target based in the direction		
		for(int i=0; i<buttons.Count; ++i)
		{
			UIButton button= buttons[i];
			
			if(selected==button)
			{
				continue;
			}
			
			if(button==null || selected==null)
			{
				continue;
			}
			
			Vector3 straightLine= (button.transform.position - selected.transform.position);
			// Keeps only buttons within about 72.5° of the direction. Moving right, a button at
			// (1, 1) scores 0.707 and is kept, while one at (0.2, 1) scores about 0.196 and is
			// skipped.
			if( Vector3.Dot(straightLine.normalized, direction) < 0.3f )
			{
				continue;
			}
			
			// Squared distance ranks buttons in the same order as real distance without taking a
			// square root.
			if(straightLine.sqrMagnitude<minDistance)
			{
				next= button;
				minDistance= straightLine.sqrMagnitude;
			}
		}
		
		if(next!=null)
		{
			canClick= selected==next; //set to click when the button was already selected
			selected= next;
		}
	}	
	
	public void ClickCurrent()
	{
		if(selected!=null)
		{
			if(audio!=null)
			{
				audio.PlayOneShot(clickOptionClip);
			}
			
			selected.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}	
	
	/// <summary>
	/// this will override whatever use input the menu was using before
	/// </summary>
	/// <param name="player_">Player.</param>
	public void UseInputForPlayer(PlayerActionManager player_)
	{
		// A missing player, or one with no UI input, leaves the current input unchanged.
		if(player_==null)
		{
			return;
		}
		
		UserInput input= player_.GetUserInputForUI();
		if(input==null) {
			return;
		}
		
		userInput= input;
		
		UserInputManager.instance.EnableUserInputs();
		UserInputManager.instance.DisableUserInputs(false);
	}

	protected UIControllerNavigable previousController;

	protected static UIControllerNavigable mCurrent;
	public static UIControllerNavigable current {
		get {
			return mCurrent;
		}
		
		// The setter is protected, so only this class and its subclasses can change which
		// controller is current.
		protected set {
			if(mCurrent==value) {
				return;
			}
			
			mCurrent= value;
		}
	}
	
	public int playerId;
	public bool useDefaultUser= true;
}
