// Stand-in for the renderers, Material, Shader, Light and RenderSettings of UnityEngine (Unity engine): data holders that keep what is set on them and draw nothing; bounds and visibility are computed from the mesh, sprite or text and the cameras.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool rendererEnabled = true;
		Material[] m_sharedMaterials = new Material[0];

		public bool enabled
		{
			get { return rendererEnabled; }
			set { rendererEnabled = value; }
		}

		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set
			{
				if (m_sharedMaterials.Length == 0)
					m_sharedMaterials = new Material[1];
				m_sharedMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_sharedMaterials.Clone(); }
			set { m_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>The renderer's own copy of its first material, made on first use as Unity does.</summary>
		public Material material
		{
			get
			{
				if (m_sharedMaterials.Length == 0 || m_sharedMaterials[0] == null)
					return null;
				m_sharedMaterials[0] = Own(m_sharedMaterials[0]);
				return m_sharedMaterials[0];
			}
			set
			{
				sharedMaterial = value;
				if (value != null)
					value.owner = this;
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_sharedMaterials.Length; i++)
				{
					if (m_sharedMaterials[i] != null)
						m_sharedMaterials[i] = Own(m_sharedMaterials[i]);
				}
				return (Material[])m_sharedMaterials.Clone();
			}
			set
			{
				sharedMaterials = value;
				foreach (Material m in m_sharedMaterials)
				{
					if (m != null)
						m.owner = this;
				}
			}
		}

		Material Own(Material m)
		{
			if (m.owner == this)
				return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			copy.owner = this;
			return copy;
		}

		/// <summary>The world-space box around what the renderer shows.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local;
				if (!LocalBounds(out local))
					return new Bounds(transform.position, Vector3.zero);
				return RenderGeometry.TransformBounds(transform.localToWorldMatrix, local);
			}
		}

		/// <summary>True when the bounds are in the view of an enabled camera.</summary>
		public bool isVisible
		{
			get
			{
				if (!rendererEnabled || !gameObject.activeInHierarchy)
					return false;
				Bounds b = bounds;
				foreach (Camera cam in Camera.AllEnabled())
				{
					if (GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(cam), b))
						return true;
				}
				return false;
			}
		}

		internal virtual bool LocalBounds(out Bounds local)
		{
			TextMesh text = GetComponent<TextMesh>();
			if (text != null)
			{
				local = text.LocalBounds();
				return true;
			}
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter != null && filter.sharedMesh != null)
			{
				local = filter.sharedMesh.bounds;
				return true;
			}
			local = new Bounds();
			return false;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		Mesh m_sharedMesh;

		public Mesh sharedMesh
		{
			get { return m_sharedMesh; }
			set { m_sharedMesh = value; }
		}

		/// <summary>The filter's own copy of its mesh, made on first use (or a new empty mesh) as Unity does.</summary>
		public Mesh mesh
		{
			get
			{
				if (m_sharedMesh == null)
				{
					m_sharedMesh = new Mesh();
					m_sharedMesh.owner = this;
				}
				else if (m_sharedMesh.owner != this)
				{
					Mesh copy = Object.Instantiate(m_sharedMesh);
					copy.name = m_sharedMesh.name + " Instance";
					copy.owner = this;
					m_sharedMesh = copy;
				}
				return m_sharedMesh;
			}
			set
			{
				m_sharedMesh = value;
				if (value != null)
					value.owner = this;
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Mesh sharedMesh;

		internal override bool LocalBounds(out Bounds local)
		{
			if (sharedMesh != null)
			{
				local = sharedMesh.bounds;
				return true;
			}
			local = new Bounds();
			return false;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		internal override bool LocalBounds(out Bounds local)
		{
			if (sprite != null)
			{
				local = sprite.bounds;
				return true;
			}
			local = new Bounds();
			return false;
		}
	}

	public class TrailRenderer : Renderer
	{
	}

	/// <summary>A material: its shader and the named properties set on it.</summary>
	public class Material : Object
	{
		internal Object owner;
		Shader m_shader;
		int m_renderQueue = -1;
		List<MaterialProperty> properties = new List<MaterialProperty>();

		internal Material(Shader shader)
		{
			m_shader = shader;
			name = shader == null ? "" : shader.name;
		}

		internal Material(Material source)
		{
			name = source.name;
			m_shader = source.m_shader;
			m_renderQueue = source.m_renderQueue;
			foreach (MaterialProperty p in source.properties)
				properties.Add(p.Copy());
		}

		// Resources' placeholder art.
		Material()
		{
			m_shader = Shader.Find("Diffuse");
		}

		/// <summary>The queue set on the material, or the shader's (2000, Geometry) when none was set.</summary>
		public int renderQueue
		{
			get { return m_renderQueue >= 0 ? m_renderQueue : m_shader != null ? m_shader.renderQueue : 2000; }
			set { m_renderQueue = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { Find("_MainTex", true).texture = value; }
		}

		public Vector2 mainTextureOffset
		{
			get
			{
				MaterialProperty p = Find("_MainTex", false);
				return p == null ? Vector2.zero : p.offset;
			}
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { Find("_MainTex", true).scale = value; }
		}

		MaterialProperty Find(string propertyName, bool create)
		{
			foreach (MaterialProperty p in properties)
			{
				if (p.name == propertyName)
					return p;
			}
			if (!create)
				return null;
			MaterialProperty added = new MaterialProperty(propertyName);
			properties.Add(added);
			return added;
		}

		/// <summary>True when the property was set on the material (the stand-in's shaders declare nothing else).</summary>
		public bool HasProperty(string propertyName)
		{
			return Find(propertyName, false) != null;
		}

		public void SetFloat(string propertyName, float value)
		{
			Find(propertyName, true).vector = new Vector4(value, 0f, 0f, 0f);
		}

		public float GetFloat(string propertyName)
		{
			MaterialProperty p = Find(propertyName, false);
			return p == null ? 0f : p.vector.x;
		}

		public void SetInt(string propertyName, int value)
		{
			SetFloat(propertyName, value);
		}

		public int GetInt(string propertyName)
		{
			return (int)GetFloat(propertyName);
		}

		public void SetColor(string propertyName, Color value)
		{
			Find(propertyName, true).vector = value;
		}

		/// <summary>The colour set, or white for a colour never set, as Unity's default shaders have it.</summary>
		public Color GetColor(string propertyName)
		{
			MaterialProperty p = Find(propertyName, false);
			return p == null ? Color.white : (Color)p.vector;
		}

		public void SetVector(string propertyName, Vector4 value)
		{
			Find(propertyName, true).vector = value;
		}

		public Vector4 GetVector(string propertyName)
		{
			MaterialProperty p = Find(propertyName, false);
			return p == null ? Vector4.zero : p.vector;
		}

		public Texture GetTexture(string propertyName)
		{
			MaterialProperty p = Find(propertyName, false);
			return p == null ? null : p.texture;
		}

		public void SetTextureOffset(string propertyName, Vector2 value)
		{
			Find(propertyName, true).offset = value;
		}

		public Vector2 GetTextureScale(string propertyName)
		{
			MaterialProperty p = Find(propertyName, false);
			return p == null ? Vector2.one : p.scale;
		}
	}

	/// <summary>One named material property: a float, colour or vector, and a texture with its offset and scale.</summary>
	class MaterialProperty
	{
		public readonly string name;
		public Vector4 vector;
		public Texture texture;
		public Vector2 offset = Vector2.zero;
		public Vector2 scale = Vector2.one;

		public MaterialProperty(string name)
		{
			this.name = name;
		}

		public MaterialProperty Copy()
		{
			MaterialProperty p = new MaterialProperty(name);
			p.vector = vector;
			p.texture = texture;
			p.offset = offset;
			p.scale = scale;
			return p;
		}
	}

	/// <summary>A shader found by name, and the global properties shared by all.</summary>
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
		static readonly Dictionary<string, Vector4> globals = new Dictionary<string, Vector4>();

		internal int renderQueue = 2000;

		// Resources' placeholder art.
		Shader()
		{
		}

		/// <summary>Every shader name is known: the stand-in draws nothing, so any shader will do.</summary>
		internal static Shader Find(string name)
		{
			Shader s;
			if (!byName.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				byName[name] = s;
			}
			return s;
		}

		public static void WarmupAllShaders()
		{
		}

		public static void SetGlobalFloat(string propertyName, float value)
		{
			globals[propertyName] = new Vector4(value, 0f, 0f, 0f);
		}

		public static void SetGlobalVector(string propertyName, Vector4 value)
		{
			globals[propertyName] = value;
		}
	}

	public class Light : Behaviour
	{
	}

	public enum FogMode
	{
		ExponentialSquared = 3
	}

	/// <summary>The scene's fog and skybox settings.</summary>
	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; }
		public static float fogDensity { get; set; }
		public static Color fogColor { get; set; }
		public static Material skybox { get; set; }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1
	}
}

namespace UnityEngine.StandIn
{
	internal static class RenderGeometry
	{
		/// <summary>The axis-aligned box around a local box carried by a matrix.</summary>
		public static Bounds TransformBounds(Matrix4x4 m, Bounds local)
		{
			Vector3 min = local.min, max = local.max;
			Bounds result = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
				result.Encapsulate(m.MultiplyPoint3x4(corner));
			}
			return result;
		}
	}
}
