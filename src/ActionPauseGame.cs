/*
 * Pauses through PauseInGame, optionally showing its UI, or resumes when shouldResumeInstead is
 * set.
 */
using UnityEngine;

public class ActionPauseGame : IAction {
	
	public bool shouldResumeInstead = false;
	public bool showUI = true;
	
	public override void Act(){
		if(shouldResumeInstead){
			PauseInGame.Resume();
		}else{
			PauseInGame.Pause(showUI);
		}
	}
	
}
