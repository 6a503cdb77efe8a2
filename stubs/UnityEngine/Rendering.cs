// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Rendering: renderers with bounds, meshes and materials that hold their values.
using System;

namespace UnityEngine
{
	// Local bounds come from a value that another stand-in sets (tk2d sprites and text meshes set
	// localBounds when they build), else from the MeshFilter's mesh, else an empty box at the origin.
	public class Renderer : Component
	{
		public bool enabled = true;

		Material _sharedMaterial;
		[NonSerialized]
		Renderer _materialOwner;
		Bounds _localBounds;
		bool _hasLocalBounds;

		public Bounds localBounds
		{
			get
			{
				if (_hasLocalBounds) return _localBounds;
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null) return filter.sharedMesh.bounds;
				return new Bounds(Vector3.zero, Vector3.zero);
			}
			set
			{
				_localBounds = value;
				_hasLocalBounds = true;
			}
		}

		// World axis-aligned box around the local bounds.
		public Bounds bounds { get { return Physics.LocalToWorld(transform, localBounds); } }

		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		// The first read copies the shared material (or makes a plain one), so changes stay with this renderer.
		public Material material
		{
			get
			{
				if (_sharedMaterial == null)
				{
					_sharedMaterial = new Material(string.Empty);
					_materialOwner = this;
				}
				else if (_materialOwner != this)
				{
					_sharedMaterial = new Material(_sharedMaterial);
					_materialOwner = this;
				}
				return _sharedMaterial;
			}
			set
			{
				_sharedMaterial = value;
				_materialOwner = this;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get { return sharedMesh ?? (sharedMesh = new Mesh()); }
			set { sharedMesh = value; }
		}
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];

		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;

		// Setting the vertices recalculates the bounds, as in Unity.
		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set
			{
				_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool keepVertexLayout)
		{
			_vertices = new Vector3[0];
			triangles = new int[0];
			colors = new Color[0];
			uv = new Vector2[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices)
			{
				b.Encapsulate(v);
			}
			bounds = b;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public string shaderSource;

		public Material(string contents)
		{
			shaderSource = contents;
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			shaderSource = source.shaderSource;
		}
	}
}
