/*
 * Copies its checkIntervals at start onto the player's TutorialFinder, setting that finder's
 * polling period.
 */
using UnityEngine;

public class TutorialFinderTweaker : MonoBehaviour {
	public float checkIntervals = 0.1f;
	
	void Start () {
		TutorialFinder tutorialFinder = Singlet<GameState>.Instance.playerMotor.GetComponent<TutorialFinder>();

		if (tutorialFinder != null) {
			tutorialFinder.checkIntervals = checkIntervals;
		}
	}
}
