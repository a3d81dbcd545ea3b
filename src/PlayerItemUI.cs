/*
 * Shows the power-up held by the assigned player, switching itself off when there is none. Start
 * picks the background, subscribes to the player's powerUpChanged event and then applies the
 * current power-up at once, so the element is correct before any change fires.
 */
using UnityEngine;

public class PlayerItemUI : MonoBehaviour
{
	public PlayerActionManager player;
	public UILabel playerLabel;
	public UISprite powerUpSprite;
	public UISprite player1BackgroundSprite;
	public UISprite player2BackgroundSprite;

	protected Animation animation;

	void Start ()
	{
		if (player == null)
		{
			Destroy(gameObject);
			return;
		}

		if (player.playerID == 1)
		{
			player1BackgroundSprite.enabled = true;
		}
		else
		{
			player2BackgroundSprite.enabled = true;
		}

		animation = GetComponent<Animation>();

		player.powerUpChanged += OnPowerUpChanged;
		// Called directly because the event only reports later changes.
		OnPowerUpChanged(player, player.powerUp);
	}
	
	void OnDestroy()
	{
		if (player != null)
		{
			player.powerUpChanged -= OnPowerUpChanged;
		}
	}

	protected void OnPowerUpChanged(PlayerActionManager player_, PowerUp powerUp)
	{
		if (powerUp == null)
		{
			Hide();
		}
		else
		{
			Show();

			if (animation != null)
			{
				animation.Play();
			}

			// The sprite must be named after the power-up's runtime type name.
			var powerUpName = powerUp.GetType().ToString();
			powerUpSprite.spriteName = powerUpName;
			powerUpSprite.MakePixelPerfect();
			
			if (playerLabel != null)
			{
				playerLabel.text = "P" + player.playerID;
				playerLabel.color = ColorForPlayer(player);
			}
		}
	}

	protected Color ColorForPlayer(PlayerActionManager player)
	{
		switch (player.playerID)
		{
		case 1:
			return Color.blue;
		case 2:
			return Color.green;
		default:
			return Color.yellow;
		}
	}

	public void Hide()
	{
		// The event subscription stays live while inactive, so a later non-null power-up can call
		// Show to reactivate this object.
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}
}
