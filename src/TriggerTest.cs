/*
 * Logs trigger enter, stay and exit events to the console, only in debug builds.
 */
using UnityEngine;

public class TriggerTest : MonoBehaviour {
	
	private void OnTriggerEnter() {
		if (Debug.isDebugBuild) {
			Debug.Log("+ Enter");
		}
	}

	private void OnTriggerStay() {
		if (Debug.isDebugBuild) {
			Debug.Log("  Stay");
		}
	}
	
	private void OnTriggerExit() {
		if (Debug.isDebugBuild) {
			Debug.Log("- Exit");
		}
	}
}
