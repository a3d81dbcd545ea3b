// Plain stand-in for UnityEngine, written from this project's calls.
// Renderers, Material, Mesh, MeshFilter, textures, GUI and DynamicGI: values only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		public Vector2 mainTextureOffset;

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors);
			mainTextureOffset = source.mainTextureOffset;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.clear; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float f; floats.TryGetValue(name, out f); return f; }
		public void SetVector(string name, Vector4 value) { vectors[name] = value; }
		public Vector4 GetVector(string name) { Vector4 v; vectors.TryGetValue(name, out v); return v; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Color32[] colors32 = new Color32[0];
		public Vector2[] uv2 = new Vector2[0];

		internal Mesh Copy()
		{
			return new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), colors32 = (Color32[])colors32.Clone(), uv2 = (Vector2[])uv2.Clone() };
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[System.NonSerialized] bool ownMesh;

		public Mesh mesh
		{
			get
			{
				if (!ownMesh)
				{
					sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
					ownMesh = true;
				}
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				ownMesh = true;
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[System.NonSerialized] bool ownMaterial;

		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
					ownMaterial = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				ownMaterial = true;
			}
		}

		protected virtual Mesh boundsMesh
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null ? f.sharedMesh : null;
			}
		}

		public Bounds bounds
		{
			get
			{
				Mesh m = boundsMesh;
				if (m == null || m.vertices.Length == 0)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				// The box encloses every transformed vertex; Unity instead transforms the mesh's
				// local bounding box, which can give a larger box for rotated objects.
				Vector3 min = transform.TransformPoint(m.vertices[0]), max = min;
				foreach (Vector3 v in m.vertices)
				{
					Vector3 p = transform.TransformPoint(v);
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;

		protected override Mesh boundsMesh { get { return sharedMesh; } }
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Nothing is stored, so SetPixel and Apply change no data, unlike Unity, where SetPixel
		/// writes the pixel and Apply uploads the changes.
		/// </summary>
		public void SetPixel(int x, int y, Color color)
		{
		}

		public void Apply()
		{
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// The depth argument is ignored; Unity keeps it as the texture's depth buffer bit count.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public void Release()
		{
		}
	}

	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	public static class DynamicGI
	{
		public static void SetEmissive(Renderer renderer, Color color)
		{
		}
	}
}
