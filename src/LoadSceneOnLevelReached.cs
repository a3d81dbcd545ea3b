/*
 * Loads a named scene one second after the level before targetLevel ends; for example, it loads
 * when the level with id 9 finishes and targetLevel is 10.
 */
using UnityEngine;
using System.Collections;

public class LoadSceneOnLevelReached : MonoBehaviour 
{
	public int targetLevel = 10;

	public string levelName = "GyrocopterScene";

	private void Start () 
	{
		LevelManager.instance.levelEndListeners += OnLevelDone;
	}

	void OnDestroy()
	{
		if (LevelManager.instance != null)
		{
			LevelManager.instance.levelEndListeners -= OnLevelDone;
		}
	}

	public void OnLevelDone(LevelInfo level)
	{
		if (level.id == targetLevel - 1)
		{
			StartCoroutine(ChangeScene());
		}
	}

	protected IEnumerator ChangeScene()
	{
		// Unsubscribing first stops later level ends from starting a second load.
		LevelManager.instance.levelEndListeners -= OnLevelDone;
		yield return new WaitForSeconds(1);

		Application.LoadLevel(levelName);
	}
}
