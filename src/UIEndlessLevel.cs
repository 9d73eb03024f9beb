/*
 * Animates an end-of-run summary: it shows the stars object, waits for that animation plus
 * interval, and then counts up each stat in turn before GrantBonuses runs. A touch or a click
 * clears animateValues, and after that the remaining stats jump straight to their values with no
 * waits.
 */
using UnityEngine;
using System.Collections;

public class UIEndlessLevel : MonoBehaviour, IUIWindowAnimator {

	#region public vars 
	public GameObject starsCollected;
	public PlayStatDisplay[] stats;
	public bool animateValues = true;
	public float statCountDuration = 1f;
	public float interval = 0.5f;
	#endregion

	void Start()
	{
		if (starsCollected != null) {
			starsCollected.SetActive(false);
		}
		StartCoroutine(AnimateMenu());
	}

	void Update()
	{
		if (animateValues) {
			if (Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
				animateValues = false;
			}
		}
	}

	public IEnumerator AnimateMenu()
	{
		if (starsCollected != null) {
			starsCollected.SetActive(true);
		}

		if (animateValues) {
			yield return null;
			// Waits one frame first so the animator reports the state it has just entered;
			// starsCollected must be assigned on this path.
			yield return Yielders.Get(starsCollected.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length + interval);
		}

		StartCoroutine(CountStats());
		yield break;
	}

	public IEnumerator CountStats()
	{
		for (int i = 0; i < stats.Length; i++) {
			if (animateValues) {
				stats[i].SetValue(statCountDuration, 0);
				// After a skip, StopSetValue is called and the loop checks isDone again without
				// yielding, so leaving the loop depends on StopSetValue setting isDone.
				while (!stats[i].isDone) {
					if (animateValues) {
						yield return null;
					} else {
						stats[i].StopSetValue();
					}
				}
				if (animateValues) {
					yield return Yielders.Get(interval);
				}
			} else {
				stats[i].SetValue(0f, 0);
			}
		}

		StartCoroutine(GrantBonuses());
		yield break;
	}

	public IEnumerator GrantBonuses()
	{
		yield break;
	}
}
