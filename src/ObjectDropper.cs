using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectDropper : MonoBehaviour
{
	protected PieceTile mTargetTile;
	protected Vector3 targetTilePosition;
	public GameObject shadowObject;
	public Projector shadowProjector;
	public LayerMask tilesLayerMask;
	protected MoveController moveController;
	protected bool controllerCanBeMovedInitially;
	public float heightThreshold = 1.0f;
	protected bool heightThresholdSurpassed;
	public ParticleSystem[] dustParticleSystems = new ParticleSystem[0];
	protected Vector3 gravity;
	protected float currentSpeed;
	protected Coroutine growShadowCoroutine;
	public float fallingSpeedFactor = 1.0f;

	protected float mDistanceToTile;
	public float shakeOnLanding = 0.04f;

	public bool hitPlayersNear = true;

	//---------------------------------------------------------------------

	public PieceTile targetTile {
		get { return mTargetTile; }
		set {
			mTargetTile = value;
			if ( mTargetTile != null ) {
				targetTilePosition = mTargetTile.transform.position;
			}
		}
	}

	public float distanceToTile {
		get { return mDistanceToTile; }
		protected set { mDistanceToTile = value; }
	}

	//---------------------------------------------------------------------

	void Awake() {
		moveController = GetComponentInParent<MoveController>();	
	}

	void Start() {
		StartFalling();
	}

	//---------------------------------------------------------------------

	public void StartFalling() {
		gravity = Physics.gravity;
		currentSpeed = 0;

		// Enable the projector.
		if ( shadowProjector != null ) {
			shadowProjector.enabled = true;
		}

		// Find a tile under us if we didn't assign one already.
		RaycastHit raycastHit;
		if ( targetTile == null &&
			 Physics.Raycast( transform.position + Vector3.down*20, Vector3.up, out raycastHit, 20 ) ) {
			targetTile = raycastHit.collider.GetComponent<PieceTile>();
		}

		// Update info on the tile: it will not be able to accept an object while this is falling, if it is.
		if ( targetTile != null ) {
			targetTile.isAnyObjectFalling = true;
		}

		// Check if we are near enough to the tile to block it and expel movement controllers on top.
		heightThresholdSurpassed = false;
		if ( moveController != null ) {
			moveController.isOnTheAir = true;
			if ( targetTile != null ) {
				Vector3 thisHeight = moveController.transform.position;
				heightThresholdSurpassed = (thisHeight - targetTilePosition).magnitude <= heightThreshold;
				if ( heightThresholdSurpassed ) {
					moveController.ReserveTile( targetTile );
				}
			}
		}

		MarkTile();
	}

	//---------------------------------------------------------------------

	void Update() {
		if ( targetTile == null ) {
			return;
		}

		// Check if we are on the tile: in that case stop falling.
		Transform fallingTransform = moveController != null ? moveController.transform : transform;
		Vector3 thisHeight = fallingTransform.position;
		if ( thisHeight.y <= targetTilePosition.y ) {
			// Shake the camera.
			if ( shakeOnLanding > 0.0f ) {
				Shake.StartCameraShake( shakeOnLanding );
			}
			RejectControllersBelow();

			// Update the tile.
			if ( moveController != null ) {
				moveController.ReserveTile( targetTile );
			}

			// Warp to targetTile.
			fallingTransform.position = targetTilePosition;

			// Particles.
			for ( int i = 0;i < dustParticleSystems.Length;i++ ) {
				ParticleSystem particle = dustParticleSystems[i];
				particle.Stop();
				particle.transform.position = transform.position;
				particle.Play();
			}

			// Inform parents that we have finished falling.
			WaitToDestroy();
			return;
		}

		// Update how far we are from the target tile.
		distanceToTile = (thisHeight - targetTilePosition).magnitude;

		// Check if we are near enough to the tile to block it and expel movement controllers on top.
		if ( !heightThresholdSurpassed && distanceToTile <= heightThreshold ) {
			// Expulsion.
			RejectControllersBelow(true);

			// Update the target tile so that controllers can't move into it while it's falling.
			if ( moveController != null ) {
				moveController.ReserveTile( targetTile );
			}

			// Note that we have surpassed the height threshold.
			heightThresholdSurpassed = true;
		}

		// Apply 'gravity'.
		if ( fallingSpeedFactor > 0 ) {
			currentSpeed += gravity.y * Time.deltaTime;
			fallingTransform.position = Vector3.MoveTowards( thisHeight, targetTilePosition, Mathf.Abs(currentSpeed*Time.deltaTime) );
		}
	}

	//---------------------------------------------------------------------

	protected void RejectControllersBelow( bool explodeOnly = false ) {
		if ( moveController == null ) {
			return;
		}
		bool controllerBelowRejected = false;
		MoveController controllerBelow = moveController.panel.ControllerAt(targetTile);
		if ( controllerBelow != moveController && controllerBelow != null ) {
			// Check for valid reject positions.
			Vector3 rejectionOffset = controllerBelow.transform.position - transform.position;
			int xRejection = rejectionOffset.x < 0 ? -1 : ( rejectionOffset.x > 0 ? 1 : 0 );
			int yRejection = rejectionOffset.z < 0 ? -1 : ( rejectionOffset.z > 0 ? 1 : 0 );

			// Try and reject.
			if ( explodeOnly || !controllerBelow.RejectedTo( xRejection, yRejection ) ) {
				// If we were unable to reject the controller (no space to be rejected to, for instance)
				// deal damage to it
				ReactToObjectFalling reaction = controllerBelow.GetComponentInChildren<ReactToObjectFalling>();
				if ( reaction != null ) {
					controllerBelowRejected = true;
					reaction.TransformDropped( transform );
				}
			}
		}

		// Damage players near the center.
		if ( controllerBelowRejected && hitPlayersNear ) {
			List<MoveController> neighbours = moveController.panel.ControllerAtNeighbours( targetTile );
			for ( int i=0; i<neighbours.Count; ++i ) {
				PlayerMoveController playerController = neighbours[i] as PlayerMoveController;
				if ( playerController == null ) {
					continue;
				}
				ReactToObjectFalling reaction = playerController.GetComponentInChildren<ReactToObjectFalling>();
				if ( reaction != null ) {
					reaction.TransformDropped( transform );
				}
			}
		}
	}

	//---------------------------------------------------------------------

	void WaitToDestroy() {
		// Inform parents that we have finished falling.
		SendMessageUpwards( "OnObjectDropped", SendMessageOptions.DontRequireReceiver );

		// Remove the shadow.
		if ( shadowObject != null ) {
			shadowObject.SetActive( false );
		}
		if ( shadowProjector != null ) {
			shadowProjector.enabled = false;
		}

		// Update our controller.
		if ( moveController != null ) {
			moveController.isOnTheAir = false;
		}

		// Update the targetTile.
		PiecesPanel panel = null;
		if ( targetTile != null ) {
			panel = targetTile.panel;
			targetTile.isAnyObjectFalling = false;
		}
		if ( panel == null && moveController != null && moveController.targetTile != null ) {
			panel = moveController.targetTile.panel;
		}

		if ( panel != null ) {
			StartCoroutine( CheckPanelFull(panel) );
		}

		// Stop this script.
		targetTile = null;
		if ( growShadowCoroutine != null ) {
			StopCoroutine( growShadowCoroutine );
		}
		enabled = false;
	}

	protected IEnumerator CheckPanelFull( PiecesPanel panel ) {
		yield return null;
		if ( panel != null ) {
			panel.CheckNoTilesLeft();
		}
	}

	//---------------------------------------------------------------------

	public void MarkTile() {
		if ( shadowObject == null ) {
			return;
		}
		if ( shadowObject.activeInHierarchy ) {
			return;
		}

		shadowObject.gameObject.SetActive(true);
		if ( shadowProjector != null ) {
			shadowProjector.enabled = true;
		}

		growShadowCoroutine = StartCoroutine( GrowShadow() );
	}

	protected IEnumerator GrowShadow() {
		Vector3 initialSize = new Vector3(0.0001f,0.0001f,0.0001f);
		RaycastHit hit;
		if ( !Physics.Raycast( transform.position, Vector3.down, out hit, 20, tilesLayerMask.value ) ) {
			yield break;
		}

		Vector3 targetTilePosition = hit.point - Vector3.up*0.15f;
		float initialHeight = (transform.position - targetTilePosition).magnitude;
		float initialShadowSize = 0;
		float targetShadowSize = 0.5f;

		while ( true ) {
			if ( shadowObject == null ) {
				yield break;
			}
			yield return null;
			shadowObject.transform.position = targetTilePosition;
			shadowObject.transform.localScale = Vector3.Lerp( initialSize, Vector3.one, 1-(distanceToTile/initialHeight) );
			if ( shadowProjector != null ) {
				shadowProjector.orthographicSize = Mathf.Lerp( initialShadowSize, targetShadowSize, 1-(distanceToTile/initialHeight) );
			}
		}
	}
}
