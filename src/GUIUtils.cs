/*
 * Draws a solid-colour rectangle through a one-pixel texture that is created and destroyed on
 * every call.
 */
using UnityEngine;

public class GUIUtils
{
	public static void DrawQuad(Rect position, Color color)
	{
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, color);
		texture.Apply();
		GUI.DrawTexture(position, texture);
		Object.Destroy(texture);
	}
}
