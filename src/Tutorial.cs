using UnityEngine;

public class Tutorial : MonoBehaviour 
{
	protected int currentStepIndex = 0;
	public TutorialStep[] steps = new TutorialStep[0];
	public ActionTriggerer triggererOnEnd;

	void Start()
	{
		LevelManager levelManager = LevelManager.instance;
		if (levelManager != null)
		{
			if (levelManager.hasStarted)
			{
				Initialize();
			}
			else
			{
				LevelManager.instance.startListeners += OnLevelStart;
				enabled = false;
			}
		}
	}

	void OnDestroy()
	{
		if (LevelManager.instance)
		{
			LevelManager.instance.startListeners -= OnLevelStart;
		}
	}

	protected void OnLevelStart(LevelInfo levelInfo)
	{
		Initialize();
	}

	public void Initialize()
	{
		currentStepIndex = 0;
		if (steps.Length > 0)
		{
			StartNextStep();
		}
	}

	public void EndTutorial()
	{
		OnTutorialEnded();
	}

	public void OnTutorialStepFinished(TutorialStep step)
	{
		step.endListeners -= OnTutorialStepFinished;
		StartNextStep();
	}

	protected void StartNextStep()
	{
		if (currentStepIndex >= steps.Length)
		{
			EndTutorial();
			return;
		}
		TutorialStep thisStep = steps[currentStepIndex++];
		thisStep.endListeners -= OnTutorialStepFinished;
		thisStep.endListeners += OnTutorialStepFinished;
		thisStep.Initialize();
	}

	protected void OnTutorialEnded()
	{
		if (triggererOnEnd != null)
		{
			triggererOnEnd.InitializeAction();
			triggererOnEnd.Act();
		}
	}
}
