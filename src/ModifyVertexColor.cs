/*
 * Paints every vertex of this object's mesh in one colour, rewriting vertex colours only when the
 * colour differs from the last one applied.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ModifyVertexColor : MonoBehaviour
{

    public Color32 _color = new Color32(255, 255, 255, 255);
    /// <summary>
    /// This field starts white, so a first call with white writes nothing and leaves the mesh's
    /// existing vertex colours.
    /// </summary>
    private Color32 savedColor = new Color32(255, 255, 255, 255);

    public void ApplyColor(Color32 color)
    {
        var meshFilter = GetComponent<MeshFilter>();
        // Reading mesh rather than sharedMesh gives this object its own mesh instance, so tinting
        // does not reach other users of the asset.
        var mesh = meshFilter.mesh;

        _color = color;
        if (!color.Equals(savedColor))
        {
            savedColor = color;
            var vertexColors = new Color32[mesh.vertices.Length];
            for (int i = 0; i < vertexColors.Length; i++)
            {
                vertexColors[i] = savedColor;
            }
            mesh.colors32 = vertexColors;
        }
    }
}
