/*
 * Shows the current level id in a banner. ShowCurrentLevel sets the label, runs actionOnShow and
 * schedules actionOnHide after timeShown seconds. It runs on enable, at Start, when the level
 * starts and at every level end.
 */
using UnityEngine;

/// <summary>
/// Level UI.
/// Show the level to the player
/// </summary>
public class LevelUI : MonoBehaviour
{
	public UILabel levelLabel;
	public IAction actionOnShow;
	public IAction actionOnHide;
	public float timeShown = 3f;

	void Start()
	{
		LevelManager level = LevelManager.instance;
		// Needs a LevelManager instance to exist at this point.
		if(!level.hasStarted)
		{
			level.startListeners += OnLevelStart;
		}
		else
		{
			OnLevelStart(level.currentLevelInfo);
		};

		ShowCurrentLevel();
	}

	void OnEnable()
	{
		ShowCurrentLevel();
	}
	
	void OnDestroy()
	{
		if(LevelManager.instance != null)
		{
			LevelManager.instance.startListeners -= OnLevelStart;
			LevelManager.instance.levelEndListeners -= OnLevelEnded;
		}
	}

	public void ShowCurrentLevel()
	{
		if(levelLabel != null && LevelManager.instance != null && LevelManager.instance.currentLevelInfo != null)
		{		
			levelLabel.text = LevelManager.instance.currentLevelInfo.id.ToString();
		}

		if(actionOnShow != null)
		{
			actionOnShow.Act();
			// Restarts the hide timer so overlapping shows don't hide the banner early.
			CancelInvoke();
			Invoke("DeactivatePanel", timeShown);
		}
	}

	public void DeactivatePanel()
	{

		if(actionOnHide != null)
		{
			actionOnHide.Act();
		}
	}

	
	protected void OnLevelStart(LevelInfo level) 
	{
		// The first level start swaps this start listener for a level-end listener.
		LevelManager.instance.startListeners-= OnLevelStart;
		LevelManager.instance.levelEndListeners+= OnLevelEnded;
		ShowCurrentLevel();
	}
	
	protected void OnLevelEnded(LevelInfo level) 
	{
		ShowCurrentLevel();
	}
}
