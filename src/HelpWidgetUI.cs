/*
 * Shows a localized help message in one scene-wide panel that static calls can reach. Show plays
 * every tween under the panel forward and, for a positive time, schedules WaitToDeactivate.
 * WaitToDeactivate reverses the tweens, waits for the longest one, then hides the panel. A show
 * or a hide cancels pending coroutines first, so an older timer can't cut a newer message short.
 */
using UnityEngine;
using System.Collections;

public class HelpWidgetUI : MonoBehaviour {

	public UILabel messageLabel;
	public GameObject messageParent;
	
	/// <summary>
	/// Set by the most recent Awake; the static calls do nothing while it is null.
	/// </summary>
	protected static HelpWidgetUI instance;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	public static void ShowHelpMessage(string message, float seconds = 5)
	{
		if(instance == null)
		{
			return;
		}
		instance.ShowMessage(message, seconds);
	}

	public static void HideHelpMessage()
	{
		if(instance == null)
		{
			return;
		}
		instance.HideMessage();
	}

	public void ShowMessage(string message, float seconds)
	{
		if(messageLabel == null || messageParent == null)
		{
			return;
		}

		messageLabel.text = Localization.Get(message);
		Show(seconds);
	}

	public void HideMessage()
	{
		StopAllCoroutines();
		StartCoroutine(WaitToDeactivate(0));
	}

	protected void Show(float seconds)
	{
		messageParent.SetActive(true);
		
		UITweener [] tweens = messageParent.GetComponentsInChildren<UITweener>();
		
		foreach(UITweener tween in tweens)
		{
			tween.PlayForward();
		}
		
		StopAllCoroutines();
		if(seconds > 0)
		{
			StartCoroutine(WaitToDeactivate(seconds));
		}
	}

	protected IEnumerator WaitToDeactivate(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		
		UITweener [] tweens = messageParent.GetComponentsInChildren<UITweener>();
		
		// Waits for the longest delay plus duration; e.g. tweens of 0.2+0.5 and 0+0.3 give a 0.7
		// second wait.
		float maxDuration = -1;
		for(int i = 0; i < tweens.Length; i++)
		{
			UITweener tween = tweens[i];
			maxDuration = Mathf.Max(maxDuration, tween.delay + tween.duration);
			tween.PlayReverse();
		}
		
		yield return new WaitForSeconds(maxDuration);
		
		if(messageParent != null)
		{
			messageParent.SetActive(false);
		}
	}
}
