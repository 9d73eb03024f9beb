using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public enum ItemType {
	Shield,
	Magnet,
	Multiplier,
	Speed,
	Leap,
	Diamond,
	Wall,
	Leprechaun,
	Stomp,
	Dynamite,
	Flythrough,
	Obstacle,
	PickUp,
	Prop,
	Score
}

/// <summary>
/// Base for every timed power-up: Activate starts the countdown, Update picks flash or burst near
/// the end, and Deactivate turns off visuals at once but may defer the gameplay shutdown by a
/// delay.
/// </summary>
public class PowerUp : MonoBehaviour {
	public ItemType type;
	public float defaultDuration = 5f;											// default duration in seconds
	public GameObject progressBar;												// the progress bar that appears over the player's head
	public GameObject fx;														// fx located on player that are used to indicate powerup active state
	public Vector3 fxOffset = Vector3.zero;										// offset the fx to the relative position to the position defined when made in the editor
	public string soundName;													// sound to play when activated
	public bool isActive;
	public bool disablesObjects;
	public float deactivationDelay;
	public float flashDuration = 1.8f;											// amount of time before over to flash before ending
	public float flashVisTime = 0.4f;											// amount of time before it gets hidden
	public float flashHideTime = 0.2f;											// amount of time hidden
	public float pullRadius = 1f;												// MoveToCharacter pickups in magnet are called by radius
	public UIMyProgressBar theProgressBar;							// the cached progress bar component
	public bool pullActive;
	
	/// <summary>
	/// Absolute end time on the game clock from GameState, not Time.time; zero means no countdown
	/// is running.
	/// </summary>
	protected float timer;							// time of when its supposed to end
	protected bool flashing;						// is it flashing
	protected bool deactivating;					// is it deactivating
	protected float flashDiff;						// difference between end time and flash time (total seconds of remaining time)
	protected bool stoppingProgressBar;				// prevents multiple coroutines from firing while already stopping

	protected PowerUpper powerUpper;				// caches the powerup class on the player
	protected bool initialized;
	protected AudioSource audioSource;

	public Renderer[] fxRenderers;					// cached array of renderer components on the fx object
	protected bool[] enableStates;					// cached array of bool representing each renderer on the fx object

	/// <summary>
	/// Hides Component.transform with a cached copy; it stays null until Start runs, so Update,
	/// PullPickupItems and Activate must not run before then.
	/// </summary>
	protected Transform transform;
	
	public System.Action OnActivate;
	public System.Action OnStartToDeactivate;
	public System.Action OnDeactivate;
	public System.Action OnStartFlashing;
	public System.Action OnFlashHide;
	public System.Action OnFlashShow;

	IEnumerator progressbarCoroutine;
	IEnumerator burstCoroutine;
	IEnumerator flashCoroutine;

	/// <summary>
	/// Start must run before Activate or Deactivate can be called, because powerUpper is used there
	/// without a null check.
	/// </summary>
	protected virtual void Start() {
		transform = gameObject.transform;
		// save a reference of the powerupper class in the player
		powerUpper = Singlet<GameState>.Instance.playerMotor.GetComponent<PowerUpper>();

		audioSource = audio;
	}

	/// <summary>
	/// Checks powerup usage
	/// </summary>
	protected virtual void Update() {
		// The flash or burst is started only once per activation, because the flags or the zeroed
		// timer block the next frame from starting it again.
		if (isActive) {
			// check whats left on the countdown
			if (!deactivating && !flashing && timer > 0) {
				// how much longer until the powerup expires
				flashDiff = timer - Singlet<GameState>.Instance.GetGameElapsedTime();
				// With the default flashDuration of 1.8, a powerup of 5 seconds starts flashing at
				// about 1.8 seconds left; one with 0.9 left goes straight to the short burst.
				if (flashDiff <= flashDuration) {
					// if more than one second left then start flashing... if less then show burst
					if(flashDiff > 1) {
						flashCoroutine = StartFlashing();
						StartCoroutine(flashCoroutine);
					} else {
						burstCoroutine = DeactivateShortBurst(flashDiff);
						StartCoroutine(burstCoroutine);
						// Zeroing the timer stops this branch from starting a second burst on the
						// next frame.
						timer = 0;
					}
				} else if (flashDiff < 0) {
					// deactivate because time expired
					Deactivate(0);
				}
			}
			
			if(pullActive) {
				PullPickupItems(pullRadius);
			}
		}
	}

