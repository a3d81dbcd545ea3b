/*
 * When run, removes power-ups through the static PowerUp.RemovePowerUps call.
 */
using UnityEngine;

public class ActionRemovePowerUps : IAction
{
	public override void Act()
	{
		PowerUp.RemovePowerUps();
	}
}
