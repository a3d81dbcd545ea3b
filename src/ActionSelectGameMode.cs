/*
 * Copies the chosen mode, level index and level name into the GameSetupManager singleton and
 * records the last level played.
 */
using UnityEngine;
using UI.Panels;

public class ActionSelectGameMode : IAction
{
	public GameSetupManager.GameMode gameMode;
	public int levelIndex = -1;
	public string	levelName;
	public GameObject		uiToActivate;

	override public void Act()
	{
		GameSetupManager	setupManager = GameSetupManager.instance;
		setupManager.gameMode = gameMode;
		setupManager.levelIndex = levelIndex;
		setupManager.levelName = levelName;

		LevelManager.UpdateLastLevelPlayed();

		// A follow-up UI takes precedence, so the game starts here only when none is assigned.
		if(uiToActivate != null)
			UIStack.instance.PushUI(uiToActivate);
		else
			setupManager.StartGame();
	}
}
