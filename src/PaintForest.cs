/*
 * On wake, including in the editor, gives each child ModifyVertexColor a random colour between the
 * first two entries of colors.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PaintForest : MonoBehaviour {

    private ModifyVertexColor[] modifiableMeshes = new ModifyVertexColor[0];

    public Color32[] colors = new Color32[2];

	// Use this for initialization
	void Awake () {
        UpdateColors();
	}

    private void UpdateColors()
    {
        modifiableMeshes = GetComponentsInChildren<ModifyVertexColor>();

        if (colors.Length == 0) return;

        for (int i = 0; i < modifiableMeshes.Length; i++)
        {
            // Color32.Lerp blends each channel: black and (200,100,0) at t=0.5 give (100,50,0).
            Color32 color = Color32.Lerp(colors[0], colors[Mathf.Min(1, colors.Length - 1)], Random.Range(0.0f, 1.0f));
            modifiableMeshes[i].ApplyColor(color);
        }
    }
}
