// Stand-in for RectTransform, Canvas and CanvasRenderer of UnityEngine (Unity engine): a RectTransform keeps anchors, pivot and size and computes its rect and anchored position for real from its parent's rect; the canvas types keep what is set on them.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_sizeDelta = new Vector2(100f, 100f);

		/// <summary>AddComponent of a Transform type: the object's Transform is replaced, keeping its place in the hierarchy.</summary>
		internal static Component ReplaceTransformOf(GameObject go, Type type)
		{
			Transform old = go.transform;
			if (type.IsInstanceOfType(old))
				return old;
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.gameObjectRef = go;
			t.localPosition = old.localPosition;
			t.localRotation = old.localRotation;
			t.localScale = old.localScale;
			t.parentRef = old.parentRef;
			if (old.parentRef != null)
				old.parentRef.children[old.parentRef.children.IndexOf(old)] = t;
			foreach (Transform child in old.children)
			{
				child.parentRef = t;
				t.children.Add(child);
			}
			old.children.Clear();
			old.parentRef = null;
			go.ReplaceTransform(t);
			Engine.ComponentAdded(t);
			return t;
		}

		/// <summary>The parent's rect, or an empty rect at the origin when the parent is no RectTransform.</summary>
		Rect ParentRect()
		{
			RectTransform p = parent as RectTransform;
			return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
		}

		/// <summary>Where the anchors put the pivot when anchoredPosition is zero, in the parent's space.</summary>
		Vector2 AnchorReference()
		{
			Rect pr = ParentRect();
			Vector2 anchor = new Vector2(Mathf.Lerp(m_anchorMin.x, m_anchorMax.x, m_pivot.x), Mathf.Lerp(m_anchorMin.y, m_anchorMax.y, m_pivot.y));
			return new Vector2(pr.x + pr.width * anchor.x, pr.y + pr.height * anchor.y);
		}

		public Vector2 anchoredPosition
		{
			get
			{
				Vector3 p = localPosition;
				Vector2 r = AnchorReference();
				return new Vector2(p.x - r.x, p.y - r.y);
			}
			set
			{
				Vector2 r = AnchorReference();
				localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z);
			}
		}

		public Vector2 anchorMin
		{
			get { return m_anchorMin; }
			set
			{
				Vector2 ap = anchoredPosition;
				m_anchorMin = value;
				anchoredPosition = ap;
			}
		}

		public Vector2 anchorMax
		{
			get { return m_anchorMax; }
			set
			{
				Vector2 ap = anchoredPosition;
				m_anchorMax = value;
				anchoredPosition = ap;
			}
		}

		public Vector2 pivot
		{
			get { return m_pivot; }
			set
			{
				Vector2 ap = anchoredPosition;
				m_pivot = value;
				anchoredPosition = ap;
			}
		}

		/// <summary>The size beyond the span of the anchors.</summary>
		public Vector2 sizeDelta
		{
			get { return m_sizeDelta; }
			set { m_sizeDelta = value; }
		}

		/// <summary>The rectangle in local space: the anchors' span of the parent plus sizeDelta, placed by the pivot.</summary>
		public Rect rect
		{
			get
			{
				Rect pr = ParentRect();
				float w = pr.width * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x;
				float h = pr.height * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y;
				return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
			}
		}

		/// <summary>The lower left corner relative to the lower left anchor.</summary>
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - m_pivot);
			}
		}

		/// <summary>The upper right corner relative to the upper right anchor.</summary>
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, m_pivot);
			}
		}
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}

	/// <summary>Holds the vertices and material that a UI element would draw with.</summary>
	public class CanvasRenderer : Component
	{
		List<UIVertex> vertices = new List<UIVertex>();
		Material material;
		Texture texture;

		public void SetVertices(List<UIVertex> vertices)
		{
			this.vertices = new List<UIVertex>(vertices);
		}

		public void SetMaterial(Material material, Texture texture)
		{
			this.material = material;
			this.texture = texture;
		}

		public Material GetMaterial()
		{
			return material;
		}

		public void Clear()
		{
			vertices.Clear();
			material = null;
			texture = null;
		}
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector4 tangent;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;
		public Vector2 uv2;
		public Vector2 uv3;
	}
}
