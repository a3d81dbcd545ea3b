/*
 * AudioSource helpers: PlayOneShotRandomized plays a clip once at a random pitch, so a sound that
 * repeats often (pieces dropping or breaking, fuses, explosions) does not sound the same each time.
 */
using UnityEngine;

public static class AudioSourceExtensions
{
	public static void PlayOneShotRandomized(this AudioSource source, AudioClip clip, float minPitch, float maxPitch)
	{
		if (source == null || clip == null)
		{
			return;
		}

		source.pitch = Random.Range(minPitch, maxPitch);
		source.PlayOneShot(clip);
	}
}
