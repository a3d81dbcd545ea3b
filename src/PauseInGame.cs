/*
 * Pauses the whole game by setting Time.timeScale to 0 and later restoring the previous scale,
 * with state shared statically across all instances. Start publishes its prefab so the static
 * Pause can push it onto the UI stack, and listeners hear each change.
 */
using UnityEngine;

public class PauseInGame : MonoBehaviour
{
	public delegate void PauseEvent(bool paused);

	public static PauseEvent listeners;

	public GameObject pauseUIPrefab;
	protected static GameObject staticPauseUIPrefab;
	public bool resumeOnDisable = false; // Resume if the object gets disabled?

	protected static bool isPaused;
	protected static float previousTimeScale = 1.0f;

	void Start()
	{
		if (pauseUIPrefab != null)
		{
			staticPauseUIPrefab = pauseUIPrefab;
		}
	}

	void OnDisable()
	{
		// Lets a pause object that gets disabled release the pause.
		if (resumeOnDisable)
		{
			Resume();
		}
	}

	/// <summary>
	/// Pauses the whole game
	/// </summary>
	public static void Pause(bool showUI = true)
	{
		if (!isPaused)
		{
			// Saving the scale only when not already paused keeps a second Pause from recording 0
			// as the value to restore.
			previousTimeScale = Time.timeScale;
			Time.timeScale = 0;
			isPaused = true;

			if (showUI && UIStack.instance != null)
			{
				UIStack.instance.PushUI(staticPauseUIPrefab);
			}

			if (listeners != null)
			{
				listeners(isPaused);
			}
		}
	}

	/// <summary>
	/// Resume the game
	/// </summary>
	public static void Resume()
	{
		if (isPaused)
		{
			Time.timeScale = previousTimeScale;
			isPaused = false;

			if (listeners != null)
			{
				listeners(isPaused);
			}
		}
	}

	public static void Toggle()
	{
		if (!isPaused)
		{
			Pause();
		}
		else
		{
			Resume();
		}
	}

	public void InstancePause(bool showUI = true)
	{
		Pause(showUI);
	}

	public void InstanceResume()
	{
		Resume();
	}

	public void InstanceToggle()
	{
		Toggle();
	}

	protected void OnClick()
	{
		if (isPaused)
		{
			Resume();
		}
		else
		{
			Pause();
		}
	}
}
