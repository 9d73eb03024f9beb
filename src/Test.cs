/*
 * Logs each frame the transform's right vector next to a vector derived from its z rotation.
 */
using UnityEngine;

public class Test : MonoBehaviour 
{
	void Awake()
	{
	}
	
	void Update()
	{
		Debug.Log("forward: " + transform.right + " tangent: " + new Vector3(1f, Mathf.Atan(Mathf.Deg2Rad * transform.eulerAngles.z)).normalized);
	}
}
