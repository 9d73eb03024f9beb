/*
 * On Start, spawns a copy of placeholder at this object's position and rotation by chance, and
 * destroys that copy when this object is disabled.
 */
using System.Collections;using System.Collections.Generic;
using UnityEngine;

public class PlaceholderReplacer : MonoBehaviour {

    public Transform placeholder;
    private Transform instancedObject;
    public bool replaceOnStart = true;
    public int chanceRatio = 1;

	private void Start () {
        if (placeholder == null)
            return;

        if (replaceOnStart)
        {
            Replace();
        }

        if (chanceRatio < 1)
        {
            chanceRatio = 1;
        }
    }

    public void Replace()
    {
        // Integer Random.Range excludes its upper bound: chanceRatio 4 draws 1, 2 or 3, spawning
        // one time in three.
        if (Random.Range(1, chanceRatio) == 1)
        {
            instancedObject = Instantiate(placeholder, transform.position, transform.rotation) as Transform;
        }
    }

    private void OnDisable()
    {
        if (instancedObject != null)
        {
            Destroy(instancedObject.gameObject);
            instancedObject = null;
        }
    }
}
