// Plain stand-in for NGUI, written from this project's calls.
// Widgets that keep their values: UIWidget, UILabel, UISprite, UITexture, UIPanel; NGUITools.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Vector3 worldCenter
	{
		get { return transform.position; }
	}

	public void MakePixelPerfect()
	{
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
	public void SetDirty()
	{
	}

	public void RebuildAllDrawCalls()
	{
	}
}

public static class NGUITools
{
	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}
}
