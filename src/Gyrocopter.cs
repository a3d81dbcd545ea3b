/*
 * The gyrocopter boss: ties together the steering agent that flies it, the life count that
 * fireworks hit and the board it flies over. It is vulnerable while it has lives left.
 */
using UnityEngine;

public class Gyrocopter : MonoBehaviour
{
	public SteeringAgent agent;
	public EnemyDamageable damageable;
	public PiecesPanel panel;

	public bool vulnerable
	{
		get { return damageable != null && !damageable.isDead; }
	}
}
