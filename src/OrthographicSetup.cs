/*
 * On Awake, switches this object's camera to orthographic and sizes it so one world unit matches
 * one screen pixel vertically.
 */
using UnityEngine;

public class OrthographicSetup : MonoBehaviour {
	// Use this for initialization
	void Awake () {
        if (Debug.isDebugBuild)
            Debug.LogWarning("Camera set to orthographic and it's size adjusted to closer match pixel usage (FYI this is NOT neccesary for using ScreenPlacement, you can even use a perspective camera).");
		camera.orthographic = true;
		// orthographicSize is half the view height, and integer division truncates: a 1080-pixel
		// screen gives 540, so the view spans 1080 units.
		camera.orthographicSize = Screen.height / 2;
	}
}
