// Stand-in for Unity's rendering classes: they hold what is set on them and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { }

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { }
		public void Release() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		internal Object owner;

		internal Material() { }
		public Material(Material source)
		{
			name = source.name + " (Instance)";
			props = new Dictionary<string, object>(source.props);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public Color GetColor(string name) => props.TryGetValue(name, out object v) ? (Color)v : Color.white;
		public void SetColor(string name, Color value) => props[name] = value;
		public Texture GetTexture(string name) => props.TryGetValue(name, out object v) ? (Texture)v : null;
		public void SetTexture(string name, Texture value) => props[name] = value;
		public void SetFloat(string name, float value) => props[name] = value;
		public void SetTextureOffset(string name, Vector2 offset) => props[name + "_Offset"] = offset;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;

		// Like Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (sharedMaterial == null || sharedMaterial.owner != this)
					sharedMaterial = new Material(sharedMaterial ?? new Material()) { owner = this };
				return sharedMaterial;
			}
			set => sharedMaterial = value;
		}

		/// <summary>
		/// True whenever the renderer is enabled and its object is active. Unity's isVisible is
		/// true only while some camera actually sees the renderer.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public void SetVertexCount(int count) => System.Array.Resize(ref positions, count);
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	public class Mesh : Object
	{
		internal Object owner;
		// A unit quad: bottom right, top right, bottom left, top left.
		public Vector3[] vertices = { new Vector3(0.5f, -0.5f), new Vector3(0.5f, 0.5f), new Vector3(-0.5f, -0.5f), new Vector3(-0.5f, 0.5f) };
		public Vector2[] uv = { new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 0f), new Vector2(0f, 1f) };
		internal Mesh Copy() => new Mesh { vertices = (Vector3[])vertices.Clone(), uv = (Vector2[])uv.Clone() };
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// Like Unity, the first read gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null || sharedMesh.owner != this)
				{
					// A missing mesh becomes a copy of the default unit quad, whereas Unity's new
					// Mesh has no vertices.
					sharedMesh = (sharedMesh ?? new Mesh()).Copy();
					sharedMesh.owner = this;
				}
				return sharedMesh;
			}
			set => sharedMesh = value;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Canvas : Behaviour { }
}
