// Plain stand-in for UnityEngine, written from this project's calls.
// AudioSource, AudioClip, Audio.AudioMixer/AudioMixerGroup: they keep values; nothing is heard.
// A source counts as playing for its clip's length, in unscaled time (audio ignores timeScale).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public float spatialBlend;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		float endTime = float.NegativeInfinity;

		public bool isPlaying { get { return Time.unscaledTime < endTime; } }

		public void Play()
		{
			if (clip != null)
			{
				endTime = loop ? float.PositiveInfinity : End(clip);
			}
		}

		public void Stop()
		{
			endTime = float.NegativeInfinity;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null)
			{
				endTime = Mathf.Max(endTime, End(clip));
			}
		}

		float End(AudioClip c)
		{
			return Time.unscaledTime + c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}

	public class AudioMixer : Object
	{
		Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return values.TryGetValue(name, out value);
		}
	}
}
