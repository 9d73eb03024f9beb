using UnityEngine;

public static class TransformHelpers {

	public static Transform GetTransformInHierarchy (Transform root, string name) {
		// GetComponentsInChildren includes root itself and skips inactive children.
		return GetTransformInHierarchy(root.GetComponentsInChildren<Transform>(), name);
	}

	/// <summary>
	/// Returns the first exact match, else the first whose name after its last colon matches; null
	/// if none.
	/// </summary>
	public static Transform GetTransformInHierarchy (Component[] hierarchy, string name) {
		
		// Find the passed objects within the prefab hierarchy
		foreach (Transform t in hierarchy) {
			if (t.name == name) return t;

			// Match Maya Shape Nodes
			if (t.name.Contains(":")) {
				// For example, "ns:arm" matches "arm".
				if (t.name.Substring(t.name.LastIndexOf(":")+1) == name) {
					return t;
				}
			}
		}
		
		// Couldn't find, return empty
		return null;
	}

}
