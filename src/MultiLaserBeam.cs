/*
 * Builds a column of laser beams at start + i * offset, plus filler pieces between neighbours, and
 * on each enable shows a random contiguous run of one to maxOnScreen beams. When alternateTime is
 * positive a coroutine shifts that run back and forth by alternateStep, hiding everything for
 * alternateGap between moves. Beams shown after a shift grow in with a scale fade and keep their
 * colliders off until it ends; OnDisable restores the saved origin scales and colliders.
 */
using UnityEngine;
using System.Collections;

public class MultiLaserBeam : MonoBehaviour {
	public Transform laserBeam;
	public Transform laserFiller;
	public int laserCount = 3;
	public int maxOnScreen = 2;
	public bool vertical = false;
	public float alternateGap = 0.25f;
	public int alternateStep = 1;
	public Vector3 start;
	public Vector3 offset;
	public Vector3 angle;
	public float alternateTime;
	public float fadeInDuration = 1;
	public AnimationCurve fadeInAnimCuve = AnimationCurve.Linear(1, 1, 0, 0);

	Transform[] lasers;
	LaserBeam[] laserBeams;
	Vector3[] originScales;
	Transform[] fillers;
	new protected Transform transform;

	int startIndex;
	int endIndex;
	int onScreenCount;

	// Use this for initialization
	void Awake () {
		transform = gameObject.transform;
		lasers = new Transform[laserCount];
		laserBeams = new LaserBeam[laserCount];
		originScales = new Vector3[laserCount];
		// Filler i sits between beams i and i + 1, hence one fewer fillers than beams.
		fillers = new Transform[laserCount - 1];

		for (int i = 0; i < laserCount; i++) {
			Vector3 pos = start + i * offset;
			lasers[i] = (Transform)Instantiate(laserBeam);
			lasers[i].parent = transform;
			lasers[i].localPosition = pos;
			lasers[i].localRotation = Quaternion.Euler(angle);
			laserBeams[i] = lasers[i].GetComponent<LaserBeam>();
			originScales[i] = laserBeams[i].origin.localScale;
			laserBeams[i].PositionReflection(new Vector3(laserBeams[i].moveOriginTo.x, -pos.y + 0.1f, laserBeams[i].moveOriginTo.z));
		}

		// When this is skipped the filler entries stay null, so every filler access below is
		// guarded by the same maxOnScreen check.
		if(maxOnScreen > 1) {
			for (int i = 0; i < laserCount - 1; i++) {
				fillers[i] = (Transform)Instantiate(laserFiller);
				fillers[i].parent = transform;
				fillers[i].localPosition = start + i * offset;
				fillers[i].localRotation = Quaternion.Euler(angle);
			}
		}
	}

	void OnEnable () {
		onScreenCount = Random.Range(1, maxOnScreen + 1);
		// Integer Range excludes its max, so the run always fits: with 3 lasers and 2 on screen,
		// startIndex is 0 or 1 and endIndex 2 or 3.
		startIndex = Random.Range(0, laserCount - onScreenCount + 1);
		endIndex = startIndex + onScreenCount;

		bool prevLaserVisible = false;
		Vector3 scale = Vector3.one;

		if (maxOnScreen > 1) {
			for (int i = 0; i < laserCount - 1; i++) {
				fillers[i].gameObject.SetActive(false);
			}
		}

		for (int i = 0; i < laserCount; i++) {
			if (i >= startIndex && i < endIndex) {
				lasers[i].gameObject.SetActive(true);

				// A filler is shown only between two adjacent visible beams, centred between their
				// heights and scaled to beam length by offset.y.
				if (maxOnScreen > 1 && prevLaserVisible) {
					fillers[i - 1].gameObject.SetActive(true);
					fillers[i - 1].localPosition = new Vector3(laserBeams[i].moveOriginTo.x,
						(lasers[i].localPosition.y + lasers[i-1].localPosition.y) / 2, 0.01f);

					scale = fillers[i - 1].localScale;
					fillers[i - 1].localScale = new Vector3(laserBeams[i].laserLength, offset.y, scale.z);
				}

				prevLaserVisible = true;
			} else {
				lasers[i].gameObject.SetActive(false);
				prevLaserVisible = false;
			}
		}

		if (alternateTime > 0) {
			StartCoroutine(Alternate());
		}
	}

    void OnDisable() {
		StopAllCoroutines();
		for (int i = 0; i < laserCount; i++) {
			// StopAllCoroutines can cut a fade short, leaving a shrunken origin with its collider
			// off, so both are reset here.
			laserBeams[i].origin.localScale = originScales[i];
			laserBeams[i].origin.collider.enabled = true;
		}
	}

	IEnumerator Alternate () {
		while (alternateTime > 0) {
			yield return Yielders.Get(alternateTime);

			// Bounces at the ends: with 3 lasers, 2 visible and step 1, the run 1..3 turns the
			// step to -1 and moves to 0..2, where the step turns back to +1. The sign change is
			// kept in the field.
			if (endIndex == laserCount) {
				alternateStep = -Mathf.Abs(alternateStep);
			} else if(startIndex == 0) {
				alternateStep = Mathf.Abs(alternateStep);
			}
			startIndex += alternateStep;
			endIndex += alternateStep;

			DeactivateAll();
			yield return Yielders.Get(alternateGap);
			Activate();
		}
	}

	void DeactivateAll () {
		for (int i = 0; i < laserCount; i++) {
			lasers[i].gameObject.SetActive(false);
		}
		if (maxOnScreen > 1) {
			for (int i = 0; i < laserCount - 1; i++) {
				fillers[i].gameObject.SetActive(false);
			}
		}
	}

	void Activate () {
		for (int i = startIndex; i < endIndex; i++) {
			lasers[i].gameObject.SetActive(true);
			if (maxOnScreen > 1 && i > startIndex) {
				fillers[i - 1].gameObject.SetActive(true);
				fillers[i - 1].localPosition = new Vector3(laserBeams[i].moveOriginTo.x,
					(lasers[i].localPosition.y + lasers[i-1].localPosition.y) / 2, 0.01f);
				Vector3 scale = fillers[i - 1].localScale;
				fillers[i - 1].localScale = new Vector3(laserBeams[i].laserLength, offset.y, scale.z);
			}
			StartCoroutine(FadeIn(laserBeams[i].origin));
		}
	}

	IEnumerator FadeIn (Transform theLaserBeam) {
		// Disable the laser's collider first
		theLaserBeam.collider.enabled = false;

		float elapsedTime = 0;
		Vector3 scale = theLaserBeam.localScale;
		while (elapsedTime < fadeInDuration) {
			// The curve is sampled in seconds; with the default curve the y scale equals elapsed
			// time, growing from 0 to 1 over one second.
			theLaserBeam.localScale = new Vector3(scale.x, fadeInAnimCuve.Evaluate(elapsedTime), scale.z);
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		theLaserBeam.localScale = scale;

		yield return Yielders.Get(0.1f);
		theLaserBeam.collider.enabled = true;
	}
}
