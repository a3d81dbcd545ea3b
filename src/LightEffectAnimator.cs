/*
 * Plays a LightEffect's intensity along a curve over a number of seconds (a twin's magic darkening
 * the scene). Animate starts it from the beginning; when the curve ends, or when Stop cuts it short
 * (the light then goes back to the intensity it had before), endListeners hear about it once.
 */
using UnityEngine;
using System.Collections;

public class LightEffectAnimator : MonoBehaviour
{
	public delegate void EndEvent(LightEffectAnimator animator);
	public EndEvent endListeners;

	public LightEffect lightEffect;
	public AnimationCurve intensityCurve = new AnimationCurve(new Keyframe(0, 1, 0, 0), new Keyframe(0.5f, 0.2f, 0, 0), new Keyframe(1, 1, 0, 0));
	public float duration = 3f;

	protected bool animating;
	protected float intensityBefore;

	void Awake()
	{
		if (lightEffect == null)
		{
			lightEffect = GetComponent<LightEffect>();
		}
	}

	public void Animate()
	{
		if (lightEffect == null)
		{
			return;
		}

		StopAllCoroutines();
		if (!animating)
		{
			intensityBefore = lightEffect.currentIntensity;
		}
		animating = true;
		StartCoroutine(Animation());
	}

	public void Stop()
	{
		if (!animating)
		{
			return;
		}

		StopAllCoroutines();
		lightEffect.currentIntensity = intensityBefore;
		End();
	}

	protected IEnumerator Animation()
	{
		float time = 0;
		while (time < duration)
		{
			lightEffect.currentIntensity = intensityCurve.Evaluate(time / duration);
			yield return null;
			time += Time.deltaTime;
		}

		lightEffect.currentIntensity = intensityCurve.Evaluate(1f);
		End();
	}

	protected void End()
	{
		animating = false;
		if (endListeners != null)
		{
			endListeners(this);
		}
	}
}
