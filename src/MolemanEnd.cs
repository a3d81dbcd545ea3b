using UnityEngine;

public class MolemanEnd : MonoBehaviour 
{
	public Animator animator;
	public Camera cameraToSwitchTo;

	public Vector3 finalPosition;
	public GameObject explosionPrefab;
	public GameObject waterExplosionPrefab;

	public ISteeringAlgorithm gyrocopterSteeringAlgorithm;
	protected SteeringSeek seek;

	public Vector3[] positionsToMoveGyrocopterTo = new Vector3[0];

	public float movementSpeed = 10;
	protected EnemyDamageable enemyDamageable;

	public static int hashed_TR_Start = Animator.StringToHash("TR_Start");

	void Start()
	{
		enemyDamageable = FindObjectOfType<EnemyDamageable>();
		if (enemyDamageable != null)
		{
			enemyDamageable.deathListeners += OnMolemanDead;
		}
	}

	void OnDestroy()
	{
		if (enemyDamageable != null)
		{
			enemyDamageable.deathListeners -= OnMolemanDead;
		}
	}

	protected void OnMolemanDead(EnemyDamageable damageable, int amount)
	{
		if (Camera.main != null)
		{
			Camera.main.gameObject.SetActive(false);
		}
		PieceCreator pieceCreator = FindObjectOfType<PieceCreator>();
		if (pieceCreator != null)
		{
			pieceCreator.StopDroppingPieces();
		}
		if (animator != null)
		{
			animator.SetTrigger(hashed_TR_Start);
		}
	}

	public void OnAnimationEnd()
	{
		LevelManager.instance.EndLevel(true);
	}
}
