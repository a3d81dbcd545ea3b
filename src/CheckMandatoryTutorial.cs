/*
 * Sends players who have not played the tutorial into it first, setting the forced-launch flag
 * that CheckLevelAfterTutorial reads afterward.
 */
using UnityEngine;

public class CheckMandatoryTutorial : MonoBehaviour {

	public string firstLevel;
	public string tutorialLevel;
	
	public ActionLoadScene actionLoadScene;

	public void Start () {
		if(PlayerPrefs.GetInt("TUTORIAL_PLAYED", 0) == 1) {
			actionLoadScene.scene = firstLevel;
		} else {
			PlayerPrefs.SetInt("TUTORIAL_FORCED_LAUNCH", 1);
			actionLoadScene.scene = tutorialLevel;
		}
	}
}
