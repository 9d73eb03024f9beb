/*
 * Runs a row of sliding door pairs: when the player distance trigger fires, the console swaps to
 * its active look, an alarm plays and pairs slide one after another, left to +moveDistance and
 * right to -moveDistance, each pair's colliders switching on once it arrives. Breaking the console
 * turns off the current pair's colliders and makes CloseDoors slide that pair back to x 0,
 * restarting it if it had finished. A module-load event starts three raycasts that remove
 * obstacles one lane to the side.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlayerDistanceTrigger))]
public class MuseumSecurityDoors : MonoBehaviour {
	public Transform[] leftDoors;
	public Transform[] rightDoors;
	public GameObject console;
	public GameObject activeConsole;
	public PlayerDistanceTrigger distanceTrigger;
	public Obstacle obstacle;
	
	public float closingDuration = 2f;
	public float interval = 0.2f;

	bool consoleBroken = false;

	float moveDistance = 1.1f;
	int doorIndex;
	int doorCount;

	bool done = false;
	Transform trans;

	void Awake () {
		trans = transform;
		if (obstacle == null) {
			obstacle = GetComponent<Obstacle>();
		}
	}

	void OnEnable () {
		consoleBroken = false;

		distanceTrigger.enabled = true;
		// HandleTriggered unsubscribes itself, so the doors run once per enable.
		distanceTrigger.Triggered += HandleTriggered;
	
		doorIndex = 0;
		doorCount = leftDoors.Length;
		done = false;
		console.SetActive(true);
		activeConsole.SetActive(false);

		Vector3 pos;
		// Resets each pair to x 0 with colliders off so a reused instance starts over; rightDoors
		// is indexed by the length of leftDoors.
		for (int i = 0; i < doorCount; i++) {
			pos = leftDoors[i].localPosition;
			pos.x = 0;
			leftDoors[i].localPosition = pos;

			pos = rightDoors[i].localPosition;
			pos.x = 0;
			rightDoors[i].localPosition = pos;

			leftDoors[i].collider.enabled = false;
			rightDoors[i].collider.enabled = false;
		}

		Singlet<LevelBuilder>.Instance.OnModuleLoaded += OnModuleLoadedHandler;

		if (obstacle.breakableObstacle != null) {
			obstacle.breakableObstacle.OnBreak += BreakConsole;
		}
	}

	void OnDisable () {
		if (obstacle.breakableObstacle != null) {
			obstacle.breakableObstacle.OnBreak -= BreakConsole;
		}

		if (Singlet<LevelBuilder>.IsReady())
			Singlet<LevelBuilder>.Instance.OnModuleLoaded -= OnModuleLoadedHandler;

		if (distanceTrigger != null) {
			distanceTrigger.Triggered -= HandleTriggered;
			distanceTrigger.enabled = false;
		}
	}

	void HandleTriggered () {
		distanceTrigger.Triggered -= HandleTriggered;
		StartCoroutine(CloseDoors());
	}

	IEnumerator CloseDoors () {
		// Spreads the whole travel over closingDuration minus the waits: 3 pairs, 1.1 distance, 2
		// s and a 0.2 s interval give 3.3 / 1.4, about 2.36 units per second. closingDuration must
		// exceed doorCount * interval to keep speed positive.
		float speed = (doorCount * moveDistance) / (closingDuration - (doorCount * interval));
		Vector3 leftPos = leftDoors[doorIndex].localPosition;
		Vector3 rightPos = rightDoors[doorIndex].localPosition;
		float curDoorMoveDist = 0;

		// On a run restarted after a break, or one started after the console was already broken,
		// the console swap and alarm are skipped.
		if (!consoleBroken) {
			console.SetActive(false);
			activeConsole.SetActive(true);
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget("alarm", trans);
		}

		yield return Yielders.Get(interval);

		while (true) {
			if (consoleBroken) {
				// If the console broke before the first pair moved, x is already 0, so this snaps,
				// plays the shut sound and ends at once.
				if (leftPos.x > 0) {
					curDoorMoveDist = speed * Time.deltaTime;
					leftPos.x -= curDoorMoveDist;
					leftDoors[doorIndex].localPosition = leftPos;
					rightPos.x += curDoorMoveDist;
					rightDoors[doorIndex].localPosition = rightPos;
				} else {
					leftPos.x = 0;
					leftDoors[doorIndex].localPosition = leftPos;
					rightPos.x = 0;
					rightDoors[doorIndex].localPosition = rightPos;
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget("musSecDoor", trans, false, 1f, 1.2f, 0f, "musSecDoorShut");	
					break;
				}
			} else {
				if (curDoorMoveDist < moveDistance) {
					// curDoorMoveDist is reset per pair, so this sound plays once at the start of
					// each pair's slide.
					if (curDoorMoveDist == 0) {
						DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget("musSecDoor", trans, false, 0.9f, null, 0, "musSecDoor");
					}
					curDoorMoveDist += speed * Time.deltaTime;
					leftPos.x = curDoorMoveDist;
					leftDoors[doorIndex].localPosition = leftPos;
					rightPos.x = -curDoorMoveDist;
					rightDoors[doorIndex].localPosition = rightPos;
				} else {
					leftPos.x = moveDistance;
					leftDoors[doorIndex].localPosition = leftPos;
					rightPos.x = -moveDistance;
					rightDoors[doorIndex].localPosition = rightPos;
					leftDoors[doorIndex].collider.enabled = true;
					rightDoors[doorIndex].collider.enabled = true;
					curDoorMoveDist = 0;

					// After the last pair the loop ends and done is set, letting a later
					// BreakConsole restart the coroutine.
					if (doorIndex >= doorCount - 1) {
						DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget("musSecDoor", trans, false, 1f, null, 0f, "musSecDoorShut");
						break;
					} else if (!consoleBroken || doorIndex < (doorCount - 2)) {
						doorIndex++;
						leftPos = leftDoors[doorIndex].localPosition;
						rightPos = rightDoors[doorIndex].localPosition;
						yield return Yielders.Get(interval);
					}
				}
			}

			yield return null;
		}

		done = true;
	}

	public void BreakConsole () {
		consoleBroken = true;
		leftDoors[doorIndex].collider.enabled = false;
		rightDoors[doorIndex].collider.enabled = false;

		if (done) {
			StartCoroutine(CloseDoors());
		}
	}

	IEnumerator RemoveObstacleAhead () {
		int objectCount = 0;

		while (objectCount < 3) {
			yield return Yielders.Get(.5f);
			RaycastHit hit;
			// The origin is one lane width to the side at heights 0.5, 1 and 1.5 on successive
			// passes about half a second apart; the ray length equals the player's speed.
			if (Physics.Raycast(trans.position + trans.right * Singlet<GameState>.Instance.playerMotor.laneWidth + new Vector3(0, ((float)objectCount + 1) * 0.5f, 0), trans.forward, out hit, Singlet<GameState>.Instance.playerMotor.speed, 2048)) {
				obstacle.obstacleManager.Remove(hit.transform.root);
			}
			
			yield return null;
			objectCount++;
		}
	}

	void OnModuleLoadedHandler (LevelModule module) {
		Singlet<LevelBuilder>.Instance.OnModuleLoaded -= OnModuleLoadedHandler;
	
		StartCoroutine(RemoveObstacleAhead());
	}
	
	void OnDrawGizmos () {
		if (trans != null) {
			Vector3 from = trans.position + trans.right * Singlet<GameState>.Instance.playerMotor.laneWidth + new Vector3(0, 0.5f, 0);
			Gizmos.DrawLine(from, from + (trans.forward * Singlet<GameState>.Instance.playerMotor.speed));
		}
	}
}
