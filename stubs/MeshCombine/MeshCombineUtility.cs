// Stand-in for MeshCombineUtility (Unity Standard Assets, Mesh/Combine Children): merges meshes into one, each moved by its matrix, with their normals, uvs, colours and triangles.
using System.Collections.Generic;
using UnityEngine;

public class MeshCombineUtility
{
	public struct MeshInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	/// <summary>One mesh holding every instance's mesh in the instances' order. The triangles are kept as a list
	/// whether strips are asked for or not: they draw the same.</summary>
	public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<Vector2> uv1 = new List<Vector2>();
		List<Color> colors = new List<Color>();
		List<int> triangles = new List<int>();
		bool anyNormals = false;
		bool anyUv = false;
		bool anyUv1 = false;
		bool anyColors = false;
		foreach (MeshInstance combine in combines)
		{
			Mesh mesh = combine.mesh;
			if (mesh == null)
				continue;
			int count = mesh.vertices.Length;
			anyNormals |= count > 0 && mesh.normals.Length == count;
			anyUv |= count > 0 && mesh.uv.Length == count;
			anyUv1 |= count > 0 && mesh.uv1.Length == count;
			anyColors |= count > 0 && mesh.colors.Length == count;
		}
		foreach (MeshInstance combine in combines)
		{
			Mesh mesh = combine.mesh;
			if (mesh == null)
				continue;
			int offset = vertices.Count;
			Vector3[] v = mesh.vertices;
			Vector3[] n = mesh.normals;
			Vector2[] t0 = mesh.uv;
			Vector2[] t1 = mesh.uv1;
			Color[] c = mesh.colors;
			Matrix4x4 normalMatrix = combine.transform.inverse.transpose;
			for (int i = 0; i < v.Length; i++)
			{
				vertices.Add(combine.transform.MultiplyPoint(v[i]));
				if (anyNormals)
					normals.Add(n.Length == v.Length ? normalMatrix.MultiplyVector(n[i]).normalized : Vector3.zero);
				if (anyUv)
					uv.Add(t0.Length == v.Length ? t0[i] : Vector2.zero);
				if (anyUv1)
					uv1.Add(t1.Length == v.Length ? t1[i] : Vector2.zero);
				if (anyColors)
					colors.Add(c.Length == v.Length ? c[i] : Color.white);
			}
			foreach (int index in mesh.triangles)
				triangles.Add(index + offset);
		}
		Mesh combined = new Mesh();
		combined.name = "Combined Mesh";
		combined.vertices = vertices.ToArray();
		if (anyNormals)
			combined.normals = normals.ToArray();
		if (anyUv)
			combined.uv = uv.ToArray();
		if (anyUv1)
			combined.uv1 = uv1.ToArray();
		if (anyColors)
			combined.colors = colors.ToArray();
		combined.triangles = triangles.ToArray();
		return combined;
	}
}