	/// <summary>
	/// Runs lazily on the first Activate. The fx prefab reference is kept, but the progress bar
	/// prefab is replaced by its own instance, so a second call would clone that instance again.
	/// </summary>
	public virtual void Initialize() {
		if (fx != null) {
			// cache renderers
			fxRenderers = fx.GetComponentsInChildren<Renderer>();
			if (fx != null) {
				fx.SetActive(false);
			}
		}

		if (progressBar != null) {
			// create real progress bar
			progressBar = Instantiate(progressBar) as GameObject;
			theProgressBar = progressBar.GetComponent<UIMyProgressBar>();
			progressBar.SetActive(false);
		}

		// enableStates is read when flashing ends, so it must be captured here while the renderers
		// still hold their editor states.
		if (fx != null) {
			// save the original enabled states of the fx so they can be restored after flashing
			enableStates = new bool[fxRenderers.Length];
			for (int r = 0; r < fxRenderers.Length; r++) {
				enableStates[r] = fxRenderers[r].enabled;
			}
		}
		
		initialized = true;
		flashing = false;
		deactivating = false;
	}
	/// <summary>
	/// Activate the specified powerup with duration
	/// </summary>
	/// <param name="duration">Duration.</param>
	/// <param name="fromInventory">If set to <c>true</c> one is taken from the player's inventory</param>
	public virtual void Activate(float duration = 0, bool fromInventory = false) {
		// An empty stock aborts before any state changes, so nothing is stopped or shown.
		if(fromInventory && !ActivateFromInventory()) {
			return;
		}

		if(!initialized) {
			Initialize();
		}

		// Cancels a pending DeactivatePowerup Invoke from an earlier Deactivate with a delay, so
		// re-activating inside that delay keeps the powerup active.
		CancelInvoke();
		if(progressbarCoroutine != null) {
			StopCoroutine(progressbarCoroutine);
		}
		if(burstCoroutine != null) {
			StopCoroutine(burstCoroutine);
		}
		if(flashCoroutine != null) {
			StopCoroutine(flashCoroutine);
		}
		// If flashing was cut off in its hidden phase, the renderers would otherwise stay
		// disabled.
		if(flashing) {
			for (int r = 0; r < fxRenderers.Length; r++) {
				fxRenderers[r].enabled = enableStates[r];
			}
		}

		flashing = false;
		deactivating = false;
		isActive = true;

		// only activate this powerup if duration passed forward from PowerupTimer
		if (duration > 0) {
			// set the timer
			timer = Singlet<GameState>.Instance.GetGameElapsedTime() + duration;
			// notify the player of current powerups active
			if (duration > 1) {
				StartProgressBar(duration);
				// without this the bars don't place themselves properly when powerup actives
				powerUpper.PlaceProgressBar();
			}
		}
		
		if (OnActivate != null) {
			OnActivate();
		}
		// show the fx
		if (fx != null) {
			fx.SetActive(true);
		}
		// Set fx sound
		if (!string.IsNullOrEmpty(soundName)) {
			MasterAudio.PlaySound3DFollowTransformAndForget(soundName, transform);
		}
	}

	// if it returns false, then they don't have any left
	public bool ActivateFromInventory() {
		// see how many they have from inventory
		int total = PreviewLabs.PlayerPrefs.GetInt(type.ToString(), 0);
		if (total > 0) {
			// decrement and send new total
			PreviewLabs.PlayerPrefs.SetInt(type.ToString(), total-1);
			return true;
		}

		return false;
	}

	public virtual void Expire() {
		MasterAudio.PlaySoundAndForget("expire", 1f, 1f, 0f, "expired");
		Deactivate(0.1f);
	}

	/// <summary>
	/// Marks deactivating at once so Update does not start flashing during the final second.
	/// </summary>
	protected virtual IEnumerator DeactivateShortBurst(float delay = 0) {
		deactivating = true;
		yield return Yielders.Get(delay);
		Deactivate(0);
	}

	/// <summary>
	/// Deactivate the specified all child objects
	/// </summary>
	public virtual void Deactivate(float delay = 0) {
		// sometimes powerups haven't been included in game which means that deactivating them serves no purpose
		if (!initialized) {
			return;
		}

		// Set first so Update stops its countdown checks while the delayed DeactivatePowerup is
		// still pending.
		deactivating = true;

		if(burstCoroutine != null) {
			StopCoroutine(burstCoroutine);
		}
		if(flashCoroutine != null) {
			StopCoroutine(flashCoroutine);
		}

		if (OnStartToDeactivate != null) {
			OnStartToDeactivate();
		}

		//turn off visuals starting from the progress bar to the fx
		DeactivateVisuals();

		// all functionality is turned off on the delay
		if (delay == 0) {
			DeactivatePowerup();
		} else {
			// Invoke by name; a renamed or overridden method keeps this string working only if the
			// name stays "DeactivatePowerup".
			Invoke("DeactivatePowerup", delay);
		}
	}

	public virtual void DeactivateVisuals() {
		if(progressbarCoroutine != null) {
			StopCoroutine(progressbarCoroutine);
		}
		// Restarting the end coroutine means a bar already shrinking is restarted, not stopped
		// twice.
		progressbarCoroutine = EndProgressBar();
		StartCoroutine(progressbarCoroutine);

		if (fx != null) {
			fx.SetActive(false);
		}

		if (flashing) {
			for (int r = 0; r < fxRenderers.Length; r++) {
				fxRenderers[r].enabled = enableStates[r];
			}
		}
		
		flashing = false;
	}

	public virtual void DeactivatePowerup() {
		isActive = false;
		timer = 0;

		if (disablesObjects) {
			powerUpper.ReEnableDisabledObjectsDelayed(deactivationDelay);
		}
		if (OnDeactivate != null) {
			OnDeactivate();
		}
		
		deactivating = false;
	}

