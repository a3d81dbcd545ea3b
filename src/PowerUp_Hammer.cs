using UnityEngine;


/// <summary>
/// A power up which spawns a hammer. Objects hit by the hammer react as if something was dropped on them.
/// </summary>
public class PowerUp_Hammer : PowerUp 
{
	public delegate void OnHammerHit(PowerUp_Hammer hammer, Transform target);

	/// <summary>
	/// The hammer prefab.
	/// </summary>
	public GameObject hammerPrefab;

	/// <summary>
	/// The range detector contained in the hammer.
	/// </summary>
	protected AreaRangeDetector rangeDetector;

	/// <summary>
	/// The hammer swing clip.
	/// </summary>
	public AudioClip attackClip;

	/// <summary>
	/// The hammer hit clip.
	/// </summary>
	public AudioClip hitClip;

	/// <summary>
	/// Whether the hammer should stop hitting.
	/// </summary>
	protected bool stopHit = true;

	/// <summary>
	/// Keeps track of when the power up should be destroyed automatically after changing directions.
	/// </summary>
	protected float timeToDestroy;

	/// <summary>
	/// Whether the hammer has changed directions.
	/// </summary>
	protected bool hasChangedDirection;

	/// <summary>
	/// The initial forward direction of the power up.
	/// </summary>
	protected Vector3 initialDirection = Vector3.zero;

	/// <summary>
	/// The time that the hammer should wait before destroying itself after changing directions
	/// </summary>
	public float destroyTimeAfterDirectionChange = 0.5f;

	/// <summary>
	/// Event call when the hammer hits an object.
	/// </summary>
	public static OnHammerHit hitListeners;

	/// @cond
	override protected void OnDestroy() 
	{
		base.OnDestroy();
		initialDirection = Vector3.zero;
		if (rangeDetector != null)
		{
			rangeDetector.listeners -= OnColliderDetected;
		}
	}

	/// @endcond
	/// <summary>
	/// Assigns a hammer to the specified gameobject.
	/// </summary>
	/// <returns>The hammer, or null if failed.</returns>
	/// <param name="parentObject">The gameobject to use.</param>
	/// <param name="player_">The player action manager.</param>
	override protected PowerUp AssignCopyToObject(GameObject parentObject, PlayerActionManager player_) 
	{
		if (inUse)
		{
			return null;
		}
		PowerUp_Hammer hammer = parentObject.AddComponent<PowerUp_Hammer>();
		CopyToPowerUp(hammer);
		if (player_ != null)
		{
			player_.powerUp = hammer;
		}
		return hammer;
	}

	/// <summary>
	/// Copies the hammer's properties to another instance.
	/// </summary>
	/// <param name="powerUp">Power up.</param>
	override protected void CopyToPowerUp(PowerUp powerUp)
	{
		base.CopyToPowerUp(powerUp);
		PowerUp_Hammer hammer = powerUp as PowerUp_Hammer;
		if (hammer != null)
		{
			hammer.pickedUp = pickedUp;
			hammer.hammerPrefab = hammerPrefab;
			hammer.rangeDetector = rangeDetector;
			hammer.hitClip = hitClip;
			hammer.attackClip = attackClip;
			hammer.audioMixerGroup = audioMixerGroup;
		}
	}

	/// @cond
	override protected void Update()
	{
		if (player == null)
		{
			base.Update();
		}
		else if (hasChangedDirection)
		{
			if (Time.time > timeToDestroy)
			{
				GameObject.Destroy(this.gameObject);
			}
		}
		else if (Vector3.Dot(transform.forward, initialDirection) < 0)
		{
			hasChangedDirection = true;
			timeToDestroy = Time.time + destroyTimeAfterDirectionChange;
		}
	}

	/// @endcond
	/// <summary>
	/// Uses the hammer.
	/// </summary>
	public override void Use()
	{
		if (inUse)
		{
			return;
		}
		if (initialDirection.sqrMagnitude == 0)
		{
			initialDirection = transform.forward;
		}
		GameObject spawnedHammerPrefab = GameObjectUtils.Instantiate(hammerPrefab, true, player.transform);
		if (spawnedHammerPrefab == null)
		{
			return;
		}
		spawnedHammerPrefab.transform.position = player.transform.position;
		PowerUp_Hammer hammer = AssignCopyToObject(spawnedHammerPrefab, player) as PowerUp_Hammer;
		hammer.gameObject.name = Time.time.ToString();
		if (hammer == null)
		{
			return;
		}
		InternalUse();
		hammer.inUse = true;
		hammer.transform.forward = player.transform.forward;
		hammer.enabled = true;
		hammer.rangeDetector = hammer.GetComponentInChildren<AreaRangeDetector>();
		if (hammer.rangeDetector != null)
		{
			hammer.rangeDetector.listeners += hammer.OnColliderDetected;
		}
		// Play the swing clip
		AudioManager audioManager = AudioManager.instance;
		if (audioManager != null)
		{
			audioManager.PlayFXAtPointInGroup(attackClip, transform.position, audioMixerGroup);
		}
		Animation spawnedHammerAnimation = hammer.GetComponent<Animation>();
		if (spawnedHammerAnimation != null)
		{
			spawnedHammerAnimation.Play();
			Destroy(spawnedHammerPrefab, spawnedHammerAnimation.clip.length);
		}
		else
		{
			Destroy(spawnedHammerPrefab);
		}
	}

	/// <summary>
	/// Stops the hammer hitting and plays the hit clip.
	/// </summary>
	public void StopHitting()
	{
		stopHit = true;
		if (rangeDetector != null)
		{
			rangeDetector.enabled = false;
		}
		// Play the hit clip
		AudioManager audioManager = AudioManager.instance;
		if (audioManager != null)
		{
			audioManager.PlayFXAtPointInGroup(hitClip, transform.position, audioMixerGroup);
		}
	}

	/// <summary>
	/// Makes the hammer swing.
	/// </summary>
	public void StartHitting()
	{
		stopHit = false;
		if (rangeDetector != null)
		{
			rangeDetector.enabled = true;
		}
	}

	/// <summary>
	/// Event called when the range detector is triggered.
	/// </summary>
	/// <param name="rangeDetector">Range detector.</param>
	/// <param name="lastCollider">Collider.</param>
	protected void OnColliderDetected(AreaRangeDetector rangeDetector, Collider lastCollider)
	{
		if (stopHit)
		{
			return;
		}
		if (lastCollider != null && lastCollider.transform.root == transform.root)
		{
			return;
		}
		if (lastCollider != null)
		{
			if (player != null && lastCollider.transform.root == player.transform.root)
			{
				return;
			}
			else if (player != null)
			{
				PlayerActionManager playerActionManager = lastCollider.GetComponentInParent<PlayerActionManager>();
				if (player == playerActionManager)
				{
					return;
				}
			}
			ReactToObjectFalling reactToFalling = lastCollider.transform.GetComponentInChildren<ReactToObjectFalling>();
			if (reactToFalling != null)
			{
				reactToFalling.TransformDropped(transform);
				if (hitListeners != null)
				{
					hitListeners(this, lastCollider.transform);
				}
			}
		}
	}
}
