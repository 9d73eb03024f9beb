/*
 * Rebuilds this GameObject's 3D mesh as UI geometry. On start it copies each triangle's vertices
 * into a UIVertex list, passes them to an added CanvasRenderer with a material and texture, and
 * hides the original MeshRenderer.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMeshObject : MonoBehaviour {
	public Material material;
	public Texture2D texture;
	
	void Start () 
	{
		MeshRenderer meshRenderer = GetComponent<MeshRenderer> ();
		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;

		if(mesh != null)
		{
			// Ensure there's a recttransform
			gameObject.AddComponent<RectTransform> ();
			CanvasRenderer canvasRenderer = gameObject.AddComponent<CanvasRenderer> ();
		
			Vector3[] meshVerts = mesh.vertices;
			Vector3[] normals = mesh.normals;
			Color[] colors = mesh.colors;
			Vector2[] uvs = mesh.uv;
			int[] triangles = mesh.triangles;
			
			// Positions are baked with the x scale, and the scale is reset to one below, so the
			// scale is not applied a second time.
			float	multiplier = transform.localScale.x;
			int		uvsLength = uvs.Length;
			int		normalsLength = normals.Length;
			List<UIVertex>	vertices = new List<UIVertex>(triangles.Length);
			
			for (int i=0; i<triangles.Length;i++)
			{	
				int		index = triangles[i];
				UIVertex	vertex = new UIVertex();
				
				vertex.position=meshVerts[index]*multiplier;
				vertex.color=colors.Length!=0 ? colors[index] : Color.white;
				
				if (uvsLength!=0)
				{
					vertex.uv0=uvs[index];
				}
				
				if (normalsLength != 0) {
					vertex.normal=normals[index];
				}
				
				vertices.Add(vertex);
				// The first corner of each triangle is added twice, so every triangle becomes four
				// vertices; triangle indices 0,1,2 give v0,v0,v1,v2.
				if (i % 3 == 0) {
					vertices.Add(vertex);
				}
			}
			
			// Without an assigned texture, a 1x1 white one is made so vertex colours show
			// unchanged.
			if (texture == null) {
				texture = new Texture2D(1, 1);
				texture.SetPixel(0, 0, Color.white);
				texture.Apply();
			}
			
			// Turn off the mesh renderer
			meshRenderer.enabled = false;
			transform.localScale = Vector3.one;
			if (material == null) {
				material = meshRenderer.sharedMaterial;
			}
			canvasRenderer.Clear();
			canvasRenderer.SetVertices (vertices);
			canvasRenderer.SetMaterial (material, texture);
		}
	}

}
