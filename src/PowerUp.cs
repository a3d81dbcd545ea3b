/*
 * A collectible that counts down to disappearing, can be picked up by a player and can carry over
 * to the next scene. On pickup the scene object is destroyed, and a copy is built on a new
 * GameObject kept with DontDestroyOnLoad, linked to the player and tagged with the player's ID.
 * After a level load the copy reattaches to the player with that ID, or waits on joinListeners
 * until that player joins. Using it fires useListeners and frees the player's power-up slot.
 */
using UnityEngine;
using UnityEngine.Audio;

public class PowerUp : MonoBehaviour
{
	/// <summary>
	/// Stays -1 until PickUp copies the player's ID onto the saved copy.
	/// </summary>
	protected int playerID = -1;
	protected PlayerActionManager mPlayer = null;

	public float disappearSeconds = 15.0f;
	public float warningSeconds = 3.0f;

	public static PowerUpEvent pickUpListeners = null;
	public static PowerUpEvent useListeners = null;

	protected bool pickedUp = false;
	protected bool inUse = false;
	protected bool canDisappear = true;
	protected bool shouldSaveForNextLevel = false;

	protected float disappearTime = 0;
	public static int hashed_TR_Disappear = Animator.StringToHash("TR_Disappear");
	protected Animator animator = null;

	public AudioMixerGroup audioMixerGroup = null;
	public AudioClip pickUpClip = null;

	public PlayerActionManager player
	{
		get
		{
			return mPlayer;
		}
		// The old player's powerUp slot is cleared only if it still holds this instance, so
		// reassigning never wipes a different power-up.
		set
		{
			if (mPlayer == value)
			{
				return;
			}

			if (mPlayer != null && mPlayer.powerUp == this)
			{
				mPlayer.powerUp = null;
			}
			mPlayer = value;
		}
	}
	
	//
	// Methods
	//
	void OnEnable()
	{
		if (animator == null)
			animator = GetComponent<Animator>();
		disappearTime = Time.time + disappearSeconds;
	}
	
	protected virtual void OnDestroy()
	{
		if (player != null && player.powerUp == this)
		{
			player.powerUp = null;
		}
		PlayerActionManager.joinListeners -= OnPlayerJoined;
	}
	/// <summary>
	/// A disappearSeconds of zero or less disables the timeout. With 15 and 3, the warning runs
	/// from 12 seconds after enabling and the object is destroyed after 15. Disabled copies get no
	/// Update calls.
	/// </summary>
	protected virtual void Update()
	{
		if (disappearSeconds > 0 && Time.time > disappearTime - warningSeconds)
		{
			UpdateWarningAnimation(Time.time - (disappearTime - warningSeconds));
			if (Time.time > disappearTime)
			{
				Destroy(gameObject);
			}
		}
	}
	/// <summary>
	/// The trigger is set every frame during the warning, and the speed quadruples once less than
	/// 1.5 seconds remain. Example: warningSeconds 3 and warningTime 2 leave 1, so the speed is 4.
	/// </summary>
	public virtual void UpdateWarningAnimation(float warningTime)
	{
		if (animator != null)
		{
			animator.SetTrigger(hashed_TR_Disappear);
			animator.speed = warningSeconds - warningTime < 1.5f ? 4.0f : 1.0f;
		}
	}

	//METHODS RELATED TO SAVING PICKED POWERUPS FOR NEXT LEVEL

	public static void RemovePowerUps()
	{
		PowerUp[] powerUps = FindObjectsOfType<PowerUp>();
		foreach (PowerUp powerUp in powerUps)
		{
			powerUp.ReleaseFromPlayer();
		}
	}
	
	/// <summary>
	/// Only saved copies react; the first player with a matching ID takes the copy, otherwise it
	/// waits for joins.
	/// </summary>
	void OnLevelWasLoaded(int levelIndex)
	{
		if (shouldSaveForNextLevel)
		{
			PlayerActionManager[] players = PlayerActionManager.GetPlayers();
			for(int i = 0; i < players.Length; ++i)
			{
				if (AssignToPlayerOnLoad(players[i]))
					return;
			}
			PlayerActionManager.joinListeners += OnPlayerJoined;
		}
	}

