/*
 * Starts or stops an audio source through the AudioManager found by tag in Start. It checks
 * isPlaying first, so the toggle only fires when it moves toward the wanted state.
 */
using UnityEngine;

public class ActionPlayAudioSource : IAction {
	
	public AudioSource 	audioSource;
	public bool 		stopInstead = false;
	
	protected AudioManager audioManager;
	
	void Start(){
		audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
	}
	
	public override void Act(){
		
		if(audioSource == null)
			return;
		
		if(!stopInstead){
			if(!audioSource.isPlaying){
				audioManager.TogglePlayAudioSource(audioSource);
			}
		}else{
			if(audioSource.isPlaying){
				audioManager.TogglePlayAudioSource(audioSource);
			}
		}
	}

}
