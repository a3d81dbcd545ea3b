/*
 * Hides this object while the game is paused, shows it again when the game resumes, and
 * unsubscribes when destroyed.
 */
using UnityEngine;

public class UIDisableOnPause : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		PauseInGame.listeners += OnPauseChange;
	}
	
	public void OnPauseChange(bool paused)
	{
		gameObject.SetActive(!paused);
	}
	
	void OnDestroy()
	{
		PauseInGame.listeners -= OnPauseChange;
	}
}