	/// <summary>
	/// Unsubscribes as soon as the matching player has taken the copy.
	/// </summary>
	protected void OnPlayerJoined(PlayerActionManager player_)
	{
		if (AssignToPlayerOnLoad(player_))
			PlayerActionManager.joinListeners -= OnPlayerJoined;
	}

	protected bool AssignToPlayerOnLoad(PlayerActionManager player_)
	{
		if (player_.playerID == this.playerID)
		{
			player = player_;
			player.powerUp = this;
			return true;
		}
		return false;
	}

	//
	// Public Methods
	//
	public virtual void Use()
	{
		InternalUse ();
	}

	/// <summary>
	/// Requires player to be set. The save flag is dropped only while the player's slot still holds
	/// this instance.
	/// </summary>
	protected void InternalUse()
	{
		inUse = true;

		if (useListeners != null)
		{
			useListeners(this);
		}

		if (player.powerUp == this)
		{
			player.powerUp = null;
			shouldSaveForNextLevel = false;
		}
	}

	//Private Methods
	
	protected virtual PowerUp AssignCopyToObject(GameObject parentObject, PlayerActionManager player_)
	{
		PowerUp newPowerUp = parentObject.GetComponent<PowerUp>();
		if (newPowerUp == null)
			newPowerUp = parentObject.AddComponent<PowerUp>();
		CopyToPowerUp(newPowerUp);
		
		newPowerUp.audioMixerGroup = audioMixerGroup;
		if (player_ != null)
		{
			player_.powerUp = newPowerUp;
			player_.powerUp.pickedUp = pickedUp;
			player_.powerUp.player = newPowerUp.player;
		}
		return newPowerUp;
	}
	
	/// <summary>
	/// Copies the player and pickedUp state; subclasses extend this to copy their own settings.
	/// </summary>
	protected virtual void CopyToPowerUp(PowerUp powerUp)
	{
		powerUp.player = player;
		powerUp.pickedUp = pickedUp;
	}
	
	protected virtual void OnTriggerEnter(Collider other)
	{
		// Colliders under the same hierarchy root are ignored; a collider without a
		// PlayerActionManager passes null, which PickUp ignores.
		if (other.transform.root == transform.root)
			return;

		PlayerActionManager otherPlayer = other.GetComponent<PlayerActionManager>();
		PickUp(otherPlayer);
	}
	
	/// <summary>
	/// Runs only once per instance. The listeners and the pickup sound refer to this scene object,
	/// which is destroyed at the end, while the persistent copy stays disabled until it is used or
	/// reattached.
	/// </summary>
	public void PickUp(PlayerActionManager player_)
	{
		if (player_ == null || inUse)
			return;
		
		if (pickedUp)
		{
			return;
		}

		pickedUp = true;
		enabled = false;
		GameObject previousGameObject = gameObject;
		player = player_;
		GameObject newObject = new GameObject();
		PowerUp newPowerUp = AssignCopyToObject(newObject, player_);
		if (newPowerUp != null)
		{
			newPowerUp.player = player_;
			newPowerUp.shouldSaveForNextLevel = true;
			newPowerUp.playerID = player_.playerID;
			newPowerUp.enabled = false;
			DontDestroyOnLoad(newObject);
		}
		
		if (pickUpListeners != null)
		{
			pickUpListeners(this);
		}

		AudioManager audioManager = AudioManager.instance;

		if (audioManager != null)
		{
			audioManager.PlayFXAtPointInGroup(pickUpClip, transform.position, audioMixerGroup);
		}
		
		DestroyPowerUpObject(previousGameObject);
	}
	
	/// <summary>
	/// A positive delay defers destruction by that many seconds.
	/// </summary>
	public virtual void DestroyPowerUpObject(GameObject previousGameObject, float seconds = 0)
	{
		if (seconds > 0)
			Destroy(previousGameObject, seconds);
		else
			Destroy(previousGameObject);
	}

	/// <summary>
	/// OnDestroy then clears the player's slot and the join subscription.
	/// </summary>
	public virtual void ReleaseFromPlayer()
	{
		if(!inUse)
			Destroy (gameObject);
	}

	public delegate void PowerUpEvent (PowerUp powerUp);
}
