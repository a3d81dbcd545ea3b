using UnityEngine;
using System.Collections.Generic;

public class PieceAppearanceManager : MonoBehaviour
{
	[System.Serializable]
	public struct PieceTypeToPrefab
	{
		public Piece.PieceType type;
		public GameObject prefab;
	}

	[System.Serializable]
	public struct PieceItemToPrefab
	{
		public Piece.PieceItem item;
		public GameObject prefab;
	}

	protected static PieceAppearanceManager mInstance;
	public static PieceAppearanceManager instance
	{
		get { return mInstance; }
	}

	public List<PieceTypeToPrefab> typesToPrefabs = new List<PieceTypeToPrefab>();
	public List<PieceItemToPrefab> itemsToPrefabs = new List<PieceItemToPrefab>();
	
	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	/// <summary>
	/// Updates the mesh of a given piece based on it's current type
	/// </summary>
	/// <returns>The the GameObject instantiated as child of the piece</returns>
	/// <param name="piece">Piece.</param>
	public GameObject UpdatePieceByType(Piece piece)
	{
		if (piece == null)
		{
			return null;
		}

		for (int i = 0; i < typesToPrefabs.Count; i++)
		{
			if (typesToPrefabs[i].type == piece.type)
			{
				GameObject go = GameObjectUtils.Instantiate(typesToPrefabs[i].prefab, true, piece.pieceParent);
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				Vector3 euler = go.transform.eulerAngles;
				euler.y += Random.Range(0, 4) * 90;
				go.transform.eulerAngles = euler;
				return go;
			}
		}

		return null;
	}

	/// <summary>
	/// Updates the item (a child of the given piece) based on it's current item
	/// </summary>
	/// <returns>The the GameObject instantiated as child of the piece</returns>
	/// <param name="piece">Piece.</param>
	public GameObject UpdatePieceByItem(Piece piece)
	{
		if (piece == null)
		{
			return null;
		}

		for (int i = 0; i < itemsToPrefabs.Count; i++)
		{
			if (itemsToPrefabs[i].item == piece.item)
			{
				GameObject go = GameObjectUtils.Instantiate(itemsToPrefabs[i].prefab, true, piece.itemParent);
				go.transform.localPosition = Vector3.zero;
				return go;
			}
		}
		return null;
	}
}
