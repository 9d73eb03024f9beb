/*
 * Attaches addon prefabs to a character at start. Each parented addon is cloned at its joint's
 * pose and made that joint's child, and any Animator on the clone is collected for the animators
 * property. Each skinned addon is cloned at the character and passed to
 * SkinnedMeshTools.AddSkinnedMeshTo with this transform.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ParentedAddon
{
    public Transform addon;
    public Transform parentJoint;
}

public class CharacterAddons : MonoBehaviour {
    public List<ParentedAddon> parentedAddons = new List<ParentedAddon>();
    public List<Transform> skinnedAddons = new List<Transform>();
    List<Animator> _animators = new List<Animator>();

	// Use this for initialization
	void Start () {
        foreach (ParentedAddon addon in parentedAddons)
        {
            Transform pAddon = (Transform)Instantiate(addon.addon, addon.parentJoint.position, addon.parentJoint.rotation);
            pAddon.parent = addon.parentJoint;
            Animator animator = pAddon.GetComponent<Animator>();
            if (animator != null)
            {
                _animators.Add(animator);
            }
        }
        foreach (Transform addon in skinnedAddons)
        {
            Transform sAddon = (Transform)Instantiate(addon, transform.position, transform.rotation);
            SkinnedMeshTools.AddSkinnedMeshTo(sAddon.gameObject, transform, true);
        }
	}

    public List<Animator> animators
    {
        // Returns the list itself, not a copy.
        get { return _animators; }
    }
}
