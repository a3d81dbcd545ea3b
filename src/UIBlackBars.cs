/*
 * Animates two letterbox bars in and out with a pair of position tweens, tracking them through a
 * four-state cycle. The most recently started instance is reachable through the static ShowBars
 * and HideBars. Show and Hide ignore requests while the bars are already in, or heading to, that
 * state. Otherwise they play the tweens forward or backward and run an optional action. The top
 * tween's finish callback then settles the state, and after hiding it also deactivates the object.
 */
using UnityEngine;

public class UIBlackBars : MonoBehaviour {
	public TweenPosition tweenBottomBar;
	public TweenPosition tweenTopBar;
	
	protected enum BarsState {
		Hidden,
		Shown,
		Hidding,
		Showing,
	}
	
	protected BarsState barsState;
	
	protected static UIBlackBars currentBlackBars;
	
	void Start()
	{
		currentBlackBars= this;
		if(tweenBottomBar.to==tweenBottomBar.value)
		{
			if(tweenBottomBar.enabled)
			{
				barsState= BarsState.Hidding;
			}
			else
			{
				barsState= BarsState.Shown;
			}
		}
		else
		{
			if(tweenBottomBar.enabled)
			{
				barsState= BarsState.Showing;
			}
			else
			{
				barsState= BarsState.Hidden;
			}
		}
	}
	
	void OnDestroy()
	{
		// Clears the static reference only if it still points at this instance, so a newer
		// instance is not dropped.
		if(currentBlackBars == this)
		{
			currentBlackBars= null;
		}
	}
	
	public static void ShowBars()
	{
		if(currentBlackBars!=null)
		{
			currentBlackBars.Show();
		}
	}
	
	public static void HideBars()
	{
		if(currentBlackBars!=null)
		{
			currentBlackBars.Hide();
		}
	}
			
	public void Show()
	{
		// BarsHidden deactivates the object, so Show has to reactivate it before the tweens can
		// run.
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);
			
		if(barsState==BarsState.Shown || barsState==BarsState.Showing) {
			return;
		}
		
		barsState= BarsState.Showing;
		
		if(tweenBottomBar!=null) {
			// Resetting before playing forward makes the bars always slide in from the start
			// position.
			tweenBottomBar.ResetToBeginning();
			tweenBottomBar.Play(true);
			
			tweenTopBar.eventReceiver= gameObject;
			tweenTopBar.callWhenFinished= "BarsShown";
		}
        
        if(tweenTopBar!=null) {
			tweenTopBar.ResetToBeginning();
			tweenTopBar.Play(true);
		}
		
		if(actionToPlayOnShow!=null)
		{
			actionToPlayOnShow.Act();
		}
	}
	
	public void Hide()
	{
		if(barsState==BarsState.Hidding || barsState==BarsState.Hidden) {
			return;
		}
		
		barsState= BarsState.Hidding;
		
		if(tweenBottomBar!=null) {
			tweenBottomBar.Play(false);

			tweenTopBar.eventReceiver= gameObject;
			tweenTopBar.callWhenFinished= "BarsHidden";
		}
        
        if(tweenTopBar!=null) {
			tweenTopBar.Play(false);
		}
		
		if(actionToPlayOnHide!=null)
		{
			actionToPlayOnHide.Act();
		}
	}
	
	protected virtual void BarsHidden()
	{
		// The object is deactivated only when the hide tween has finished, not when Hide is
		// called.
		gameObject.SetActive(false);
		barsState= BarsState.Hidden;
	}
	
	protected virtual void BarsShown()
	{
		barsState= BarsState.Shown;
	}
	
	public IAction actionToPlayOnShow;
	public IAction actionToPlayOnHide;
}
