/*
 * Gathers every MeshFilter in this object's hierarchy that has a mesh and an enabled renderer,
 * groups their submeshes by shared material, and builds one combined mesh per material. Each
 * source renderer is disabled once queued. Every instance carries a matrix that maps its vertices
 * into this object's local space, so the combined geometry lines up under this transform. With a
 * single material, the result goes on this object itself. Otherwise, each material gets a new
 * child named "Combined mesh".
 */
using UnityEngine;
using System.Collections;

//This script is attached to a parent with multi children objects.
[AddComponentMenu ("Mesh/Combine Children")]
public partial class CombineChildren : MonoBehaviour 
{		
	public bool generateTriangleStrips = true;
	
	void Start ()
	{
		// GetComponentsInChildren also returns a MeshFilter on this object itself, so it is
		// combined too.
		Component[] filters = GetComponentsInChildren (typeof (MeshFilter));
		
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		
		Hashtable materialToMesh = new Hashtable ();
		for (int i = 0; i < filters.Length; i++)
		{
			MeshFilter filter = (MeshFilter)filters [i];
			Renderer curRenderer = filters [i].renderer;
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance {
				mesh = filter.sharedMesh
			};
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null)
			{
				// The child's vertices go to world space and then into this object's space. For
				// example, with no rotation or scale, a child at world x 5 under this object at x
				// 2 ends up at local x 3.
				instance.transform = myTransform * filter.transform.localToWorldMatrix;

				Material[] materials = curRenderer.sharedMaterials;
				for (int m = 0; m < materials.Length; m++)
				{
					// Materials beyond the mesh's submesh count reuse the last submesh. With 3
					// materials and 2 submeshes, material 2 maps to submesh 1.
					instance.subMeshIndex = System.Math.Min (m, instance.mesh.subMeshCount - 1);

					ArrayList combiners = (ArrayList)materialToMesh [materials [m]];
					if (combiners != null) {
						combiners.Add (instance);
					} else {
						combiners = new ArrayList ();
						combiners.Add (instance);
						materialToMesh.Add (materials [m], combiners);
					}
				}
				// This hides the originals so that source and combined geometry are not both
				// drawn.
				curRenderer.enabled = false;
			}
		}
		foreach (DictionaryEntry de in materialToMesh) {
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray (typeof(MeshCombineUtility.MeshInstance));

			// This tests the total number of materials, so every entry of the table takes the same
			// branch.
			if (materialToMesh.Count == 1)
			{				
				if (GetComponent (typeof(MeshFilter)) == null) {
					gameObject.AddComponent (typeof(MeshFilter));
				}
				if (!GetComponent ("MeshRenderer")) {
					gameObject.AddComponent ("MeshRenderer");
				}
				MeshFilter filter = (MeshFilter)GetComponent (typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine (instances, generateTriangleStrips);
				renderer.material = (Material)de.Key;
				renderer.enabled = true;
			}
			else {

				GameObject go = new GameObject ("Combined mesh");
				// Passing false keeps the child's local transform at identity, which matches the
				// space the instance matrices target.
				go.transform.SetParent(transform, false);
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.AddComponent (typeof(MeshFilter));
				go.AddComponent ("MeshRenderer");
				go.renderer.material = (Material)de.Key;
				MeshFilter filter = (MeshFilter)go.GetComponent (typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine (instances, generateTriangleStrips);
			}
		}
	}
}
