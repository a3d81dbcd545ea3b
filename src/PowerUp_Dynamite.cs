/*
 * A power-up that, when used, spawns a dynamite prefab at the player's position with its own
 * PowerUp_Dynamite copy, which counts down and explodes. The explosion destroys pieces in a
 * sphere, notifies ReactToObjectFalling on other colliders it hits, reports to explodeListeners,
 * hides meshes, waits for the particles and then destroys itself. A piece touching the dynamite
 * during the countdown sets it off early.
 */
using UnityEngine;
using System.Collections;

public class PowerUp_Dynamite : PowerUp
{
	public delegate void OnDynamiteExploded(PowerUp_Dynamite dynamite, Collider[] targets, int numberOfPieces);

	public static OnDynamiteExploded explodeListeners = null;

	public float secondsToExplode = 2.0f;
	public LayerMask piecesLayer = 0;
	
	public GameObject dynamitePrefab;
	public float explosionRadius = 1.5f;
	public float cameraShakeIntensity = 1.0f;
	protected bool isWaitingToExplode = false;

	public AudioClip fuseClip = null;
	public AudioClip explosionClip = null;

	protected Animation animation = null;

	public virtual void UpdateWarningAnimation()
	{
	}

	/// <summary>
	/// Dynamite settings are copied only when the target is also a PowerUp_Dynamite.
	/// </summary>
	protected override void CopyToPowerUp(PowerUp powerUp)
	{
		base.CopyToPowerUp(powerUp);
		PowerUp_Dynamite dynamite = powerUp as PowerUp_Dynamite;
		if (dynamite != null)
		{
			dynamite.dynamitePrefab = dynamitePrefab;
			dynamite.piecesLayer.value =  piecesLayer.value;
			dynamite.secondsToExplode = secondsToExplode;
			dynamite.explosionRadius = explosionRadius;
			dynamite.cameraShakeIntensity = cameraShakeIntensity;
			dynamite.fuseClip = fuseClip;
			dynamite.explosionClip = explosionClip;
			dynamite.audioMixerGroup = audioMixerGroup;
		}
	}
	/// <summary>
	/// Unlike the base version, this always adds a new component.
	/// </summary>
	protected override PowerUp AssignCopyToObject(GameObject parentObject, PlayerActionManager player_)
	{
		PowerUp_Dynamite newPowerUp = parentObject.AddComponent<PowerUp_Dynamite>();
		CopyToPowerUp(newPowerUp);
		
		if (player_ != null)
		{
			player_.powerUp = newPowerUp;
		}
		return newPowerUp;
	}

	/// <summary>
	/// The spawned copy is also marked in use, so ReleaseFromPlayer leaves it alone until
	/// InternalExplode clears the flag.
	/// </summary>
	public override void Use()
	{
		if (inUse)
			return;

		GameObject dynamite = dynamitePrefab.Instantiate(true);
		dynamite.transform.position = player.transform.position;

		PowerUp_Dynamite dynamiteScript = AssignCopyToObject(dynamite, player) as PowerUp_Dynamite;

		if (dynamiteScript == null)
			return;
		
		dynamiteScript.StartCountDown();


		InternalUse();
		dynamiteScript.inUse = true;

		if (dynamiteScript.player != null &&  dynamiteScript.player.powerUp == this)
		{
			dynamiteScript.player.powerUp = null;
		}
	}
	
	protected void StartCountDown()
	{
		StartCoroutine (InternalCountDown());
	}

	/// <summary>
	/// The clip speed is scaled so the animation fills secondsToExplode. Example: a 1-second clip
	/// with secondsToExplode 2 gets speed 0.5, and 1 / 0.5 = 2, so the wait stays 2 seconds.
	/// </summary>
	protected IEnumerator InternalCountDown()
	{
		isWaitingToExplode = true;
		if (GetComponent<AudioSource>() != null)
		{
			GetComponent<AudioSource>().PlayOneShotRandomized(fuseClip, 0.8f, 1.2f);
		}

		float timeToWait = secondsToExplode;
		if (animation == null)
		{
			animation = GetComponent<Animation>();
		}

		if (animation != null && animation.clip != null)
		{
			AnimationState state = animation[animation.clip.name];
			state.speed = (state.length / (secondsToExplode));
			timeToWait = Mathf.Max(timeToWait, state.length / state.speed);
			animation.Play();
		}

		yield return new WaitForSeconds(timeToWait);

		Explode ();
	}

	/// <summary>
	/// StopAllCoroutines cancels a pending countdown, so an early trigger does not explode a second
	/// time when the timer ends.
	/// </summary>
	public void Explode()
	{
		isWaitingToExplode = false;
		StopAllCoroutines();
		StartCoroutine (InternalExplode());
	}

	/// <summary>
	/// Listeners receive every collider in the sphere, but numberOfPieces counts only colliders
	/// with a Piece on the same object. Meshes are hidden by deactivating their objects, and the
	/// wait covers the longest duration plus start delay of any particle system.
	/// </summary>
	protected IEnumerator InternalExplode()
	{
		Shake cameraShake = Camera.main.GetComponent<Shake>();
		if (cameraShake != null)
		{
			cameraShake.StartShake(cameraShakeIntensity);
		}

		AudioSource audio = GetComponent<AudioSource>();
		if (audio != null)
		{
			audio.PlayOneShotRandomized(explosionClip, 0.8f, 1.2f);
		}

		int numberOfPieces = 0;
		Collider [] hitColliders = Physics.OverlapSphere (transform.position, explosionRadius, piecesLayer.value);
		
		for(int i = 0; i < hitColliders.Length; ++i)
		{
			Piece piece = hitColliders[i].GetComponent<Piece>();
			if (piece != null)
			{
				++numberOfPieces;
				piece.DestroyWithCollision(this.transform);
			}
			else
			{
				ReactToObjectFalling react = hitColliders[i].transform.GetComponentInChildren<ReactToObjectFalling>();
				if (react != null)
				{
					react.TransformDropped(this.transform);
				}
			}
		}

		if (explodeListeners != null)
		{
			explodeListeners(this, hitColliders, numberOfPieces);
		}

		MeshRenderer [] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		for(int i = 0; i < meshRenderers.Length; ++i)
		{
			meshRenderers[i].gameObject.SetActive(false);
		}

		ParticleSystem [] particleSystems = GetComponentsInChildren<ParticleSystem>();
		if (particleSystems.Length > 0)
		{
			float maxTime = 0;
			for(int i = 0; i < particleSystems.Length; ++i)
			{
				ParticleSystem particles = particleSystems[i];
				particles.Play();
				maxTime = Mathf.Max(particles.duration + particles.startDelay, maxTime);
			}

			yield return new WaitForSeconds(maxTime);
		}

		inUse = false;
		this.ReleaseFromPlayer();
	}
	
	/// <summary>
	/// During the countdown any piece collider detonates the dynamite; before pickup the normal
	/// pickup applies, and after pickup other contacts are ignored.
	/// </summary>
	protected override void OnTriggerEnter(Collider other)
	{
		if (isWaitingToExplode && other.GetComponentInParent<Piece>() != null)
		{
			Explode();
		}
		else if (!pickedUp)
		{
			base.OnTriggerEnter(other);
		}
	}
}
