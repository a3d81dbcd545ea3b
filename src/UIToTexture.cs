using UnityEngine;

using System.Collections.Generic;

public class UIToTexture : MonoBehaviour {

    protected Camera uiCamera;
    protected Renderer renderer;
    protected Material material;

    public bool shouldUpdate = false;

    protected Vector3[] verts = new Vector3[0];

    [System.Serializable]
    public struct UVsAndScale {
        public Vector2 UVs;
        public float scale;
    }

    protected static Dictionary<Mesh, UVsAndScale> skinnedMeshesToUVs = new Dictionary<Mesh, UVsAndScale>();

    void Start() {
        Initialize();
    }

    /// <summary>
    /// Initializes itself and updates the location of the rendering texture.
    /// </summary>
    public void Initialize() {
        if (uiCamera == null) {
            uiCamera = UIToTextureCamera.camera;
        }

        renderer = GetComponentInChildren<Renderer>();

        if (renderer != null) {
            material = renderer.sharedMaterial;
        }

        UpdateTexture();
    }

    void Update() {
        if (shouldUpdate) {
            UpdateTexture();
        }
    }
    
    /// <summary>
    /// Update the rendering texture for this objects.
    /// </summary>
    public void UpdateTexture() {

        if (renderer != null) { // if there is a renderer

            SkinnedMeshRenderer skinnedMeshRenderer = renderer as SkinnedMeshRenderer;

            Mesh mesh = null;

            if (skinnedMeshRenderer != null) {
                mesh = skinnedMeshRenderer.sharedMesh;
            } else {
                MeshFilter meshFilter = renderer.GetComponent<MeshFilter>();

                if (meshFilter != null) {
                    mesh = meshFilter.sharedMesh;
                }
            }

            if (mesh == null) {
                return; 
            }

            Vector3[] verts = mesh.vertices; // get the mesh vertices

            Vector2[] uv2 = new Vector2[verts.Length];

            float inverseScreenWidth = 1.0f / Screen.width; // calculate the factor of the screen width/height
            float inverseScreenHeight = 1.0f / Screen.height;

            Vector2 meshPosition = Vector2.zero;

            meshPosition = uiCamera.WorldToScreenPoint(transform.position); // get the vertex position
            meshPosition.x *= inverseScreenWidth; // multiply with the screen width/height factor
            meshPosition.y *= inverseScreenHeight;

            UVsAndScale data;

            if (skinnedMeshesToUVs.ContainsKey(mesh)) { // if the mesh was already cached use the cache
                
                data = skinnedMeshesToUVs[mesh];
                meshPosition -= data.UVs;
            } else {
                data = new UVsAndScale();
                data.UVs = meshPosition;

                if (skinnedMeshRenderer != null) {
                    skinnedMeshesToUVs.Add(mesh, data); // save the results in the cache
                }

                meshPosition = Vector2.zero;

                for (int i = 0; i < verts.Length; i++) { // get all the mesh vertices UVs

                    // get the mesh vertex position
                    Vector2 vertexUV = uiCamera.WorldToScreenPoint(transform.TransformPoint(verts[i]));
                    // multiply with the screen width/height factor
                    vertexUV.x *= inverseScreenWidth;
                    vertexUV.y *= inverseScreenHeight;

                    // store for later
                    uv2[i] = vertexUV;
                }

                // set the UVs array into the mesh
                mesh.uv2 = uv2;
            }

            Material mat = renderer.material;

            if (mat != null) { // sets the mesh renderer second UVs
                mat.SetVector("_UVOffset", meshPosition);
            }
        }
    }
}
