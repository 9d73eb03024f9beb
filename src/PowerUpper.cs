using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// Manages player's powerups, e.g., positioning, placement, activation/deactivation.
/// </summary>
public class PowerUpper : MonoBehaviour {
	/// <summary>
	/// Ref to the character's motor.
	/// </summary>
	public CharacterMotor character;

	/// <summary>
	/// Possible player's powerups.
	/// </summary>
	public PowerUp[] powerUps;

	/// <summary>
	/// Attach certain powerups to character's parts for aesthetics.
	/// </summary>
	public Transform[] attachTo;

	/// <summary>
	/// List of objects that have been disabled by some kind of powerup
	/// so that they can be re-enabled later on.
	/// </summary>
	public List<GameObject> disabledObjects = new List<GameObject>();

	/// <summary>
	/// Offset for progress bar position.
	/// </summary>
	public Vector2 progressBarOffset;

	/// <summary>
	/// Runs once; entries of powerUps are replaced by the spawned copies, so later code sees only
	/// instances.
	/// </summary>
	void Awake() {
		if (character == null) {
			character = GetComponent<CharacterMotor>();
		}

		for (int i = 0; i < powerUps.Length; i++) {
			// Instantiate powerups here because all powerups are already parented under Reusable object
			Transform obj = (Transform)Instantiate(powerUps[i].transform);

			// Overwrite the powerup impostors with the actual implementations
			if (powerUps[i].type == ItemType.Leap) {
				powerUps[i] = obj.GetComponent<PowerUpLeap>();	
			}
			else if (powerUps[i].type == ItemType.Flythrough) {
				powerUps[i] = obj.GetComponent<PowerUpFlythrough>();	
			}
			else if (powerUps[i].type == ItemType.Magnet) {
				powerUps[i] = obj.GetComponent<PowerUpMagnet>();	
			}
			else if (powerUps[i].type == ItemType.Multiplier) {
				powerUps[i] = obj.GetComponent<PowerUpMultiplier>();	
			}
			else if (powerUps[i].type == ItemType.Shield) {
				powerUps[i] = obj.GetComponent<PowerUpShield>();	
			}
			else if (powerUps[i].type == ItemType.Speed) {
				powerUps[i] = obj.GetComponent<PowerUpSpeed>();	
			}
			else {
				powerUps[i] = obj.GetComponent<PowerUp>();
			}
	
			// Put the actual models of certain powerups under character's body
			if (attachTo.Length > i && attachTo[i] != null) {
				obj.SetParent(attachTo[i], false);
				obj.localRotation = Quaternion.identity;
			}

			powerUps[i].Initialize();
		}
	}

	void OnDisable() {
		// Objects pending a delayed re-enable are restored at once, otherwise they would stay on
		// layer 16 forever.
		if (IsInvoking("ReEnableDisabledObjects")) {
			CancelInvoke();
			ReEnableDisabledObjects();
		}
	}

	/// <summary>
	/// Activate a powerup.
	/// </summary>
	/// <returns>Returns the duration of powerup.</returns>
	public float Activate(ItemType itemType, bool fromInventory = false) {
		// Returns 0 when nothing may be activated; callers read 0 as no duration.
		if (character.state.dead || 
		    !Singlet<GameState>.Instance.gameStarted ||
		    Singlet<GameState>.Instance.gamePaused) {
			return 0.0f;
		}

		float duration = 0.0f;

		// Only the first powerup of a matching type is used; an unknown type returns 0.
		for (int i = 0; i < powerUps.Length; i++) {
			if (powerUps[i].type == itemType) {
				duration = powerUps[i].GetDuration();

				powerUps[i].Activate(duration, fromInventory);
				break;
			}
		}

		return duration;
	}

	/// <summary>
	/// Activate a powerup with a custom duration.
	/// </summary>
	public float Activate(ItemType itemType, float duration, bool fromInventory = false) {
		// Unlike the other overload this skips the started and paused checks, and returns the
		// given duration even when no type matches.
		if (character.state.dead) {
			return 0.0f;
		}

		for (int i = 0; i < powerUps.Length; i++) {
			if (powerUps[i].type == itemType) {
				powerUps[i].Activate(duration, fromInventory);
				break;
			}
		}

		return duration;
	}

	/// <summary>
	/// Deactivate a powerup with a delay, if specified.
	/// </summary>
	public void Deactivate(ItemType itemType, float delay = 0) {
		for (int i = 0; i < powerUps.Length; i++) {
			if (powerUps[i].type == itemType) {
				powerUps[i].Deactivate(delay);
				break;
			}
		}
	}

	/// <summary>
	/// Deactivates all activated items so that everything's reset.
	/// </summary>
	public void DeactivateAll() {
		for (int i = 0; i < powerUps.Length; i++) {
			if (powerUps[i].isActive) {
				powerUps[i].Deactivate(0.0f);
			}
		}
	}

