/*
 * Loads a scene at most once per component. It goes through an existing or newly instantiated
 * UISceneLoader when one is found, and otherwise calls Unity's asynchronous level loading
 * directly.
 */
using UnityEngine;

public class ActionLoadScene : IAction {
	
	public bool        reloadScene;
	public bool        loadNextScene;
	public bool		   useIndex;
	public string      scene = string.Empty;
	public int         sceneIndex;
	public GameObject  loaderPrefab;
	protected bool	   acting = false;
	
	public override void Act(){
		// acting is never cleared, so only the first Act has any effect.
		if(acting)
			return;
		
		acting = true;
		
		if(loaderPrefab == null){
			UISceneLoader loader = GameObject.FindObjectOfType<UISceneLoader>();
			if(loader != null){
				// reloadScene overrides the other options and replays
				// LevelManager.lastLevelPlayed.
				if(reloadScene){
					loader.LoadSpecificScene(LevelManager.lastLevelPlayed, false);
				}else{
					loader.loadNextScene = loadNextScene;
					loader.sceneName = scene;
					loader.LoadScene(false); 
				}
			}else{
				ActWithoutLoader();
			}
		}else{
			// With a prefab assigned, a new loader is always created; if it has no UISceneLoader,
			// nothing loads and no fallback runs.
			GameObject loaderInstance = GameObjectUtils.Instantiate(loaderPrefab, true, null);
			UISceneLoader loader = loaderInstance.GetComponentInChildren<UISceneLoader>();
			if(loader != null){
				if(reloadScene){
					loader.LoadSpecificScene(LevelManager.lastLevelPlayed, false);
				}else{
					loader.loadNextScene = loadNextScene;
					loader.sceneName = scene;
					loader.LoadScene(false);
				}
			}
		}
	}
	
	protected void ActWithoutLoader(){
		if(loadNextScene){
			// Wraps to the first scene after the last. Example: with 5 scenes and index 4 loaded,
			// (4 + 1) % 5 = 0.
			int nextLevel = (Application.loadedLevel + 1) % Application.levelCount;
			Application.LoadLevelAsync(nextLevel);
		}else{
			// useIndex and sceneIndex matter only on this direct path, and only when loadNextScene
			// is off.
			if(!useIndex){
				// An empty name reloads the current scene.
				if(string.IsNullOrEmpty(scene)){
					Application.LoadLevelAsync(Application.loadedLevelName);
				}else{
					Application.LoadLevelAsync(scene);
				}
			}else{
				Application.LoadLevelAsync(sceneIndex);
			}
		}
	}
}
