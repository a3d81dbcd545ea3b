/*
 * Spawns a batch of pieces on random interior tiles of a panel, one per interval after an initial
 * delay, optionally showing an effect at each tile. A coroutine does the spawning: it knocks off
 * any controller already on the chosen tile, then either clones a falling piece through the
 * panel's PieceCreator or instantiates one directly and reserves the tile. Spawned pieces are
 * tracked through their destroy listeners, so a later batch only tops up to the target count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class CreatePiecesWithEffect : MonoBehaviour 
{
    //InScene:
    public PiecesPanel panel;

	public GameObject piecePrefab;
	public GameObject effectPrefab;
    
    //Privates
    protected PieceCreator creator;

	//public
	public int piecesToCreate = 3;
	public float secondsBefore = 2;
	public float secondsBetweenPieces = 0.3f;

    public bool shouldFall = true;
    public bool shouldDestroyWhenFalling = true;
    
    //This piece
    protected List<Piece> currentPieces = new List<Piece>(); 

	void Start()
	{
	    // creator is looked up once here; until Start runs, or if none exists for the panel,
	    // falling spawns are skipped.
	    creator = PieceCreator.GetPieceCreatorForPanel(panel);
	}

    void OnDestroy()
    {
        // Unsubscribes from every tracked piece so their destroy events no longer call back into
        // this destroyed component.
        for (int i = 0; i < currentPieces.Count; i++)
        {
            currentPieces[i].destroyListeners -= OnPieceDestroyed;
        }

        StopCoroutine(InternalCreatePieces());
    }

	public void CreatePieces()
	{
		// Restarting cancels a batch still in progress, so this component never runs two batches
		// at once.
		StopAllCoroutines();
		StartCoroutine( InternalCreatePieces() );
	}

	private IEnumerator InternalCreatePieces()
	{
		if( secondsBefore > 0 )
			yield return new WaitForSeconds( secondsBefore );

        int rows = panel.rows;
        int columns = panel.columns;

        //Pieces already inscene
        int piecesNeeded = piecesToCreate-currentPieces.Count;

		for( int index = 0; index < piecesToCreate; index++ )
		{
            //Safety
            if (panel == null)
                yield break;
           
            //Find a valid tile:
            PieceTile tile = panel.GetTileAt(Random.Range(1, columns - 1), Random.Range(1, rows- 1));

            //Lighting effect
            if (effectPrefab != null)
            {
                GameObject lightingObject = GameObjectUtils.Instantiate(effectPrefab, true, null);	
                lightingObject.transform.position = tile.transform.position;
            }

            MoveController otherController = panel.ControllerAt(tile);

            if (otherController != null && shouldDestroyWhenFalling)
            {
                ReactToObjectFalling react = otherController.GetComponentInChildren<ReactToObjectFalling>();

                if (react != null)
                    react.TransformDropped(null);
            }

            //Can create new piece:
            if (index < piecesNeeded)
            {
                GameObject pieceObject =null;
                Piece piece =null;

                if (shouldFall)
                {
                    if (creator == null )
                        continue;

                    //A totally new piece:
                    piece = creator.ClonePieceAt(tile , piecePrefab);

                    if (piece != null)
                        pieceObject = piece.gameObject;
                }
                else
                {
                   pieceObject = GameObjectUtils.Instantiate(piecePrefab, true, null);
                   pieceObject.transform.position = tile.transform.position;
                }

                // A failed clone or instantiate ends the whole batch, not just this iteration.
                if (pieceObject == null)
                    yield break;

                pieceObject.transform.Rotate(transform.up, Mathf.RoundToInt((Random.value * 4)) * 360);

                if (!shouldFall)
                {
                    MoveController moveController = pieceObject.GetComponent<MoveController>();

                    if (moveController != null)
                    {
                        moveController.panel = panel;
                        moveController.ReserveTile(tile);
                    }
                }

                if (piece == null)
                    piece = pieceObject.GetComponent<Piece>();

                if (piece != null)
                {
                    currentPieces.Add(piece);
                    piece.destroyListeners += OnPieceDestroyed;
                }
            }
            yield return new WaitForSeconds(secondsBetweenPieces);
        }
	}

    protected void OnPieceDestroyed(Piece piece)
    {
        if (currentPieces.Contains(piece))
            currentPieces.Remove(piece);
    }
}
