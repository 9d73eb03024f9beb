/*
 * While the tutorial mode is on, polls every checkIntervals seconds for a raycast hit within
 * searchDistance whose root name starts with a tutorial's obstacle module name, and plays the
 * first tutorial that fits. Playing one ends polling until the tutorial's OnEnd calls
 * StartSearching, which restarts it; when tutorial mode ends, the component disables itself.
 */
using UnityEngine;
using System.Collections;

public class TutorialFinder : MonoBehaviour {
	public CharacterMotor characterMotor;
	public RaycastEveryFrame rayCast;
	public float searchDistance = 10.0f;
	public float checkIntervals = 0.1f;

	private RaycastHit hit;
	private GameState gameState;
	/// <summary>
	/// Root of the obstacle that last triggered a tutorial, so the same obstacle cannot trigger a
	/// second one.
	/// </summary>
	private Transform lastObstacle;
	
	void Awake() {
		gameState = Singlet<GameState>.Instance;

		if (characterMotor == null) {
			characterMotor = GetComponent<CharacterMotor>();
		}

		if (rayCast == null) {
			rayCast = GetComponent<RaycastEveryFrame>();
		}
	}

	void OnEnable() {
		StartCoroutine(FindTutorial());
	}

	void StartSearching() {
		// Unsubscribing here keeps handlers from stacking, since FindTutorial subscribes again
		// each time it plays a tutorial.
		gameState.tutorial.OnEnd -= StartSearching;
		StartCoroutine(FindTutorial());
	}

	void OnDisable() {
		if (gameState != null && gameState.tutorial != null) {
			gameState.tutorial.OnEnd -= StartSearching;
		}
	}

	IEnumerator FindTutorial() {
		while (gameState.tutorialActive) {
			if (!characterMotor.state.dead && characterMotor.state.running &&
			    rayCast.collided && rayCast.hitInfo.distance <= searchDistance) {
			
				hit = rayCast.hitInfo;
				Transform hitRoot = hit.transform.root;
				string hitRootName = hitRoot.name;
				
				foreach (Tutorial tut in gameState.tutorial.tutorials) {
					if (tut.obstacleModule != null && // make sure the object is not the root object.  We don't want to interpret that root object as a valid obstacle
					    hitRoot != lastObstacle &&
					    hitRootName.StartsWith(tut.obstacleModule.name)) {
						
						// Skips tutorials already completed, hits beyond a positive trigger
						// distance (zero or less means no limit), and swipes toward the edge lane
						// the character is at or leaving, e.g. SwipeLeft at lane -1.
						if (tut.completed || (tut.triggerDistance > 0.0f && tut.triggerDistance < hit.distance) ||
						    (tut.type == TutorialType.SwipeLeft && (characterMotor.currentLane == -1 ||
						                                            (characterMotor.state.laneChangeActive && characterMotor.previousLane == -1))) ||
						    (tut.type == TutorialType.SwipeRight && (characterMotor.currentLane == 1 ||
						                                             (characterMotor.state.laneChangeActive && characterMotor.previousLane == 1)))) {
							continue;
						}

						// Player already moving to the lane specified by obstacle
						if ((tut.type == TutorialType.SwipeLeft || tut.type == TutorialType.SwipeRight) &&
						    characterMotor.state.laneChangeActive) {
							// Ends this check with no tutorial; the next interval tries again.
							break;
						}

						// i.e., Bounce when jumping
						if (tut.type == TutorialType.SwipeUp && !characterMotor.controller.isGrounded) {
							break;
						}
						
						lastObstacle = hitRoot;

						gameState.tutorial.OnEnd += StartSearching;
						gameState.tutorial.Play(tut);

						yield break;
					}
				}
			}

			yield return Yielders.Get(checkIntervals);
		}

		enabled = false;
	}
}
