// Plain stand-in for NGUI, written from this project's calls.
// UIGrid: lays out its active children in rows of cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;
	public bool repositionNow;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				list.Add(child);
			}
		}
		return list;
	}

	public void AddChild(Transform child)
	{
		child.SetParent(transform, false);
		Reposition();
	}

	public bool RemoveChild(Transform child)
	{
		if (child.parent != transform)
		{
			return false;
		}
		child.SetParent(null);
		Reposition();
		return true;
	}

	public void Reposition()
	{
		repositionNow = false;
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			int column = maxPerLine > 0 ? i % maxPerLine : i;
			int row = maxPerLine > 0 ? i / maxPerLine : 0;
			// Children are always placed left to right in their hierarchy order. NGUI's grid also
			// offers a vertical arrangement and sorting.
			list[i].localPosition = new Vector3(column * cellWidth, -row * cellHeight, 0f);
		}
	}

	protected void Start()
	{
		Reposition();
	}

	protected void Update()
	{
		if (repositionNow)
		{
			Reposition();
		}
	}
}
