/*
 * Logs the screen width and height in development builds at OnEnable and again at Start.
 */
using UnityEngine;

public class ScreenSizeTest : MonoBehaviour {
	void Start () {
		if (Debug.isDebugBuild) Debug.Log ("Start: " + Screen.width.ToString() + " " + Screen.height.ToString());
	}
	
	void OnEnable(){
		if (Debug.isDebugBuild) Debug.Log ("OnEnable: " + Screen.width.ToString() + " " + Screen.height.ToString());
	}
}
