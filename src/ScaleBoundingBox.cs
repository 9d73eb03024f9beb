/*
 * At Start, widens the mesh's bounds about their center by multiplier, leaving the vertices
 * unchanged.
 */
using UnityEngine;

public class ScaleBoundingBox : MonoBehaviour
{
	public float multiplier = 2.0f;
	
	private void Start () {
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Bounds b = mesh.bounds;
		
		Bounds b2 = new Bounds(b.center, b.size * multiplier);
		mesh.bounds = b2;
	}
}
