using UnityEngine;
using System;
using System.Collections;

public class GyrocopterEnd : MonoBehaviour 
{
	public Camera cameraToSwitchTo;
	public Vector3 finalPosition;

	public GameObject explosionPrefab;
	public GameObject waterExplosionPrefab;

	public ISteeringAlgorithm gyrocopterSteeringAlgorithm;
	protected SteeringSeek seek;
	public Vector3[] positionsToMoveGyrocopterTo = new Vector3[0];

	public float movementSpeed = 10;
	protected Gyrocopter gyrocopter;
	protected PiecesPanel panel;

	public GameObject skipUIToActivate;

	protected bool lastHitDone;

	void Start()
	{
		gyrocopter = FindObjectOfType<Gyrocopter>();
		if (gyrocopter != null && gyrocopter.damageable != null)
		{
			gyrocopter.damageable.deathListeners += OnGyrocopterDead;
			panel = gyrocopter.panel;
		}
		seek = gyrocopterSteeringAlgorithm.GetComponent<SteeringSeek>();
		Firework.hitListeners += OnFireworkHitGyrocopter;
	}

	void OnDestroy()
	{
		if (gyrocopter != null && gyrocopter.damageable != null)
		{
			gyrocopter.damageable.deathListeners -= OnGyrocopterDead;
		}
		Firework.hitListeners -= OnFireworkHitGyrocopter;
	}

	protected void OnGyrocopterDead(EnemyDamageable damageable, int numberOfHits)
	{
		if (cameraToSwitchTo != null)
		{
			Camera.main.gameObject.SetActive(false);
			cameraToSwitchTo.gameObject.SetActive(true);
			cameraToSwitchTo.enabled = true;
			LookAtTarget lookAtTarget = cameraToSwitchTo.gameObject.AddComponent<LookAtTarget>();
			lookAtTarget.target = gyrocopter.transform;
			lookAtTarget.speed = 1;
		}
		PieceCreator pieceCreator = PieceCreator.GetPieceCreatorForPanel(panel);
		if (pieceCreator != null)
		{
			pieceCreator.StopDroppingPieces();
		}
		UIStack uiStack = UIStack.instance;
		if (uiStack != null)
		{
			uiStack.PopAll();
		}
		if (skipUIToActivate != null)
		{
			skipUIToActivate.SetActive(true);
		}
		StartCoroutine(PlayDeathSequence());
	}

	protected void OnFireworkHitGyrocopter()
	{
		if (!gyrocopter.damageable.isDead)
		{
			return;
		}
		lastHitDone = true;
	}

	protected IEnumerator PlayDeathSequence()
	{
		while (!lastHitDone)
		{
			yield return null;
		}
		gyrocopter.agent.steeringAlgorithm = gyrocopterSteeringAlgorithm;
		seek.targetPos = gyrocopter.transform.position;
		gyrocopter.agent.maxSpeed = movementSpeed;
		gyrocopter.agent.maxAcceleration = movementSpeed * 5;
		Destroy(gyrocopter.GetComponent<LookAtMovementDirection>());
		yield return new WaitForSeconds(0.5f);
		for (int i=0; i<positionsToMoveGyrocopterTo.Length; i++)
		{
			yield return StartCoroutine(GoToPosition(positionsToMoveGyrocopterTo[i]));
		}
		gyrocopter.agent.maxSpeed = movementSpeed;
		gyrocopter.agent.maxAcceleration = movementSpeed * 5;
		yield return StartCoroutine(GoToPosition(finalPosition));
		GameObject explosion = GameObjectUtils.Instantiate(explosionPrefab, true, null);
		explosion.transform.position = gyrocopter.transform.position;
		if (waterExplosionPrefab != null)
		{
			GameObject waterExplosion = GameObjectUtils.Instantiate(waterExplosionPrefab, true, null);
			waterExplosion.transform.position = gyrocopter.transform.position;
		}
		yield return new WaitForSeconds(0.5f);
		if (cameraToSwitchTo != null)
		{
			Destroy(cameraToSwitchTo.GetComponent<LookAtTarget>());
		}
		gyrocopter.gameObject.SetActive(false);
		yield return new WaitForSeconds(5.0f);
  		LevelManager.instance.EndLevel(true);
	}

	public IEnumerator GoToPosition(Vector3 position)
	{
		seek.targetPos = position;
		seek.target = null;
		bool goingToPosition = true;
		seek.callOnArrive = () => {goingToPosition = false;};
		while (goingToPosition)
		{
			gyrocopter.transform.RotateAround(gyrocopter.transform.position + UnityEngine.Random.insideUnitSphere, gyrocopter.transform.up + UnityEngine.Random.insideUnitSphere * 0.2f, -800 * Time.deltaTime);
			yield return null;
		}
	}
}
