/*
 * Maps a 0–1 value onto the named mixer parameter between min and max, so 0.5 gives -30 with the
 * defaults.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ChangeMixerGroupVolume : MonoBehaviour
{	
	public AudioMixer mixer;
	public string parameterName;
	public float min = -80;
	public float max = 20;
	
	public void UpdateVolume(float value)
	{
		if(mixer == null) return;
		
		mixer.SetFloat(parameterName, Mathf.Lerp(min, max, value));
	}
}
