/*
 * Plays a scale transition on a mask object over a full-screen cover. AnimateScale sizes the cover
 * to the UI camera's world extent, waits for the level to finish loading when the main menu is not
 * active, holds for delay, and then lerps the mask between start and end over duration. reverse
 * swaps the direction, and paused freezes progress. OnStart, OnTransitionStart and OnEnd fire at
 * those stages, and the object deactivates at the end when hideWhenDone is set.
 */
using UnityEngine;
using System;
using System.Collections;

public class UICameraMask : MonoBehaviour {

	#region public vars
	public GameObject cover;
	public GameObject mask;

	public float duration = 1f;
	public bool hideWhenDone = true;
	public bool triggerOnEnable = true;

	public Camera uiCam;

	public float delay;

	public Vector3 start;
	public Vector3 end;
	public bool reverse;
	#endregion

	#region private vars
	private bool paused = false;
	#endregion

	public Action OnStart;
	public Action OnTransitionStart;
	public Action OnEnd;

	void Awake()
	{
		if (uiCam == null) {
			// Falls back to the object tagged UICamera when no camera is assigned in the
			// inspector.
			uiCam = GameObject.FindGameObjectWithTag("UICamera").camera;
		}
	}

	void OnEnable()
	{
		if (triggerOnEnable) {
			PlayTransition();
		}
	}

	public void PlayTransition()
	{
		StartCoroutine(AnimateScale());
	}

	public void StopTransition()
	{
		// Stops every coroutine on this component, not only the transition.
		StopAllCoroutines();
	}

	public void PauseTransition()
	{
		paused = true;
	}

	public void UnpauseTransition()
	{
		paused = false;
	}

	public IEnumerator AnimateScale()
	{
		if (OnStart != null) {
			OnStart();
		}

		cover.transform.localScale = new Vector3(ScreenSpace.GetWorldWidth(uiCam), ScreenSpace.GetWorldHeight(uiCam), 1f);

		if (Debug.isDebugBuild)
			Debug.Log("UICameraMask AnimateScale - started");

		// wait a level to be loaded
		if (Singlet<GameState>.IsReady() && !Singlet<GameState>.Instance.mainMenuActive) {
			while (!Singlet<GameState>.Instance.levelLoaded) {
				yield return null;
			}
		}

		if (Debug.isDebugBuild)
			Debug.Log("UICameraMask AnimateScale - level loaded");

		Transform trans = mask.transform;
		float t = 0f;
		float factor = 1f / duration;


		if (reverse == false) {
			trans.localScale = start;
		} else {
			trans.localScale = end;
		}

		if (delay > 0f) {
			yield return Yielders.Get(delay);
		}

		if (Debug.isDebugBuild)
			Debug.Log("UICameraMask AnimateScale - starting transition - paused: " + paused);

		if (OnTransitionStart != null) {
			OnTransitionStart();
		}

		while (t < duration) {

			while (paused) {

				if (Debug.isDebugBuild)
					Debug.Log("UICameraMask AnimateScale - in loop - paused");

				yield return null;
			}

			if (reverse == false) {
				trans.localScale = Vector3.Lerp(start, end, t * factor);
			} else {
				trans.localScale = Vector3.Lerp(end, start, t * factor);
			}

			// Each frame advances t by at least 0.01667 seconds, so at high frame rates the
			// transition finishes in less real time than duration; at 120 fps with a duration of
			// 1, it takes about 60 frames, or half a second.
			t += Mathf.Clamp(Time.deltaTime, 0.01667f, Time.maximumDeltaTime);
			yield return null;
		}

		// Snaps to the final scale, because the last lerp step runs while t is still below
		// duration.
		if (reverse == false) {
			trans.localScale = end;
		} else {
			trans.localScale = start;
		}

		if (OnEnd != null) {
			OnEnd();
		}

		if (hideWhenDone) {
			gameObject.SetActive(false);
		}
	}
}
