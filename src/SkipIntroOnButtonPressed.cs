using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class SkipIntroOnButtonPressed : MonoBehaviour 
{
	public UnityEvent skipEvents;
	public GameObject warningObject;
	public GameObject inGameUIPrefab;
	protected bool canSkip;
	public float secondsToAvoid = 2;

	public GyrocopterStart startSequence;

	void Start()
	{
		LevelManager.instance.startListeners += OnSceneStarted;
		for (int i=0; i<3; i++)
		{
			UserInput userInput = UserInputManager.instance.UserInputForID(i, false);
			if (userInput != null)
			{
				userInput.keyListeners += OnKeyPressed;
			}
		}
		if (warningObject != null)
		{
			warningObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		if (LevelManager.instance != null)
		{
			LevelManager.instance.startListeners -= OnSceneStarted;
		}
		if (UserInputManager.instance != null)
		{
			for (int i=0; i<3; i++)
			{
				UserInput userInput = UserInputManager.instance.UserInputForID(i, false);
				if (userInput != null)
				{
					userInput.keyListeners -= OnKeyPressed;
				}
			}
		}
		if (warningObject != null)
		{
			warningObject.SetActive(false);
		}
	}

	protected void OnSceneStarted(LevelInfo level)
	{
		if (LevelManager.instance != null)
		{
			LevelManager.instance.startListeners -= OnSceneStarted;
		}
		StopAllCoroutines();
		if (startSequence != null)
		{
			startSequence.EndSequence();
		}
		skipEvents.Invoke();
		Destroy(this);
	}

	protected void OnKeyPressed(ActionKeys actionKey, KeyState keyState, float downTime)
	{
		if (keyState != KeyState.Up)
		{
			return;
		}
		if (canSkip)
		{
			OnSceneStarted(null);
			return;
		}
		StartCoroutine(WaitToDeactivate());
	}

	protected IEnumerator WaitToDeactivate()
	{
		if (warningObject != null)
		{
			warningObject.SetActive(true);
		}
		canSkip = true;
		yield return new WaitForSeconds(secondsToAvoid);
		canSkip = false;
		if (warningObject != null)
		{
			warningObject.SetActive(false);
		}
	}
}
