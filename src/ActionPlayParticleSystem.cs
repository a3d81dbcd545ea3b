/*
 * Plays or stops the assigned particle system; Play is a public alias that runs the same logic.
 */
using UnityEngine;

public class ActionPlayParticleSystem : IAction {
	
	public ParticleSystem  particleSystemToPlay;
	public bool            stopInstead = false;

	public override void Act(){
		if(stopInstead){
			particleSystemToPlay.Stop();
		}else{
			particleSystemToPlay.Play();
		}
	}
	
	public void Play(){
		Act();
	}
}
