// Stand-in for the graphics of UnityEngine.UI (Unity UI): Text, Image and RawImage keep their content and settings, VertexHelper keeps a mesh for mesh effects; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		static Material defaultMaterial;
		public Color color = Color.white;
		Material m_material;

		/// <summary>The material set, or the default UI material.</summary>
		public virtual Material material
		{
			get
			{
				if (m_material != null)
					return m_material;
				if (defaultMaterial == null)
					defaultMaterial = new Material(Shader.Find("UI/Default"));
				return defaultMaterial;
			}
			set { m_material = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;

		/// <summary>Called when the font's texture was rebuilt; the stand-in has no glyph mesh to redo.</summary>
		public void FontTextureChanged()
		{
		}
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	/// <summary>The vertices and triangles of a UI element's mesh, as handed to mesh effects.</summary>
	public class VertexHelper
	{
		List<UIVertex> vertices = new List<UIVertex>();
		List<int> indices = new List<int>();

		public void Clear()
		{
			vertices.Clear();
			indices.Clear();
		}

		/// <summary>The triangles' vertices, three a triangle.</summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in indices)
				stream.Add(vertices[i]);
		}

		/// <summary>Adds triangles given three vertices each.</summary>
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			foreach (UIVertex v in verts)
			{
				indices.Add(vertices.Count);
				vertices.Add(v);
			}
		}
	}
}
