/*
 * Creates one item slot from the prefab for each player at Start and assigns that player to it.
 * Each slot sits verticalSpace lower and horizontalSpace further left than the one before.
 */
using UnityEngine;


/// <summary>
/// UI for the inventories
/// </summary>

public class PlayersInventoryUI : MonoBehaviour
{
	public GameObject playerItemUIPrefab;

	protected GameObject[] itemUIObjects = new GameObject[0];
	public float horizontalSpace;
	public bool separateFromCenter;
	public float verticalSpace = 100f;

	void Start()
	{
		PlayerActionManager [] players = PlayerActionManager.GetPlayers();
		int playerCount = players.Length;
		itemUIObjects = new GameObject[playerCount];

		Vector3 currentPos = Vector3.zero;
		// Shifts the first slot up and right; e.g. 2 players with vertical spacing 100 sit at y 50
		// and -50.
		if(separateFromCenter)
		{
			currentPos.y += verticalSpace / playerCount;
			currentPos.x += horizontalSpace / playerCount;
		}

		for(int i = 0; i < playerCount; i ++)
		{
			GameObject itemUIObject = GameObjectUtils.Instantiate(playerItemUIPrefab, true, transform);
		   	itemUIObjects[i] = itemUIObject;
		   	itemUIObject.transform.localScale = Vector3.one;

		   	itemUIObject.transform.localPosition = currentPos;

		   	PlayerItemUI itemUI = itemUIObject.GetComponent<PlayerItemUI>();
		   	if(itemUI != null)
		   	{
		   		itemUI.player = players[i];
		   	}

			currentPos.y -= verticalSpace;
		   	currentPos.x -= horizontalSpace;
		}
	}
}
