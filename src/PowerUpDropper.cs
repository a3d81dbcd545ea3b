/*
 * Spawns power-ups as rewards for combos. Every PanelValidator found at Start reports combos here,
 * and each combo spawns the prefab with the largest piecesRequired the combo reaches, on a random
 * free border tile of that validator's panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerUpDropper : MonoBehaviour
{
	[System.Serializable]
	public struct PiecesForItem
	{
		public int piecesRequired;
		public GameObject itemPrefab;
	}
	
	public PiecesForItem[] itemPrefabs = new PiecesForItem[0];
	
	//Use this for initialization
	void Start()
	{
		List<PanelValidator> validators = PanelValidator.GetPanelValidators();
		for(int i = 0; i < validators.Count; ++i)
		{
			PanelValidator validator = validators[i];
			validator.comboListeners += OnComboDone;
		}
	}
	
	void OnDestroy()
	{
		List<PanelValidator> validators = PanelValidator.GetPanelValidators();
		for(int i = 0; i < validators.Count; ++i)
		{
			PanelValidator validator = validators[i];
			validator.comboListeners -= OnComboDone;
		}
	}
	
	/// <summary>
	/// Example: entries {3,A}, {5,B}, {8,C} with a combo of 6 choose B, and a combo of 2 chooses
	/// nothing, so no prefab is spawned. Entries with piecesRequired of zero or less are never
	/// chosen, and among equal requirements the first entry wins.
	/// </summary>
	protected void OnComboDone(PanelValidator validator, List<Piece> pieces, ComboInfo comboInfo)
	{
		int piecesAmount = comboInfo.amount;
		
		PiecesForItem pieceForItem;
		
		pieceForItem.itemPrefab = null;
		pieceForItem.piecesRequired = 0;
		
		for(int i = 0; i < itemPrefabs.Length; ++i)
		{
			PiecesForItem currentPieceForItem = itemPrefabs[i];
			if (piecesAmount >= currentPieceForItem.piecesRequired && currentPieceForItem.piecesRequired > pieceForItem.piecesRequired)
			{
				pieceForItem.piecesRequired = currentPieceForItem.piecesRequired;
				pieceForItem.itemPrefab = currentPieceForItem.itemPrefab;
			}
		}
		
		CreatePowerUp(validator.piecesPanel, pieceForItem.itemPrefab);
	}
	
	/// <summary>
	/// Nothing is spawned without a prefab, a panel or a free border tile.
	/// </summary>
	protected void CreatePowerUp(PiecesPanel panel, GameObject prefab)
	{
		if (prefab == null || panel == null)
			return;
		
		PieceTile tile = panel.GetRandomFreeBorderTile();
		if (tile == null)
			return;
		
		GameObject newObject = prefab.Instantiate(true);
		
		newObject.transform.position = tile.transform.position;
	}
}
