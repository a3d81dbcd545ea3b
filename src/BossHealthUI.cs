/*
 * Drives a slider from the boss's health. Once the level has started, whether before or after this
 * Start, it finds the EnemyDamageable if none was assigned, listens for its damage and shows the
 * current ratio at once.
 */
using UnityEngine;

public class BossHealthUI : MonoBehaviour
{
	public EnemyDamageable damageable;
	public UISlider slider;

	// Use this for initialization
	void Start ()
	{
		LevelManager level = LevelManager.instance;
		if(level == null)
		{
			return;
		}
		else if(level.hasStarted)
		{
			OnLevelStarted(null);
		}
		else
		{
			level.startListeners += OnLevelStarted;
		}
	}

	void OnDestroy()
	{
		if(damageable != null)
		{	
			damageable.damageListeners -= UpdateHealth;
		}

		if(LevelManager.instance != null)
		{	
			LevelManager.instance.startListeners -= OnLevelStarted;
		}
	}

	protected void OnLevelStarted(LevelInfo level) 
	{
		if(damageable == null)
		{
			damageable = FindObjectOfType<EnemyDamageable>();
		}

		if(damageable != null)
		{	
			damageable.damageListeners += UpdateHealth;
			UpdateHealth(damageable, 0);
		}
	}


	protected void UpdateHealth(EnemyDamageable damageable_, int amount)
	{
		if(slider != null && damageable_.lifes > 0)
		{
			// Fraction of lives left, e.g. 3 of 10 gives 0.3; a max of zero lives is skipped to
			// avoid dividing by zero.
			slider.value = (float)damageable_.currentLifes/(float)damageable_.lifes;
		}
	}
}
