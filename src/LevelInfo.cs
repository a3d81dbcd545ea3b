using System.Collections.Generic;
using System.Xml;

public class LevelInfo : UnityEngine.MonoBehaviour
{
	[UnityEngine.RangeAttribute(0.0F, 1.0F)]
	public float changeWeatherProbability;
	[UnityEngine.RangeAttribute(0.0F, 1.0F)]
	public float rainAmount;
	public float timeDifference;
	public LevelRequisites requisites;
	[UnityEngine.HideInInspector]
	public int id = 1;
	public string internalName = string.Empty;
	public List<Piece.PieceType> pieceTypesUnlocked = new List<Piece.PieceType>();
	public List<Piece.PieceItem> pieceItemsUnlocked = new List<Piece.PieceItem>();

	public void LoadFromXml(XmlNode node, bool readAllInfo = true)
	{
		if (node == null)
		{
			return;
		}

		id = int.Parse(node.Attributes["id"].Value);
	}

	public void SaveToXml(XmlElement root)
	{
		if (root == null)
		{
			return;
		}
	}
}
