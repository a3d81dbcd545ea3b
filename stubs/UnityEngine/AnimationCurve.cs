// Plain stand-in for UnityEngine, written from this project's calls.
// AnimationCurve (hermite between keys; postWrapMode Loop wraps time), Keyframe, Gradient.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public WrapMode postWrapMode;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0)
			{
				return 0f;
			}
			Keyframe first = keys[0], last = keys[keys.Length - 1];
			// Only Loop wraps here, and there is no preWrapMode, so times before the first key
			// always clamp to its value, whereas Unity applies the curve's preWrapMode.
			if (time > last.time && postWrapMode == WrapMode.Loop && last.time > first.time)
			{
				time = first.time + Mathf.Repeat(time - first.time, last.time - first.time);
			}
			if (time <= first.time)
			{
				return first.value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time <= b.time)
				{
					float dt = b.time - a.time;
					float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
					return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
						+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
				}
			}
			return last.value;
		}
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color color, float time)
		{
			this.color = color;
			this.time = time;
		}
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			for (int i = 0; i < colorKeys.Length; i++)
			{
				if (i > 0 && time < colorKeys[i].time)
				{
					c = Color.Lerp(c, colorKeys[i].color, Mathf.InverseLerp(colorKeys[i - 1].time, colorKeys[i].time, time));
					break;
				}
				c = colorKeys[i].color;
			}
			c.a = 1f;
			for (int i = 0; i < alphaKeys.Length; i++)
			{
				if (i > 0 && time < alphaKeys[i].time)
				{
					c.a = Mathf.Lerp(c.a, alphaKeys[i].alpha, Mathf.InverseLerp(alphaKeys[i - 1].time, alphaKeys[i].time, time));
					break;
				}
				c.a = alphaKeys[i].alpha;
			}
			return c;
		}
	}
}
