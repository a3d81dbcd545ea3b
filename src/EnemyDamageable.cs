/*
 * The life count of a boss. Each hit takes lives, never below zero. The hit that leaves none marks
 * the enemy dead and raises deathListeners first, then damageListeners like every hit, so a damage
 * listener sees isDead on the killing hit and a death listener hears no damage from it beforehand.
 * Hits on a dead enemy are ignored; Defeat is a hit for all the lives left.
 */
using UnityEngine;

public class EnemyDamageable : MonoBehaviour
{
	public delegate void DamageEvent(EnemyDamageable damageable, int lifesLost);
	public DamageEvent damageListeners;
	public DamageEvent deathListeners;

	public int lifes = 5;
	public string uiSpriteName;

	protected int mCurrentLifes;
	public int currentLifes
	{
		get { return mCurrentLifes; }
		protected set { mCurrentLifes = value; }
	}

	protected bool mIsDead;
	public bool isDead
	{
		get { return mIsDead; }
		protected set { mIsDead = value; }
	}

	void Awake()
	{
		currentLifes = lifes;
	}

	public void OnHitReceived(int lifesLost)
	{
		if (isDead)
		{
			return;
		}

		currentLifes = Mathf.Max(0, currentLifes - lifesLost);

		if (currentLifes == 0)
		{
			isDead = true;
			if (deathListeners != null)
			{
				deathListeners(this, lifesLost);
			}
		}

		if (damageListeners != null)
		{
			damageListeners(this, lifesLost);
		}
	}

	public void Defeat()
	{
		OnHitReceived(currentLifes);
	}
}
