/*
 * Freezes the view behind UI windows: ShowCapture captures the cameras in cams, optionally
 * blurred, onto a quad parented to the UI camera and can stop those cameras rendering, while
 * HideCapture undoes it. Windows passed to ShowCapture are counted, and the capture stays up until
 * each of them is removed again. The quad is built on first use and then toggled active, which
 * isShowing reports. FadeIn disables the cameras only when its fade ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenCapture : Singlet<ScreenCapture>
{
	public Camera uiCam;
	/// <summary>
	/// Only given to a quad that ShowCapture builds itself. Its sharedMaterial is edited, so
	/// texture and alpha changes reach every renderer using it.
	/// </summary>
	public Material material;
	public bool fadeIn = false;
	public float fadeDuration;
	public int blurRadius = 3;
	public int blurIterations = 1;
	public bool blur = false;
	public bool disableOtherCams = true;
	
	public GameObject imagePlane;
	public Camera[] cams;
	public Transform foregroundObject;
	
	Transform imagePlaneTrans;
	Texture2D tex;
	
	List<GameObject> connectedWindows = new List<GameObject>();
	
	void Awake() 
	{
		// If no object is tagged UICamera, uiCam stays null. ScreenSpace then reports zero size
		// and the first ShowCapture returns early.
		if (uiCam == null)
		{
			GameObject go = GameObject.FindGameObjectWithTag("UICamera");
			if (go != null) {
				uiCam = go.camera;
			}
			else {
				if (Debug.isDebugBuild)	{
					Debug.LogError("Couldn't find UI Camera");
				}
				return;
			}
		}
		
	}
	
	public void ShowCapture(GameObject window = null) 
	{	
		if (imagePlane == null) {
		
			// World height is 2 × orthographicSize and width is scaled by the aspect ratio:
			// orthographicSize 5 on 1280×720 gives 17.78 × 10 units.
			float width = ScreenSpace.GetWorldWidth(uiCam);
			float height = ScreenSpace.GetWorldHeight(uiCam);
			if (width == 0 || height == 0) {
				return;
			}
			
			imagePlane = Utils.CreateQuad(width, height);
			imagePlane.layer = 5;
			imagePlaneTrans = imagePlane.transform;
			imagePlaneTrans.parent = uiCam.transform;
			imagePlane.renderer.sharedMaterial = material;
		}
		
		else {
			imagePlaneTrans = imagePlane.transform;
			imagePlane.SetActive(true);
		}
		
		imagePlaneTrans.localPosition = new Vector3(0, 0, uiCam.farClipPlane / 2);
		
		
		if (cams == null || cams.Length == 0)
		{
			cams = new Camera[] {Camera.main};
		}
		
		if (blur)
		{			
			tex = BlurImage.FastBlur(Utils.CaptureScreen (cams, 0.0625f), blurRadius, blurIterations);
		}
		
		else
		{
			tex = Utils.CaptureScreen (cams, 1);
		}
		
		imagePlane.renderer.sharedMaterial.mainTexture = tex;
		
		if (fadeIn == true)
		{
			StartCoroutine(FadeIn());
		}
		
		else if (disableOtherCams == true)
		{
			foreach(Camera cam in cams) {
				cam.enabled = false;
			}
		}
		
		// add window to list
		if (window != null && !connectedWindows.Contains(window)) {
			connectedWindows.Add (window);
		}
		
		if (Debug.isDebugBuild) {
			Debug.Log("Show Capture - showing: " + isShowing.ToString() + " count: " + connectedWindows.Count.ToString());
		}
	}
	
	// show at specific z plane
	public void ShowCapture(float z, GameObject window = null) {
		ShowCapture(window);
		SetZPlane(z);
	}
	
	public void SetZPlane(float z) {
		if (imagePlaneTrans != null) {
			imagePlaneTrans.localPosition = new Vector3(0, 0, z);
		}
	}
	
	public float GetZPlane() {
		if (imagePlaneTrans != null) {
			return imagePlaneTrans.localPosition.z;
		}
		return 0;
	}
	
	public void HideCapture (GameObject window = null)
	{
		
		if (Debug.isDebugBuild) {
			Debug.Log("Hide Capture - currently showing: " + isShowing.ToString());
		}
		
		if (isShowing)
		{
			if (window != null)  {
				if (Debug.isDebugBuild) {
					Debug.Log ("remove window: " + window.name);
				}
				connectedWindows.Remove (window);
			}
		
			// only hide the capture once no windows are connected
			if (connectedWindows.Count == 0) {
				imagePlane.SetActive(false);
				
				if (disableOtherCams == true)
				{
					foreach (Camera cam in cams)
					{
						// Re-enables whatever cams holds now, which differs from the disabled set
						// if SetCamera ran since ShowCapture.
						cam.enabled = true;
					}
				}
				
				imagePlane.renderer.sharedMaterial.mainTexture = null;	
				tex = null;
			}
			
			
		}
		
		// clear connected windows
		else if (connectedWindows.Count != 0) {
			connectedWindows.Clear();
		}

	}
	
	IEnumerator FadeIn()
	{
		
		Material mat = imagePlane.renderer.sharedMaterial;
		Color col = mat.color;
		
		float t = 0;
		// Alpha climbs from 0 to 1 over fadeDuration seconds: 0.5 s gives factor 2, about 30
		// frames at 60 fps.
		float factor = 1f / fadeDuration;
		
		if (Debug.isDebugBuild) {
			Debug.Log ("FadeIn");
		}
		
		while (t < 1f)
		{
			mat.color = new Color(col.r, col.g, col.b, t);
			
			t += Time.deltaTime * factor;
			
			yield return null;
		}
		
		mat.color = new Color(col.r, col.g, col.b, 1f);
		
		// HideCapture may have run during the fade. Checking isShowing avoids disabling cameras it
		// just re-enabled.
		if (disableOtherCams == true && isShowing)
		{
			foreach(Camera cam in cams)
			{
				cam.enabled = false;
			}
		}
	}
	
	// Directly specify a camera if you are using a custom one for your menus
	public void SetCamera (Camera theCamera) 
	{
		cams = new Camera[] {theCamera};
	}
	
	// Directly specify a camera if you are using a custom one for your menus
	public void SetCamera (Camera[] theCameras) 
	{
		cams = theCameras;
	}
	
	public bool isShowing
	{
		get
		{
			if (imagePlane != null)
			{
				return imagePlane.activeSelf;
			}
			return false;
		}
	}
}
