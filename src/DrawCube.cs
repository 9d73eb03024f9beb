/*
 * Draws an editor wireframe box at this object's position, sized by its local scale.
 */
using UnityEngine;

public class DrawCube : MonoBehaviour {
	void OnDrawGizmos () {
		Gizmos.DrawWireCube(transform.position, transform.localScale);
	}
}
