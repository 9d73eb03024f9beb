/*
 * Turns the Blur component on while the game is paused and off on unpause, driven by
 * NotificationCenter messages.
 */
using UnityEngine;

public class CameraBlurController : MonoBehaviour {
	public Blur blur;

	void Start() {
		if (blur == null) {
			blur = GetComponent<Blur>();
		}
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPauseGame");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnUnPauseGame");
	}

	private void OnPauseGame() {
		blur.enabled = true;
	}

	private void OnUnPauseGame() {
		blur.enabled = false;
	}
}
