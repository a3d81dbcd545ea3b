/*
 * Per-level settings component that round-trips through XML attributes on a Level element.
 * LoadFromXml reads the id and, unless told otherwise, the weather values and the comma-separated
 * unlocked piece types and items. SaveToXml writes the same attributes back with XmlConvert and
 * enum names, so the saved text parses again on load.
 */
using System.Collections.Generic;
using System.Xml;

public class LevelInfo : UnityEngine.MonoBehaviour
{
	[UnityEngine.Range(0.0F, 1.0F)]
	public float changeWeatherProbability;
	[UnityEngine.Range(0.0F, 1.0F)]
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
		// With readAllInfo false only the id is read, and every other field keeps its current
		// value.
		if (!readAllInfo)
		{
			return;
		}

		internalName = node.Attributes["internalName"].Value;
		changeWeatherProbability = XmlConvert.ToSingle(node.Attributes["changeWeatherProbability"].Value);
		rainAmount = XmlConvert.ToSingle(node.Attributes["rainAmount"].Value);
		timeDifference = XmlConvert.ToSingle(node.Attributes["timeDifference"].Value);
		pieceTypesUnlocked = ReadList<Piece.PieceType>(node, "pieceTypesUnlocked");
		pieceItemsUnlocked = ReadList<Piece.PieceItem>(node, "pieceItemsUnlocked");
	}

	/// <summary>
	/// Splits a comma list of enum member names. RemoveEmptyEntries makes an empty attribute give
	/// an empty list, and an unknown name makes Enum.Parse throw.
	/// </summary>
	static List<T> ReadList<T>(XmlNode node, string name) where T : struct
	{
		List<T> list = new List<T>();
		foreach (string value in node.Attributes[name].Value.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
		{
			list.Add((T)System.Enum.Parse(typeof(T), value));
		}
		return list;
	}

	public void SaveToXml(XmlElement root)
	{
		if (root == null)
		{
			return;
		}

		// SetAttribute replaces existing values, so saving twice to the same element overwrites
		// the attributes rather than duplicating them.
		XmlElement node = XMLHelper.GetOrCreateElementWithAttribute(root, root.OwnerDocument, "Level", "id", id.ToString());
		node.SetAttribute("internalName", internalName);
		node.SetAttribute("changeWeatherProbability", XmlConvert.ToString(changeWeatherProbability));
		node.SetAttribute("rainAmount", XmlConvert.ToString(rainAmount));
		node.SetAttribute("timeDifference", XmlConvert.ToString(timeDifference));
		node.SetAttribute("pieceTypesUnlocked", string.Join(",", pieceTypesUnlocked));
		node.SetAttribute("pieceItemsUnlocked", string.Join(",", pieceItemsUnlocked));
	}
}
