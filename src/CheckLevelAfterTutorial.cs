/*
 * Sets the scene that follows the tutorial: the first level when the launch was forced, the menu
 * otherwise. It then marks the tutorial as played.
 */
using UnityEngine;

public class CheckLevelAfterTutorial : MonoBehaviour {

	public string firstLevel;
	public string menuLevel;
	
	public ActionLoadScene actionLoadScene;

	public void Start () {
		if(PlayerPrefs.GetInt("TUTORIAL_FORCED_LAUNCH", 0) == 1) {
			actionLoadScene.scene = firstLevel;
			
			// The flag is cleared so that a later, voluntary replay of the tutorial returns to the
			// menu.
			PlayerPrefs.DeleteKey("TUTORIAL_FORCED_LAUNCH");
		} else {
			actionLoadScene.scene = menuLevel;
		}
		
		PlayerPrefs.SetInt("TUTORIAL_PLAYED", 1);
	}
	
	public static void DeleteTutorialPlayerPrefs() {
		PlayerPrefs.DeleteKey("TUTORIAL_PLAYED");
		PlayerPrefs.DeleteKey("TUTORIAL_FORCED_LAUNCH");
	}
}
