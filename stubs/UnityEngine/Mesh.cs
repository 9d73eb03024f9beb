// Stand-in for UnityEngine.Mesh (Unity engine): the vertex arrays, triangles and bounds of a mesh, kept and recomputed for real; nothing is drawn.
using System;

namespace UnityEngine
{
	public class Mesh : Object
	{
		internal Object owner;
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Vector2[] m_uv2 = new Vector2[0];
		Color[] m_colors = new Color[0];
		int[] m_triangles = new int[0];
		Bounds m_bounds;

		public Mesh()
		{
		}

		/// <summary>Setting the vertices recomputes the bounds, as Unity does.</summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set
			{
				m_vertices = Copy(value);
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_normals.Clone(); }
			set { m_normals = Copy(value); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = Copy(value); }
		}

		/// <summary>Unity 4's name for the second UV set.</summary>
		public Vector2[] uv1
		{
			get { return (Vector2[])m_uv2.Clone(); }
			set { m_uv2 = Copy(value); }
		}

		/// <summary>The vertex colours; empty when none were set.</summary>
		public Color[] colors
		{
			get { return (Color[])m_colors.Clone(); }
			set { m_colors = Copy(value); }
		}

		public int[] triangles
		{
			get { return (int[])m_triangles.Clone(); }
			set
			{
				if (value != null)
				{
					foreach (int index in value)
					{
						if (index < 0 || index >= m_vertices.Length)
						{
							Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + value.Length + ", VertexCount: " + m_vertices.Length);
							return;
						}
					}
				}
				m_triangles = Copy(value);
			}
		}

		public int subMeshCount
		{
			get { return 1; }
		}

		public Bounds bounds
		{
			get { return m_bounds; }
			set { m_bounds = value; }
		}

		static T[] Copy<T>(T[] source)
		{
			return source == null ? new T[0] : (T[])source.Clone();
		}

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_normals = new Vector3[0];
			m_uv = new Vector2[0];
			m_uv2 = new Vector2[0];
			m_colors = new Color[0];
			m_triangles = new int[0];
			m_bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				m_bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			for (int i = 1; i < m_vertices.Length; i++)
				b.Encapsulate(m_vertices[i]);
			m_bounds = b;
		}

		public void MarkDynamic()
		{
		}
	}
}
