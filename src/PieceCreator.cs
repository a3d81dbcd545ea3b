/*
 * Spawns pieces above random free tiles of one panel: first a burst of startingPieces spaced by
 * timeBetweenInitialBlocks, then one every timeBetweenBlocks until the scene ends. Start picks the
 * interval from the player count and, if the level hasn't begun, waits for it to start. Each level
 * end shortens the interval. Pieces take a random type and item from LevelManager's lists, and
 * their ObjectDropper is aimed at the chosen tile. A static list registers each live creator so
 * one can be looked up by panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class PieceCreator : MonoBehaviour
{
	public PiecesPanel panel;
	public GameObject piecePrefab;
	public bool sendCubesAtStart = true;
	public float timeBetweenInitialBlocks = 0.2f;
	public int startingPieces = 9;

	protected float startingTime = 3.0f;
	public float timeBetweenBlocks = 3.0f;
	public float singlePlayerTimeBetweenBlocks = -1.0f;
	public float initialHeight = 12.0f;

	/// <summary>
	/// Single-player scale for the level-end cut: a timeDifference of 0.5 takes 0.2 seconds off.
	/// </summary>
	public static float timeFactorSinglePlayer = 0.4f;

	protected List<Piece.PieceType> typesAvailable = new List<Piece.PieceType>();
	protected List<Piece.PieceItem> itemsAvailable = new List<Piece.PieceItem>();

	protected static List<PieceCreator> creators = new List<PieceCreator>();
	public static PieceCreator GetPieceCreatorForPanel( PiecesPanel panel ) {
		for ( int i=0; i<creators.Count; ++i ) {
			if ( creators[i].panel == panel ) {
				return creators[i];
			}
		}
		return null;
	}

	//---------------------------------------------------------------------

	void Awake() {
		creators.Add(this);
	}

	//---------------------------------------------------------------------

	void Start () {
		if ( PlayerActionManager.GetPlayers().Length > 1 ) {
			startingTime = timeBetweenBlocks;
		} else {
			// A negative single-player interval, such as the default -1, falls back to
			// timeBetweenBlocks; with two or more players, timeBetweenBlocks is always used.
			if ( singlePlayerTimeBetweenBlocks < 0 ) {
				startingTime = timeBetweenBlocks;
			} else {
				startingTime = singlePlayerTimeBetweenBlocks;
			}
		}
		timeBetweenBlocks = startingTime;


		// Without a panel or a prefab the creator never subscribes, so nothing is dropped.
		if ( panel == null || piecePrefab == null ) {
			return;
		}

		{
			typesAvailable = LevelManager.instance.pieceTypesAvailable;
			itemsAvailable = LevelManager.instance.pieceItemsAvailable;
		}

		LevelManager level = LevelManager.instance;
		if ( level != null ) {
			// If the level is already running, dropping starts now; otherwise StartDroppingPieces
			// waits for the start event.
			if ( LevelManager.instance.hasStarted ) {
				StartDroppingPieces();
			} else {
				level.startListeners += StartDroppingPieces;
			}

			level.levelEndListeners += OnLevelEnded;
		}
	}

	void OnDestroy() {
		LevelManager level = LevelManager.instance;
		if ( level != null ) {
			level.startListeners -= StartDroppingPieces;
			level.sceneEndListeners -= OnSceneEnded;
			level.levelEndListeners -= OnLevelEnded;
		}

		creators.Remove(this);
	}

	//---------------------------------------------------------------------

	protected void OnLevelEnded( LevelInfo levelInfo ) {
		// Change difficulty of the game
		if ( levelInfo != null ) {
			if ( PlayerActionManager.GetPlayers().Length > 1 ) {
				// Example: 3.0 seconds with a timeDifference of 0.5 becomes 2.5, and the running
				// drop loop uses the new value at its next wait.
				timeBetweenBlocks -= levelInfo.timeDifference;
			} else {
				timeBetweenBlocks -= levelInfo.timeDifference * timeFactorSinglePlayer;
			}
		}
	}

	protected void OnSceneEnded( LevelInfo levelInfo ) {
		StopDroppingPieces();
	}

	public void StartDroppingPieces( LevelInfo levelInfo = null ) {
		if ( LevelManager.instance != null ) {
			// Removing before adding keeps a single subscription however often dropping is
			// restarted.
			LevelManager.instance.sceneEndListeners -= OnSceneEnded;
			LevelManager.instance.sceneEndListeners += OnSceneEnded;
		}

		// Restarts both sequences from scratch and also stops any CreateSeveralPieces burst in
		// progress.
		StopAllCoroutines();
		StartCoroutine( InternalCreatePieces( startingPieces ) );
		StartCoroutine( InternalDropPieces() );
	}
	public void StopDroppingPieces() {
		StopAllCoroutines();
	}

	//---------------------------------------------------------------------

	protected System.Collections.IEnumerator InternalDropPieces() {
		// This loop runs alongside the initial burst, and its first piece comes one frame plus one
		// interval after the start.
		yield return null;

		while( true ) {
			yield return new WaitForSeconds( timeBetweenBlocks );
			CreatePiece( piecePrefab );
		}
	}
	protected System.Collections.IEnumerator InternalCreatePieces( int amount ) {
		for ( int i=0; i<amount; ++i ) {
			CreatePiece( piecePrefab );
			yield return new WaitForSeconds( timeBetweenInitialBlocks );
		}
	}

	//---------------------------------------------------------------------

	public Piece CreatePiece( GameObject prefabToClone = null ) {
		// Integer Random.Range excludes its upper bound, so each list entry has the same chance.
		return CreatePiece(
				typesAvailable[Random.Range(0, typesAvailable.Count)],
				itemsAvailable[Random.Range(0, itemsAvailable.Count)],
				prefabToClone
			);
	}

	public void CreateSeveralPieces( int numberOfPieces, GameObject prefabToClone = null ) {
		StartCoroutine( InternalCreatePieces( numberOfPieces ) );		
	}

	public virtual Piece CreatePiece( Piece.PieceType type, Piece.PieceItem item, GameObject prefabToClone = null ) {
		if ( prefabToClone == null ) {
			prefabToClone = piecePrefab;
		}
		if ( prefabToClone == null ) {
			return null;
		}
		// Even with an explicit type and item, an empty type or item list makes this return null,
		// as does a missing prefab or a lack of free tiles.
		if ( itemsAvailable == null || itemsAvailable.Count == 0 ||
			 typesAvailable == null || typesAvailable.Count == 0 ) {
			return null;
		}
		
		// Get the tile.
		PieceTile tile = panel.GetRandomFreeTile(false);
		if ( tile == null ) {
			return null;
		}

		// Instantiate a new piece.
		GameObject piece = GameObjectUtils.Instantiate<GameObject>( prefabToClone );

		Vector3 pos = tile.transform.position;
		// The piece starts initialHeight above the tile, and its ObjectDropper brings it down.
		pos.y += initialHeight;
		piece.transform.position = pos;

		// Rotate piece based on the panel angle.
		Piece.PieceType pieceType = type;
		piece.transform.rotation = panel.transform.rotation;
		if ( pieceType != Piece.PieceType.Water &&
			 pieceType != Piece.PieceType.Gem ) {
			 // Random.Range(0,4) gives 0 to 3 quarter turns about the panel's up axis; Water and
			 // Gem keep the panel's rotation.
			 piece.transform.Rotate( panel.transform.up,90.0f * Random.Range(0,4) );
		}

		Piece pieceScript = piece.GetComponent<Piece>();
		if ( pieceScript != null ) {
			ObjectDropper dropper = pieceScript.gameObject.GetComponentInChildren<ObjectDropper>();
			if ( dropper != null ) {
				dropper.enabled = true;
				// The tile is set before the dropper's Start, so StartFalling won't raycast to
				// find one.
				dropper.targetTile = tile;
			}
			pieceScript.type = pieceType;
			pieceScript.item = item;
		}

		MoveController controller = piece.GetComponent<MoveController>();
		if ( controller != null ) {
			// Initialize the controller.
			controller.panel = panel;
		}

		return pieceScript;
	}
	public Piece CreatePieceAt( int x, int y, Piece.PieceType type = Piece.PieceType.None, Piece.PieceItem item = Piece.PieceItem.None, GameObject prefabToClone = null ) {
		// The piece is first placed over a random free tile, so this returns null when no tile is
		// free, even if (x,y) exists.
		Piece piece = CreatePiece( type, item, prefabToClone );
		if ( piece == null ) {
			return null;
		}


		// Get the tile.
		PieceTile tile = panel.GetTileAt(x,y);
		if ( tile == null ) {
			Destroy( piece.gameObject );
			return null;
		}


		// Place the piece above the tile.
		Vector3 pos = tile.transform.position;
		pos.y += initialHeight;
		piece.transform.position = pos;

		ObjectDropper dropper = piece.gameObject.GetComponentInChildren<ObjectDropper>();
		if ( dropper != null ) {
			dropper.enabled = true;
			dropper.targetTile = tile;
			// Falling runs again with the chosen tile, so that tile is flagged right away as
			// having an object falling onto it.
			dropper.StartFalling();
		}

		return piece;
	}

	public Piece ClonePieceAt( PieceTile tile, GameObject prefabToClone = null ) {
		if ( tile == null || prefabToClone == null ) {
			return null;
		}

		Piece scriptAtPrefab = prefabToClone.GetComponent<Piece>();
		Piece pieceScript = null;
		if ( scriptAtPrefab != null ) {
			// A prefab with a Piece passes on its stored type and item; a prefab without one falls
			// back to a random piece on a random tile.
			pieceScript = CreatePieceAt( tile.x, tile.y, scriptAtPrefab.type, scriptAtPrefab.item, prefabToClone );
		} else {
			pieceScript = CreatePiece( prefabToClone );
		}

		return pieceScript;
	}
}
