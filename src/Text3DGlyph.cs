/*
 * Pairs a character with a 3D object; Init must run before dimensions is read, which is the
 * renderer's bounds size plus dimensionOffset.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Text3DGlyph
{
	public string character;
	public GameObject obj;
	[HideInInspector] public List<GameObject> instances = new List<GameObject>();
	public Vector3 dimensionOffset;
	
	[HideInInspector] public int instanceIndex = 0;
	[HideInInspector] public Vector3 dimensions;
	
	public void Init()
	{
		dimensions = obj.renderer.bounds.size + dimensionOffset;
	}
}
