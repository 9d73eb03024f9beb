/*
 * Measures frame time over a timed window and scales the scene's swipe gesture thresholds to match
 * it. Awake caches the target frame time and the SwipeGesture, and Start restores the configured
 * thresholds and may begin gauging. The Gauge coroutine averages clamped frame times and hands the
 * result to SetSensitivity, which either scales or resets the gesture.
 */
using UnityEngine;
using TouchScript.Gestures;
using System.Collections;

public class SwipeSensitivityGauge : MonoBehaviour {

	public bool gaugeOnStart;
	public float duration = 10f;
	public int captureEveryNth = 1;
	public float startDelay;
	
	public bool gauging;
	
	int frameCount;
	float frameTime;

	SwipeGesture swipeGesture;
		
	void Awake() {
	    frameTime = 1f / Application.targetFrameRate;

	 	if (swipeGesture == null) {
			swipeGesture = FindObjectOfType<SwipeGesture>();
		}

		if (captureEveryNth < 1) {
			captureEveryNth = 1;
		}
	}
	
	void Start() {
		ResetSensitivity();
		if (gaugeOnStart && GameParameters.Instance.gaugeSensitivity && swipeGesture != null) {
			StartGauging();
		}
	}
		
	public void StartGauging() {
		if (!gauging) {
			StartCoroutine(Gauge());
		}
	}

	IEnumerator Gauge() {
		gauging = true;

		yield return Yielders.Get(startDelay);
		
		float elapsedTime = 0f;
		float averageTime = 0f;

		float t = 0;
		float count = 0;
		
		while (gauging && elapsedTime < duration) {
				// Clamping at the target frame time means no frame counts as faster than the
				// target, so the average is never below frameTime.
				t = Mathf.Clamp(Time.deltaTime, frameTime, Time.maximumDeltaTime);
				if (frameCount % captureEveryNth == 0) {
					averageTime += t;
					count++;
				}
				
				elapsedTime += t;

				frameCount++;
				
			yield return null;
		}
		
		// StopGauging only ends the loop, so an early stop still applies the samples gathered so
		// far.
		SetSensitivity(averageTime / count);
		
		gauging = false;
	}
	
	public void StopGauging() {
		gauging = false;
	}
		
	public void SetSensitivity(float averageTime) {
		if (swipeGesture != null) {
			// Averages within the buffer of the target count as full speed and restore the
			// configured thresholds.
			if (averageTime > frameTime + GameParameters.Instance.swipeSensitivityBuffer) {
				// With frameTime 1/60, averageTime 1/30 and swipeSensitivity 1, this gives 2 and
				// halves all three thresholds; an average equal to frameTime gives 1.
				float sensitivity = (averageTime / frameTime * GameParameters.Instance.swipeSensitivity) - (GameParameters.Instance.swipeSensitivity - 1f);
	
				swipeGesture.SwipeTime = GameParameters.Instance.swipeTime / sensitivity;
				swipeGesture.MinDistance = GameParameters.Instance.swipeMinDistance / sensitivity;
				swipeGesture.MovementThreshold = GameParameters.Instance.swipeMovementThreshold / sensitivity;
				
				if (Debug.isDebugBuild) {
					Debug.Log("Set sensitivity - averageTime: " + averageTime + " swipeTime: " + swipeGesture.SwipeTime + " minDistance: " + swipeGesture.MinDistance + " movementThreshold: " + swipeGesture.MovementThreshold);
				}
			} else {
				ResetSensitivity();
			}
		}
	}
	
	public void ResetSensitivity() {
		if (swipeGesture != null) {
			swipeGesture.SwipeTime = GameParameters.Instance.swipeTime;
			swipeGesture.MinDistance = GameParameters.Instance.swipeMinDistance;
			swipeGesture.MovementThreshold = GameParameters.Instance.swipeMovementThreshold;
			
			if (Debug.isDebugBuild) {
				Debug.Log("Reset Sensitivity - swipeTime: " + swipeGesture.SwipeTime + " minDistance: " + swipeGesture.MinDistance + " movementThreshold: " + swipeGesture.MovementThreshold);
			}
		}
	}	

}
