using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
 
public static class SkinnedMeshTools
{
    /// <summary>
    /// Adds a skinned mesh to an object.
    /// </summary>
    /// <param name="obj">Object to add skinned mesh to.</param>
    /// <param name="root">Skeleton root transform.</param>
    /// <param name="hideFromObj">If set to <c>true</c> hide from object.</param>
    /// <returns>Returns a list of skinned mesh renderers.</returns>
    public static List<GameObject> AddSkinnedMeshTo(GameObject obj, Transform root, bool hideFromObj = true)
    {
        List<GameObject> mesh = new List<GameObject>();

        // Without the includeInactive argument, renderers on inactive children are skipped.
        var renderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var renderer in renderers)
        {
            mesh.Add(ProcessBonedObject(renderer, root));
        }
 
        if (hideFromObj)
            obj.SetActive(false);
        
        return mesh;
    }
 
    /// <summary>
    /// Process the skinned mesh renderer.
    /// </summary>
    /// <param name="ThisRenderer">This renderer.</param>
    /// <param name="root">Skeleton root transform.</param>
    /// <returns>Processed game object.</returns>
    private static GameObject ProcessBonedObject(SkinnedMeshRenderer ThisRenderer, Transform root)
    {
        GameObject NewObj = new GameObject(ThisRenderer.gameObject.name);
        NewObj.transform.parent = root;
        SkinnedMeshRenderer NewRenderer = NewObj.AddComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
        Transform[] MyBones = new Transform[ThisRenderer.bones.Length];
 
        for (int Counter = 0; Counter < ThisRenderer.bones.Length; Counter++)
        {
            // Each bone is matched by name, depth first, and the first match wins when names
            // repeat. A name missing under root leaves a null entry.
            MyBones[Counter] = FindChildByName(ThisRenderer.bones[Counter].name, root);
        }
        
        // Order is preserved because the mesh's bone weights refer to bones by index.
        NewRenderer.bones = MyBones;
        // Mesh and materials are shared, not copied, so edits to them show on both objects.
        NewRenderer.sharedMesh = ThisRenderer.sharedMesh;
        NewRenderer.sharedMaterials = ThisRenderer.sharedMaterials;

        return NewObj;
    }
 
    /// <summary>
    /// Find the bone in the skeleton by name.
    /// </summary>
    /// <returns>The child by name.</returns>
    /// <param name="ThisName">This name.</param>
    /// <param name="ThisGObj">This game object.</param>
    private static Transform FindChildByName(string ThisName, Transform ThisGObj)
    {
        // The start transform itself is tested first, so root may itself be a matched bone.
        if (ThisGObj.name == ThisName)
        {
            return ThisGObj.transform;
        }
     
        foreach(Transform child in ThisGObj)
        {
            Transform found = FindChildByName(ThisName, child);
            if (found != null)
                return found;
        }

        return null;
    }
}
