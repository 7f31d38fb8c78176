// Stand-in for the Unity engine (renderers, meshes, materials, shaders, textures): plain data holders written from the project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// This always makes a new shader with the given name, so it never returns null, and each
		/// call gives a distinct object. Unity's Shader.Find returns null when no shader of that
		/// name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Material : Object
	{
		Dictionary<string, object> m_properties = new Dictionary<string, object>();

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			if (source != null)
			{
				name = source.name;
				shader = source.shader;
				m_properties = new Dictionary<string, object>(source.m_properties);
			}
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return Get("_MainTex#scale", Vector2.one); }
			set { SetTextureScale("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return Get("_MainTex#offset", Vector2.zero); }
			set { SetTextureOffset("_MainTex", value); }
		}

		T Get<T>(string property, T fallback)
		{
			object value;
			return m_properties.TryGetValue(property, out value) && value is T ? (T)value : fallback;
		}

		// A blank material has no properties until they are set.
		public bool HasProperty(string property) { return m_properties.ContainsKey(property); }
		public void SetTextureOffset(string property, Vector2 offset) { m_properties[property + "#offset"] = offset; }
		public void SetTextureScale(string property, Vector2 scale) { m_properties[property + "#scale"] = scale; }
		public void SetColor(string property, Color value) { m_properties[property] = value; }
		public Color GetColor(string property) { return Get(property, Color.white); }
		public void SetFloat(string property, float value) { m_properties[property] = value; }
		public float GetFloat(string property) { return Get(property, 0.0f); }
		public void SetVector(string property, Vector4 value) { m_properties[property] = value; }
		/// <summary>
		/// This does nothing and always returns true. In Unity, SetPass activates the pass for the
		/// graphics calls that follow.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}

	public class Mesh : Object
	{
		/// <summary>
		/// These are plain public arrays, so editing an array that was read changes the mesh
		/// directly. Unity's vertices, uv and triangles getters return copies that must be assigned
		/// back.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		public Bounds bounds
		{
			get
			{
				if (vertices == null || vertices.Length == 0)
				{
					return new Bounds(Vector3.zero, Vector3.zero);
				}
				Vector3 min = vertices[0];
				Vector3 max = vertices[0];
				foreach (Vector3 v in vertices)
				{
					min = new Vector3(System.Math.Min(min.x, v.x), System.Math.Min(min.y, v.y), System.Math.Min(min.z, v.z));
					max = new Vector3(System.Math.Max(max.x, v.x), System.Math.Max(max.y, v.y), System.Math.Max(max.z, v.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;

		public Mesh mesh
		{
			get
			{
				if (m_mesh == null)
				{
					m_mesh = new Mesh();
				}
				return m_mesh;
			}
			set { m_mesh = value; }
		}
	}

	public class Renderer : Component
	{
		Material[] m_materials;
		// Which renderer copied its materials; an instantiated copy shares the reference and so
		// copies again on first use, as in Unity.
		System.WeakReference m_instancedBy;

		bool m_instanced
		{
			get { return m_instancedBy != null && m_instancedBy.Target == this; }
			set { m_instancedBy = value ? new System.WeakReference(this) : null; }
		}

		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return sharedMaterials[0]; }
			set { sharedMaterials = new Material[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get
			{
				// With nothing assigned, this makes one blank material with a null shader, so
				// sharedMaterial is never null here. In Unity, a renderer without materials gives
				// an empty array and a null sharedMaterial.
				if (m_materials == null || m_materials.Length == 0)
				{
					m_materials = new Material[] { new Material((Shader)null) };
				}
				return m_materials;
			}
			set
			{
				m_materials = value;
				m_instanced = false;
			}
		}

		public Material material
		{
			get { return materials[0]; }
			set { sharedMaterial = value; m_instanced = true; }
		}

		// As in Unity, reading the instance material(s) copies the shared ones once.
		public Material[] materials
		{
			get
			{
				Material[] shared = sharedMaterials;
				if (!m_instanced)
				{
					for (int i = 0; i < shared.Length; ++i)
					{
						shared[i] = new Material(shared[i]);
					}
					m_instanced = true;
				}
				return shared;
			}
			set { sharedMaterials = value; m_instanced = true; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];

		float m_startWidth = 1.0f;
		float m_endWidth = 1.0f;

		public bool useWorldSpace = true;

		public void SetVertexCount(int count)
		{
			System.Array.Resize(ref m_positions, System.Math.Max(0, count));
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_positions[index] = position;
		}

		public void SetWidth(float start, float end)
		{
			m_startWidth = start;
			m_endWidth = end;
		}
	}
}
