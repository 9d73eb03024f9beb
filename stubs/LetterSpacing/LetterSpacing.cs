// Stand-in for LetterSpacing (the uGUI letter-spacing text effect): keeps the spacing and, when a Text's mesh passes through it, moves each letter apart by it, line by line and by the text's alignment.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class LetterSpacing : BaseMeshEffect
	{
		[SerializeField]
		float m_spacing;

		/// <summary>The extra space between letters, in hundredths of the font size.</summary>
		public float spacing
		{
			get { return m_spacing; }
			set { m_spacing = value; }
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!isActiveAndEnabled)
				return;
			Text text = GetComponent<Text>();
			if (text == null || string.IsNullOrEmpty(text.text))
				return;
			List<UIVertex> verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			float letterOffset = spacing * text.fontSize / 100f;
			// Left, centre or right: Unity's anchors go upper, middle, lower rows of left, centre, right.
			float alignmentFactor = (int)text.alignment % 3 * 0.5f;
			// Six vertices (two triangles) a letter, in the order of the text; a line break has none.
			int glyph = 0;
			foreach (string line in text.text.Split('\n'))
			{
				float lineOffset = (line.Length - 1) * letterOffset * alignmentFactor;
				for (int i = 0; i < line.Length; i++, glyph++)
				{
					float x = letterOffset * i - lineOffset;
					for (int v = glyph * 6; v < glyph * 6 + 6 && v < verts.Count; v++)
					{
						UIVertex vert = verts[v];
						vert.position += new Vector3(x, 0f, 0f);
						verts[v] = vert;
					}
				}
			}
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
