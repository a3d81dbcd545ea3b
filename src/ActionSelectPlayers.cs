/*
 * Stores the configured player count on the GameSetupManager singleton when run.
 */
using UnityEngine;

public class ActionSelectPlayers : IAction
{
	public int	numberOfPlayers = 1;

	override public void Act()
	{
		GameSetupManager	setupManager = GameSetupManager.instance;
		setupManager.numberOfPlayers = numberOfPlayers;
	}
}
