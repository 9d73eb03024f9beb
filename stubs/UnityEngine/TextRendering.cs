// Stand-in for Font, TextMesh, GUIText, GUI and Gizmos of UnityEngine (Unity engine): keep their text and settings and draw nothing; a font records the characters requested into its texture, and a TextMesh's size comes from a fixed glyph metric.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	public enum TextAnchor
	{
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerCenter = 7
	}

	// All four: GameFonts parses the style names stored in the database.
	[Flags]
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	/// <summary>One character in a font's texture: which, at what size and style.</summary>
	public struct CharacterInfo
	{
		internal int index;
		public int size;
		public FontStyle style;
	}

	public sealed class Font : Object
	{
		/// <summary>Raised when requested characters were added to a font's texture.</summary>
		public static event Action<Font> textureRebuilt;

		List<CharacterInfo> characters = new List<CharacterInfo>();
		Material m_material;

		// Resources' placeholder art, and fonts read from bundles.
		Font()
		{
		}

		internal Font(string name)
		{
			this.name = name;
		}

		public string[] fontNames
		{
			get { return new string[] { name }; }
		}

		/// <summary>The size of the characters last requested (0 when none were).</summary>
		public int fontSize
		{
			get { return characters.Count == 0 ? 0 : characters[characters.Count - 1].size; }
		}

		public CharacterInfo[] characterInfo
		{
			get { return characters.ToArray(); }
		}

		public Material material
		{
			get
			{
				if (m_material == null)
				{
					m_material = new Material(Shader.Find("GUI/Text Shader"));
					m_material.name = "Font Material";
				}
				return m_material;
			}
		}

		/// <summary>Adds the characters of the text not yet held at this size and style; raises textureRebuilt when any was added.</summary>
		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
			if (characters == null)
				return;
			bool added = false;
			foreach (char ch in characters)
			{
				if (!this.characters.Exists(c => c.index == ch && c.size == size && c.style == style))
				{
					CharacterInfo info = new CharacterInfo();
					info.index = ch;
					info.size = size;
					info.style = style;
					this.characters.Add(info);
					added = true;
				}
			}
			if (added && textureRebuilt != null)
				textureRebuilt(this);
		}
	}

	/// <summary>3D text. Its size: a line is characterSize * fontSize / 10 world units high (font size 0: 13), a character half that wide; the anchor places the box.</summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public float characterSize = 1f;
		public TextAlignment alignment;
		public TextAnchor anchor;
		public Color color = Color.white;

		internal Bounds LocalBounds()
		{
			float lineHeight = characterSize * (fontSize > 0 ? fontSize : 13) * 0.1f;
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Math.Max(longest, line.Length);
			float width = longest * lineHeight * 0.5f;
			float height = lines.Length * lineHeight;
			int column = (int)anchor % 3;
			int row = (int)anchor / 3;
			float left = -width * column * 0.5f;
			float top = height * row * 0.5f;
			return new Bounds(new Vector3(left + width * 0.5f, top - height * 0.5f, 0f), new Vector3(width, height, 0f));
		}
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public int fontSize;
	}

	/// <summary>Immediate-mode GUI: the stand-in draws nothing.</summary>
	public class GUI
	{
		public static void Label(Rect position, string text)
		{
		}
	}

	/// <summary>Editor gizmos: the stand-in draws nothing.</summary>
	public class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
