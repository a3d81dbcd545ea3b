// Plain stand-in for UnityEngine, written from this project's calls.
// Animator (parameters by hash), Animation, AnimationState, AnimationClip: they keep values, nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed = 1f;
		Dictionary<int, float> floats = new Dictionary<int, float>();
		Dictionary<int, bool> bools = new Dictionary<int, bool>();

		public static int StringToHash(string name)
		{
			int h = unchecked((int)2166136261);
			foreach (char c in name)
			{
				h = unchecked((h ^ c) * 16777619);
			}
			return h;
		}

		/// <summary>
		/// A trigger stays set here until ResetTrigger, while Unity clears it when a transition
		/// consumes it.
		/// </summary>
		public void SetTrigger(int id) { bools[id] = true; }
		public void ResetTrigger(int id) { bools[id] = false; }
		public void SetBool(int id, bool value) { bools[id] = value; }
		public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }
		public void SetFloat(int id, float value) { floats[id] = value; }
		public float GetFloat(int id) { float v; floats.TryGetValue(id, out v); return v; }
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;

		public float length { get { return clip.length; } }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		List<AnimationState> states = new List<AnimationState>();
		float endTime = float.NegativeInfinity;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = states.Find(x => x.name == name);
				if (s == null && clip != null && clip.name == name)
				{
					AddClip(clip, name);
					s = states[states.Count - 1];
				}
				return s;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(x => x.name == newName);
			states.Add(new AnimationState { name = newName, clip = clip });
		}

		public bool isPlaying { get { return Time.time < endTime; } }

		public void Play()
		{
			if (clip != null)
			{
				CrossFade(clip.name, 0f);
			}
		}

		/// <summary>
		/// fadeLength is ignored and nothing is blended; the state just starts timing its length.
		/// </summary>
		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState s = this[animation];
			if (s != null)
			{
				endTime = s.speed == 0f ? float.PositiveInfinity : Time.time + s.length / Mathf.Abs(s.speed);
			}
		}

		public void Stop()
		{
			endTime = float.NegativeInfinity;
		}
	}
}