	/// <summary>
	/// Disables the column so that it is no longer collidable and
	/// adds it to the list of disabled objects for future re-enabling.
	/// </summary>
	public void AddToDisabledList(Collider col) {
		GameObject obj = col.gameObject;

		// Layer 16 marks a disabled obstacle; re-enabling puts it back on layer 11.
		obj.layer = 16;
		disabledObjects.Add(obj);

		MasterAudio.PlaySound3DAtTransformAndForget("whip", col.transform, 0.8f, Random.Range(0.8f, 1.1f), 0.0f, "whip2");
	}

	/// <summary>
	/// Spreads active visible bars side by side, each shrunk to length divided by count. E.g. three
	/// bars of length 0.9 get size 0.3 and x offsets 0.05, 0.35 and 0.65 plus progressBarOffset.x.
	/// </summary>
	public void PlaceProgressBar() {
		int count = 0;
		List<int> list = new List<int>();

		for (int i = 0; i < powerUps.Length; i++) {
			if (powerUps[i].isActive && powerUps[i].progressBar != null &&
			    powerUps[i].progressBar.activeSelf) {
				count++;
				list.Add(i);
			}
		}

		float sizeAverage = 0.0f;
		Vector2 originalOffset;
		ScreenPlacement sp;

		// Resize each progress bars so that they all might fit on screen
		for (int i = 0; i < count; i++) {
			sizeAverage = powerUps[list[i]].theProgressBar.length / count;
			powerUps[list[i]].theProgressBar.SetSize(sizeAverage);

			sp = powerUps[list[i]].theProgressBar.GetComponent<ScreenPlacement>();
			if (sp != null) {
				// The y offset is added to the current value each call, so repeated calls keep
				// shifting the bar.
				originalOffset = sp.offset;
				sp.offset = new Vector2((i * sizeAverage) + progressBarOffset.x + 0.05f,
				                        originalOffset.y + progressBarOffset.y);
			}
		}
	}

	public void ReEnableDisabledObjectsDelayed(float delay) {
		Invoke("ReEnableDisabledObjects", delay);
	}

	public void ReEnableDisabledObjects() {
		ReEnableDisabledObjects(0);
	}

	/// <summary>
	/// Zero restores every object; otherwise only those at least minDistance away are restored, yet
	/// the whole list is cleared either way.
	/// </summary>
	public void ReEnableDisabledObjects(float minDistance) {
		if (minDistance == 0) {
			for (int i = 0; i != disabledObjects.Count; i++) {
				if (disabledObjects[i] != null) {
					disabledObjects[i].layer = 11;
				}
			}
		}
		else {
			// Compared as squares to avoid a square root; e.g. a minDistance of 5 compares against
			// 25.
			float minDistanceSqr = minDistance * minDistance;
			Vector3 playerPos = character.transform.position;

			for (int i = 0; i != disabledObjects.Count; i++) {
				if (disabledObjects[i] != null && Vector3.SqrMagnitude(playerPos - disabledObjects[i].transform.position) >= minDistanceSqr) {
					disabledObjects[i].layer = 11;
				}
			}
		}

		disabledObjects.Clear();
	}


	/// <summary>
	/// Is a certain powerup active?
	/// </summary>
	public bool IsPowerActive(ItemType itemType) {
		for (int i = 0; i != powerUps.Length; i++) {
			if (powerUps[i].type == itemType && powerUps[i].isActive) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Are any of the powers in the list active?
	/// </summary>
	public bool IsPowerActive(params ItemType[] itemTypes) {
		for (int i = 0; i != powerUps.Length; i++) {
			if (powerUps[i].isActive) {
				for (int j = 0; j != itemTypes.Length; j++) {
					if (powerUps[i].type == itemTypes[j]) {
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Check if any powerups are active.
	/// </summary>
	/// <returns><c>true</c>, if any power up is active, <c>false</c> otherwise.</returns>
	public bool IsAnyPowerActive() {
		for (int i = 0; i != powerUps.Length; i++) {
			if (powerUps[i].isActive) {
				return true;
			}
		}

		return false;
	}

	public bool IsPullingPickupItems() {
		bool result = false;

		for (int i = 0; i != powerUps.Length; i++) {
			result |= powerUps[i].pullActive;
		}

		return result;
	}

	public PowerUp GetPowerUp(ItemType itemType) {
		for (int i = 0; i != powerUps.Length; i++) {
			if (powerUps[i].type == itemType) {
				return powerUps[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Faster way to check if speed powerup is active, used by the engine
	/// and possibly other objects.
	/// </summary>
	public bool IsSpeedActive() {
		// The cast throws if a powerup of type Speed is not a PowerUpSpeed.
		PowerUpSpeed speedPowerUp = (PowerUpSpeed)GetPowerUp(ItemType.Speed);

		// A speed powerup still easing back to normal speed counts as inactive.
		if (speedPowerUp != null && speedPowerUp.isActive && !speedPowerUp.resettingSpeed) {
			return true;
		}

		return false;
	}
}
