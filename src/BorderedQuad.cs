/*
 * Builds a flat nine-slice quad mesh on the attached MeshFilter. The mesh is a 4x4 grid of
 * vertices in the XY plane, centred on the object, with the inner grid lines inset from the edges
 * by the border values, so the corners keep a fixed size while the middle stretches. Apply writes
 * vertices, UVs, triangles and normals, and Awake runs it unless externallyControlled is set.
 * Resize rewrites only the vertex positions through the MeshFilter that Apply caches, so Apply
 * must run first.
 */
using UnityEngine;


[RequireComponent(typeof(MeshFilter))]
public class BorderedQuad : MonoBehaviour
{
	public Border border;
	/// <summary>
	/// Unlike border, these are absolute texture coordinates of the inner grid lines, not insets
	/// from the edge: left and right give the U of the inner columns, top and bottom the V of the
	/// inner rows.
	/// </summary>
	public Border uv;
	public bool externallyControlled = false; // set to true if something else is going to construct the mesh
	public float width;
	public float height;

	MeshFilter meshFilter;


	void Awake()
	{
		if(!externallyControlled)
			Apply();
	}


	public void Apply()
	{
		meshFilter = GetComponent<MeshFilter>();
		meshFilter.mesh.Clear();

		var halfWidth = width / 2;
		var halfHeight = height / 2;

		// Vertex index is row * 4 + column, with rows running from top to bottom. For example,
		// width 100 with left and right borders of 10 puts the columns at x = -50, -40, 40, 50.
		meshFilter.mesh.vertices = new Vector3[] {
			new Vector3(-halfWidth, halfHeight, 0),
			new Vector3(-halfWidth + border.left, halfHeight, 0),
			new Vector3(halfWidth - border.right, halfHeight, 0),
			new Vector3(halfWidth, halfHeight, 0),

			new Vector3(-halfWidth, halfHeight - border.top, 0),
			new Vector3(-halfWidth + border.left, halfHeight - border.top, 0),
			new Vector3(halfWidth - border.right, halfHeight - border.top, 0),
			new Vector3(halfWidth, halfHeight - border.top, 0),

			new Vector3(-halfWidth, -halfHeight + border.bottom, 0),
			new Vector3(-halfWidth + border.left, -halfHeight + border.bottom, 0),
			new Vector3(halfWidth - border.right, -halfHeight + border.bottom, 0),
			new Vector3(halfWidth, -halfHeight + border.bottom, 0),

			new Vector3(-halfWidth, -halfHeight, 0),
			new Vector3(-halfWidth + border.left, -halfHeight, 0),
			new Vector3(halfWidth - border.right, -halfHeight, 0),
			new Vector3(halfWidth, -halfHeight, 0)
		};

		meshFilter.mesh.uv = new Vector2[] {
			new Vector2(0, 1),
			new Vector2(uv.left, 1),
			new Vector2(uv.right, 1),
			new Vector2(1, 1),

			new Vector2(0, uv.top),
			new Vector2(uv.left, uv.top),
			new Vector2(uv.right, uv.top),
			new Vector2(1, uv.top),

			new Vector2(0, uv.bottom),
			new Vector2(uv.left, uv.bottom),
			new Vector2(uv.right, uv.bottom),
			new Vector2(1, uv.bottom),

			new Vector2(0, 0),
			new Vector2(uv.left, 0),
			new Vector2(uv.right, 0),
			new Vector2(1, 0)
		};

		// Two triangles for each of the nine grid cells make 54 indices; the top-left cell uses
		// 0,1,4 and 4,1,5.
		meshFilter.mesh.triangles = new int[] {
			0, 1, 4, 4, 1, 5, 1, 2, 5, 5, 2, 6, 2, 3, 6, 6, 3, 7,
			4, 5, 8, 8, 5, 9, 5, 6, 9, 9, 6, 10, 6, 7, 10, 10, 7, 11,
			8, 9, 12, 12, 9, 13, 9, 10, 13, 13, 10, 14, 10, 11, 14, 14, 11, 15
		};

		// Every vertex faces -Z, toward a camera looking along +Z.
		Vector3 normal = -Vector3.forward;
		meshFilter.mesh.normals = new Vector3[] {
			normal, normal, normal, normal,
			normal, normal, normal, normal,
			normal, normal, normal, normal,
			normal, normal, normal, normal
		};
	}


	public void Resize()
	{ 
		var halfWidth = width / 2;
		var halfHeight = height / 2;
		meshFilter.mesh.vertices = new Vector3[] {
			new Vector3(-halfWidth, halfHeight, 0),
			new Vector3(-halfWidth + border.left, halfHeight, 0),
			new Vector3(halfWidth - border.right, halfHeight, 0),
			new Vector3(halfWidth, halfHeight, 0),

			new Vector3(-halfWidth, halfHeight - border.top, 0),
			new Vector3(-halfWidth + border.left, halfHeight - border.top, 0),
			new Vector3(halfWidth - border.right, halfHeight - border.top, 0),
			new Vector3(halfWidth, halfHeight - border.top, 0),

			new Vector3(-halfWidth, -halfHeight + border.bottom, 0),
			new Vector3(-halfWidth + border.left, -halfHeight + border.bottom, 0),
			new Vector3(halfWidth - border.right, -halfHeight + border.bottom, 0),
			new Vector3(halfWidth, -halfHeight + border.bottom, 0),

			new Vector3(-halfWidth, -halfHeight, 0),
			new Vector3(-halfWidth + border.left, -halfHeight, 0),
			new Vector3(halfWidth - border.right, -halfHeight, 0),
			new Vector3(halfWidth, -halfHeight, 0)
		};
	}
}
