/*
 * Passes while the assigned Gyrocopter exists and reports itself vulnerable.
 */
using UnityEngine;

public class ConditionEnemyVulnerable : ICondition 
{
	public Gyrocopter	enemy;

	override public bool Test()
    {
		return enemy != null && enemy.vulnerable;
    }
}
