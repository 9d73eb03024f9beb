/*
 * Scales a camera's orthographic size by a factor, where a factor below 1 zooms in and above 1
 * zooms out. Returns the factor actually applied.
 */
using UnityEngine;

public class UIZoom : MonoBehaviour 
{
	public Camera cam;
	public float minOrthoSize = 1;
	public float maxOrthoSize = 10;
	
	void Start () 
	{
		if (cam == null) 
		{
			cam = Camera.main;
		}
	}
	
	public float Zoom (float factor) 
	{
		if (Debug.isDebugBuild) 
		{
			Debug.Log("Scale factor: " + factor);
		}
		
		float orthoSize = cam.orthographicSize;
		// Scales only while still inside the limits in that direction; otherwise it reports 1 to
		// show nothing changed.
		if((factor < 1 && orthoSize > minOrthoSize) || (factor > 1	&& orthoSize < maxOrthoSize))
		{
			cam.orthographicSize *= factor;
		}
		else
		{
			factor = 1;
		}
		return factor;
	}
}
