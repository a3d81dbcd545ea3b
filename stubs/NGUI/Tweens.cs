// Plain stand-in for NGUI, written from this project's calls.
// Tweens played over their duration in the frame loop (UITweener, TweenPosition, TweenAlpha) and SpringPosition.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float delay;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public float tweenFactor;
	bool forward = true;
	float elapsed;

	public void Play(bool forward)
	{
		this.forward = forward;
		elapsed = 0f;
		enabled = true;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void ResetToBeginning()
	{
		elapsed = 0f;
		tweenFactor = forward ? 0f : 1f;
		Sample(tweenFactor);
	}

	protected void OnEnable()
	{
		elapsed = 0f;
	}

	protected void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay)
		{
			return;
		}
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		tweenFactor = Mathf.Clamp01(tweenFactor + (forward ? step : -step));
		// The factor is sampled as it stands, a straight line from 0 to 1. NGUI first passes it
		// through the tween's animation curve and easing method.
		Sample(tweenFactor);
		if (tweenFactor == (forward ? 1f : 0f))
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	protected abstract void Sample(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void Sample(float factor)
	{
		value = Vector3.Lerp(from, to, factor);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void Sample(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.alpha = Mathf.Lerp(from, to, factor);
		}
	}
}

public class SpringPosition : MonoBehaviour
{
	/// <summary>
	/// Fixed at 10 here, while NGUI's SpringPosition exposes strength as a field that can be set.
	/// </summary>
	const float strength = 10f;
	public Vector3 target;
	public bool worldSpace;

	protected void Update()
	{
		Vector3 now = worldSpace ? transform.position : transform.localPosition;
		Vector3 next = Vector3.Lerp(now, target, 1f - System.MathF.Exp(-strength * Time.deltaTime));
		if ((next - target).magnitude < 0.01f)
		{
			next = target;
			enabled = false;
		}
		if (worldSpace)
		{
			transform.position = next;
		}
		else
		{
			transform.localPosition = next;
		}
	}
}
