/*
 * Loads MainMenu through a UISceneLoader if one exists, and otherwise by a direct asynchronous
 * level load.
 */
using UnityEngine;

public class LoadMainMenu : MonoBehaviour {
	public void LoadMenu () {
		UISceneLoader sceneLoader = FindObjectOfType<UISceneLoader>();
		
		if(sceneLoader != null) {
			sceneLoader.LoadSpecificScene("MainMenu", false);
		} else {
			Application.LoadLevelAsync("MainMenu");
		}
	}
}
