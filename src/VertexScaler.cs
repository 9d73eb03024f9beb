/*
 * Each frame, scales the mesh's original vertices by scalerObject's local scale and writes them
 * back to the mesh.
 */
using UnityEngine;

//changes vertices of cube to for decor

public class VertexScaler : MonoBehaviour
{
	public Transform scalerObject;

	private Vector3[] vertices;
	private Vector3[] newVertices;
	
	private Mesh mesh;
	
	void Start ()
	{
		mesh = GetComponent<MeshFilter>().mesh;
		mesh.MarkDynamic ();
		
		// The original vertices are kept, so scaling never compounds across frames.
		vertices = mesh.vertices;
		newVertices = new Vector3 [vertices.Length];
	}
	
	void Update ()
	{
		for (int i = 0; i < vertices.Length; i++)
		{
			newVertices[i] = Vector3.Scale (vertices[i], scalerObject.localScale);
		}
		
		mesh.vertices = newVertices;
	}
}
