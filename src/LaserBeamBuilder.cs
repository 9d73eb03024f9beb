/*
 * Builds a beam mesh of spans segments along local z, each segment being two crossed quads, one
 * flat on y = 0 and one upright on x = 0. Rebuild recreates all arrays when the span count changes
 * and otherwise, if only the span length changed, rewrites the vertex positions in place.
 */
using UnityEngine;

public class LaserBeamBuilder : MonoBehaviour {
	public float 		length 		= 10.0f;
	public int			spans		= 10;
	public float		width 		= 1.0f;
	
	public Vector2 		uvStart		= Vector2.zero;
	public Vector2 		uvEnd		= Vector2.one;
	
	/// <summary>
	/// length / spans, compared with currentSpanLength to detect a change in length.
	/// </summary>
	private float 		spanLength 	= 1.0f;
	
	public MeshFilter meshFilter;
	
	private int lastSpans;
	private float currentSpanLength;
	
	private Mesh 		mesh;
	
	void Awake () {
		// Fetch MeshFilter if not set
		if(meshFilter == null) {
			meshFilter = GetComponent<MeshFilter>();
		}
	// Check mesh
		if(meshFilter.mesh == null) {
			mesh		= new Mesh();
		}
		
		mesh			= meshFilter.mesh;
		if(mesh == null) {
			mesh		= new Mesh();
		}
		
		mesh.MarkDynamic();
	}
	
/**
 * Method for building or updating a beam mesh
 */
	public void Rebuild () {
		// Check and exit if incorrect parameters were specified
		if(spans <= 0 || length <= 0.0f || width <= 0.0f) {
			// Invalid parameters leave the mesh as it was.
			return;
		}
		
		spanLength = length / spans;
		
		// lastSpans starts at 0 and spans must be positive here, so the first valid call always
		// takes the full build.
		if(spans != lastSpans) {
			lastSpans				= spans;
			currentSpanLength		= spanLength;
			
			// Compute array counts
			var vertCount		= spans * 4 * 2;
			var indicesCount	= spans * 4 * 3;
			float w				= width / 2.0f;
			
			Vector3[] verts		= new Vector3[vertCount];
			Vector2[] uvs 		= new Vector2[vertCount];
			Vector3[] normals	= new Vector3[vertCount];
			int[] indices		= new int[indicesCount];
			
			// Build vertices
			Vector3 up			= Vector3.up;
			Vector3 right		= Vector3.right;
			float zStart		= 0.0f;
			float zEnd			= 0.0f;
			
			for(int i=0, c=0; i<spans; i++, c += 8) {
				zStart					= i*spanLength;
				zEnd					= zStart + spanLength;
				
				verts[c]				= new Vector3(-w, 0.0f, zStart);
				verts[c+1]				= new Vector3(w, 0.0f, zStart);
				verts[c+2]				= new Vector3(w, 0.0f, zEnd);
				verts[c+3]				= new Vector3(-w, 0.0f, zEnd);
				
				verts[c+4]				= new Vector3(0.0f, -w, zStart);
				verts[c+5]				= new Vector3(0.0f, w, zStart);
				verts[c+6]				= new Vector3(0.0f, w, zEnd);
				verts[c+7]				= new Vector3(0.0f, -w, zEnd);
				
				// Both quads use the same UV corners, so each span shows the whole uvStart to
				// uvEnd range.
				uvs[c]					= uvStart;
				uvs[c+1]				= new Vector2(uvStart.x, uvEnd.y);
				uvs[c+2]				= uvEnd;
				uvs[c+3]				= new Vector2(uvEnd.x, uvStart.y);
				
				uvs[c+4]				= uvStart;
				uvs[c+5]				= new Vector2(uvStart.x, uvEnd.y);
				uvs[c+6]				= uvEnd;
				uvs[c+7]				= new Vector2(uvEnd.x, uvStart.y);
				
				normals[c]				= up;
				normals[c+1]			= up;
				normals[c+2]			= up;
				normals[c+3]			= up;
				
				normals[c+4]			= right;
				normals[c+5]			= right;
				normals[c+6]			= right;
				normals[c+7]			= right;
			}
			
			// Build triangles
			for(int i=0, c=0; i<indicesCount; i+=12, c+=8) {
				// Quad 1
				indices[i]				= c;
				indices[i+1]			= c+1;
				indices[i+2]			= c+2;
				indices[i+3]			= c+2;
				indices[i+4]			= c+3;
				indices[i+5]			= c;
				
				// Quad 2
				indices[i+6]			= c+4;
				indices[i+7]			= c+5;
				indices[i+8]			= c+6;
				indices[i+9]			= c+6;
				indices[i+10]			= c+7;
				indices[i+11]			= c+4;
			}
			
			// Clearing first lets a smaller vertex array be assigned without the old triangles
			// pointing past its end.
			mesh.Clear();
			
			mesh.vertices				= verts;
			mesh.uv						= uvs;
			mesh.triangles				= indices;
			mesh.normals				= normals;
			mesh.RecalculateBounds();
		
		} else if(spanLength != currentSpanLength) {
			// Just the positions and UVs have to be updated
			float w					= width / 2.0f;
			float zStart			= 0.0f;
			float zEnd				= 0.0f;
			
			// mesh.vertices returns a copy, so the edited array is assigned back.
			Vector3[] verts			= mesh.vertices;
			for(int i=0, c=0; i<spans; i++, c += 8) {
				zStart					= i*spanLength;
				zEnd					= zStart + spanLength;
				
				verts[c]				= new Vector3(-w, 0.0f, zStart);
				verts[c+1]				= new Vector3(w, 0.0f, zStart);
				verts[c+2]				= new Vector3(w, 0.0f, zEnd);
				verts[c+3]				= new Vector3(-w, 0.0f, zEnd);
				
				verts[c+4]				= new Vector3(0.0f, -w, zStart);
				verts[c+5]				= new Vector3(0.0f, w, zStart);
				verts[c+6]				= new Vector3(0.0f, w, zEnd);
				verts[c+7]				= new Vector3(0.0f, -w, zEnd);
			}
			
			mesh.vertices				= verts;
			mesh.RecalculateBounds();
			
			currentSpanLength			= spanLength;
		}
	}
}
