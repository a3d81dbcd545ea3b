/*
 * Passes once a hammer power-up reports a hit. InitializeCondition finds the player and subscribes
 * to its power-up changes and to the static hammer hit event. If the player loses the hammer
 * before any hit, a fresh hammer is spawned at newHammerPosition and the failure text is shown.
 */
using UnityEngine;
using UI.Panels;

public class ConditionBlockSmashed : ICondition 
{
	PlayerActionManager		playerActionManager;
	bool					blockSmashed= false;
	public string			failureText;
	public GameObject		hammerItemPrefab;
	public Vector3			newHammerPosition;
	
	void OnDestroy()
	{
		PowerUp_Hammer.hitListeners -= OnHammerHit;
		if(playerActionManager != null)
			playerActionManager.powerUpChanged -= OnPlayerItemChanged;
	}
	
	public override void InitializeCondition()
	{
		playerActionManager = FindObjectOfType<PlayerActionManager>();
		if(playerActionManager == null)
		{
			Debug.LogError ("No player on scene");
		}
		else
		{
			playerActionManager.powerUpChanged -= OnPlayerItemChanged;
			playerActionManager.powerUpChanged += OnPlayerItemChanged;
			PowerUp_Hammer.hitListeners -= OnHammerHit;
			PowerUp_Hammer.hitListeners += OnHammerHit;
		}
		// The scene hammer gets disappearSeconds 0, the same value given to each respawned hammer.
		FindObjectOfType<PowerUp_Hammer>().disappearSeconds = 0;
	}
	
	public override bool Test()
	{
		return blockSmashed;
	}

	public override void FinalizeCondition()
	{}

	public void OnPlayerItemChanged(PlayerActionManager player, PowerUp powerUp)
	{
		// A null power-up triggers a respawn only until the first hit, so no hammers are spawned
		// after success.
		if(powerUp == null && !blockSmashed)
		{
			GameObject hammerItem = Instantiate(hammerItemPrefab);
			hammerItem.transform.position = newHammerPosition;
			hammerItem.GetComponent<PowerUp_Hammer>().disappearSeconds = 0;
			HelpWidgetUI.ShowHelpMessage(failureText, 0);
		}
	}

	public void OnHammerHit(PowerUp_Hammer hammer, Transform target)
	{
		// The flag is never reset, so Test stays true for the life of this component.
		blockSmashed = true;
	}
}
