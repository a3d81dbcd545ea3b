/*
 * Shows a floating "+score" label for a combo, sized by the score, and may keep it on a followed
 * transform. Show restarts every child tweener, and once the slowest one should be done the label
 * hands itself to ComboFeedbackUISystem.MessageEnded to be recycled. Each frame it also records
 * the velocity of its tweened poster position.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ComboFeedbackUI : MonoBehaviour
{
	public Text messageLabel;
	protected int initialFontSize;
	protected Transform objectToFollow;
	
	public ComboInfo comboInfo;
	public PanelValidator validator;

	public Vector3 previousPosition;	
	public Vector3 velocity;

	protected TweenPosition tweenPosition;
	
	void Awake()
	{
		if(messageLabel != null)
		{
			initialFontSize = messageLabel.fontSize;
		}
		
		tweenPosition = GetComponentInChildren<TweenPosition>();
	}

	public void ShowCombo(ComboInfo comboInfo_, MessageMood mood, Transform objectToFollow_)
	{
		if(messageLabel == null) return;
		
		if(objectToFollow_ != null)
		{
			objectToFollow = objectToFollow_;
			transform.position = objectToFollow_.position;
		}

		comboInfo = comboInfo_;
		messageLabel.text = "+" + comboInfo.score;
		// The font grows by half the base size per point above one: a base of 20 and a score of 3
		// give 20 * (1 + 2 / 2) = 40, truncated to an int.
		messageLabel.fontSize = (int)(initialFontSize * (1 + (comboInfo.score - 1) / 2f) );
	
		Show();
	}
	
	public void ShowCombo(ComboInfo comboInfo_, MessageMood mood, Vector3 position)
	{
		if(messageLabel == null) return;
		
		objectToFollow = null;
		transform.position = position;

		comboInfo = comboInfo_;
		messageLabel.text = "+" + comboInfo.score;
		// Same sizing as the transform overload; clearing objectToFollow stops Update from pulling
		// a reused label back to an earlier target.
		messageLabel.fontSize = (int)(initialFontSize * (1 + (comboInfo.score - 1) / 2f) );
	
		Show();
	}
	
	void Update()
	{
		if(objectToFollow != null)
		{
			transform.position = objectToFollow.position;		
		}
	}
	
	void LateUpdate()
	{
		// Runs after Update has moved the root, so the velocity reflects how far the tweened child
		// moved between frames.
		velocity = (PosterPosition() - previousPosition) / Time.deltaTime;
		previousPosition = PosterPosition();
	}
	
	protected void Show()
	{
		UITweener[] tweeners = GetComponentsInChildren<UITweener>();

		// The wait becomes the largest delay plus duration: delays 0 and 0.2 with durations 0.5
		// and 0.3 give 0.5 seconds.
		float minTimeForDeactivate = -1;

		for(int i = 0; i < tweeners.Length; i ++)
		{
			UITweener tweener = tweeners[i];
			
			minTimeForDeactivate = Mathf.Max(minTimeForDeactivate, tweener.delay + tweener.duration);
			
			tweener.ResetToBeginning();
			tweener.PlayForward();
		}
		
		// Cancels any deactivation still pending from an earlier Show, so a reused label is not
		// recycled early.
		StopAllCoroutines();
		StartCoroutine(WaitToDeactivate(minTimeForDeactivate));
	}

	protected IEnumerator WaitToDeactivate(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		ComboFeedbackUISystem.MessageEnded(this);
	}
	
	public Vector3 PosterPosition()
	{
		if(tweenPosition != null)
		{
			return tweenPosition.transform.position;
		}
		
		return transform.position;
	}
}