	// starts flashing on fx, then calls the deactivation of the powerup after the time amount is finished
	protected virtual IEnumerator StartFlashing() {
		// ignore this coroutine if they're using a powerup that isn't muliplied and is less than 1 seconds to go
		if(!initialized) {
			yield break;
		}
		
		float flashTimer = 0;

		flashing = true;
		
		if (OnStartFlashing != null) {
			OnStartFlashing();
		}
		if (fx != null) {
			// Each cycle lasts flashHideTime plus flashVisTime plus one frame; with the defaults
			// 0.2 + 0.4 = 0.6 s, so 1.8 s of flashing gives three cycles.
			while (flashTimer < flashDiff) {
				// turn off all renderers in the fx gameobject
				for (int r = 0; r < fxRenderers.Length; r++) {
					fxRenderers[r].enabled = false;
				}
				if(OnFlashHide != null) {
					OnFlashHide();
				}
				// the game element countdown clock isn't accurate so using a duration counter instead
				MasterAudio.PlaySoundAndForget("expire", 1f, 1f, 0f, "expiring");
				yield return Yielders.Get(flashHideTime);
				flashTimer += flashHideTime;

				// turn it back on
				for (int r = 0; r < fxRenderers.Length; r++) {
					fxRenderers[r].enabled = enableStates[r];
				}
				if(OnFlashShow != null) {
					OnFlashShow();
				}
				yield return Yielders.Get(flashVisTime);
				flashTimer += flashVisTime;

				// This flag is turned off manually if the player activates more powerups
				if(!flashing) {
					yield break;
				// If the powerup got deactivated some other way
				} else if(!isActive) {
					flashing = false;
					MasterAudio.PlaySoundAndForget("expire", 1f, 1f, 0f, "expired");
					yield break;
				}
				
				yield return null;
			}
		} else {
			yield return Yielders.Get(flashDiff);

			if(!flashing) {
				yield break;
			}
		}
		
		flashing = false;
		Expire();
	}

	protected virtual void StartProgressBar(float duration) {
		// show the progress bar then start it counting down
		if (progressBar != null) {
			stoppingProgressBar = false;
			progressBar.SetActive(true);
			// Fills from 1 down to 0 over the duration in seconds.
			theProgressBar.StartProgress(1, 0, duration);
		}
	}

	protected virtual IEnumerator EndProgressBar() {
		// sometimes powerups haven't been included in game which means that deactivating them serves no purpose
		if (!initialized || progressBar == null) {
			yield break;
		}
		
		// StartProgressBar clears this flag, so a bar reshown during the 0.5 s wait is not hidden
		// afterwards.
		stoppingProgressBar = true;

		if (progressBar.activeSelf) {
			theProgressBar.EndProgress(0);
			yield return Yielders.Get(0.5f);
			if(!stoppingProgressBar) {
				yield break;
			}
			progressBar.SetActive(false);
			// call player to move max bars up
			powerUpper.PlaceProgressBar();
		}

		stoppingProgressBar = false;
	}

	/// <summary>
	/// Pulls the pickup items.
	/// </summary>
	/// <param name="radius">Spherecast of this length.</param>
	public virtual void PullPickupItems(float radius) {
		// Only layers 10 and 12 are searched; a pulled pickup moves to layer 0, so it is found
		// only once.
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, radius, 			/* layerMask */	(1<<10)+(1<<12));
		foreach(Collider col in hitColliders) {
			// add a move to character script and assign this scripts transform as the target
			MoveToCharacter move = col.GetComponent<MoveToCharacter>();
			if(move != null) {
				move.character = transform;
				if(!move.enabled) {
					move.enabled = true;
				}
				col.gameObject.layer = 0;
				Rigidbody rigidbody = col.rigidbody;
				if(rigidbody != null) {
					rigidbody.useGravity = false;
					rigidbody.isKinematic = true;
				}
			}
		}
	}

	public virtual float GetDuration() {
		// default powerup duration is based on the default speed and default gravity
		float duration = defaultDuration;

		SQLite database = Singlet<GameState>.Instance.OpenDB();
		// The enum name is concatenated into the SQL text, and the value comes from an enum, not
		// from input. Only a row with UpgradeType "seconds" overrides the default, and it is read
		// as an int, so an upgrade of 7.5 would not survive as 7.5.
		Mono.Data.Sqlite.SqliteDataReader reader = database.ExecuteQuery("SELECT MAX(UpgradeValue) AS UpgradeValue, UpgradeType FROM Upgrades WHERE Upgraded = 1 AND UpgradeName = '"+type.ToString()+"' GROUP BY UpgradeType");
		while(reader.Read()) {
			if(!reader.IsDBNull(0) && reader.GetString(1) == "seconds") {
				duration = reader.GetInt32(0);
				break;
			}
		}
		reader.Close();
		reader = null;

		return duration;
	}

	/// <summary>
	/// debug method
	/// </summary>
	protected virtual void OnDrawGizmos() {
		if(isActive && pullRadius > 0) {
			Gizmos.DrawWireSphere(transform.position, pullRadius);
		}
	}
}
