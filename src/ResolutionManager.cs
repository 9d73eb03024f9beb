/*
 * Measures the average frame rate over the first seconds of each level and stores a screen
 * resolution multiplier of 0.75 or 1.
 */
using UnityEngine;
using System.Collections;
using PreviewLabs;

public class ResolutionManager : MonoBehaviour {

	public float fpsCheckDuration = 3;
	public float switchFPS = 30;
		
	void Start() {
		if(GameParameters.Instance.adjustResolution)
			NotificationCenter.DefaultCenter.AddObserver(this, "StartLevel");
	}

	void StartLevel() {
		StartCoroutine(DetermineFPS());
	}
	
	private IEnumerator DetermineFPS() {
		var elapsedTime = 0f;
		var frameCount = 0;
		
		while(elapsedTime < fpsCheckDuration) {
			frameCount++;
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		
		// Frames per accumulated second: 75 frames in 3 seconds gives 25, which is below 30, so
		// 0.75 is stored.
		var fps = frameCount / elapsedTime;
		
		if (fps < switchFPS)
			PlayerPrefs.SetFloat("screenResMultiplier", 0.75f);
		else
			PlayerPrefs.SetFloat("screenResMultiplier", 1f);
	}
}
