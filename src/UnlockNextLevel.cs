/*
 * Records progress in PlayerPrefs under one key that holds the highest unlocked scene index. On
 * start it stores the current scene. After a won level it stores the next scene, or the one after
 * that if skipOne is set. Both writes keep the larger value, so the stored index never drops here.
 */
using UnityEngine;

public class UnlockNextLevel : MonoBehaviour
{
	public bool skipOne = false;
	public bool listenToLevelManager = true;
	
	void Start()
	{
		if(LevelManager.instance != null)
		{
			LevelManager.instance.gameResultListeners += OnLevelEnded;
		}
		
		UnlockCurrent();
	}
	
	void OnDestroy()
	{
		if(LevelManager.instance != null)
		{
			LevelManager.instance.gameResultListeners -= OnLevelEnded;
		}
	}
	
	protected void OnLevelEnded(bool victory)
	{
		if(victory)
		{
			UnlockNext(skipOne);
		}
	}
	
	public void UnlockCurrent()
	{
		int currentLevel = Application.loadedLevel;
		if(currentLevel > Application.levelCount) return;
		
		int lastDonePlayerPreferences = PlayerPrefs.GetInt("MaxUnlockedLevel", -1);
		
		PlayerPrefs.SetInt("MaxUnlockedLevel", Mathf.Max(lastDonePlayerPreferences, currentLevel)); 	
	}
	
	public void UnlockNext(bool skipOne)
	{
		// Winning in scene 3 with skipOne gives 5, which is stored only if scene 5 exists and is
		// above the stored value.
		int nextLevel = Application.loadedLevel + (skipOne ? 2 : 1);
		if(nextLevel >= Application.levelCount) return;
		
		int lastDonePlayerPreferences = PlayerPrefs.GetInt("MaxUnlockedLevel", -1);
		
		PlayerPrefs.SetInt("MaxUnlockedLevel", Mathf.Max(lastDonePlayerPreferences, nextLevel)); 
	}
	
	public static int MaxUnlockedLevel()
	{
		return PlayerPrefs.GetInt("MaxUnlockedLevel", -1);
	}
}
