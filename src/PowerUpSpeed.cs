using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class PowerUpSpeed : PowerUp {
	public float speedMultiplier = 2;
	protected CharacterMotor playerMotor;
	public bool resettingSpeed;
	public Transform collisionFlash;
	public GameObject screenWindFX;
	public ParticleSystem endBurstFX;
	SphereCollider theCollider;
	ParticleSystem collisionFlashPS;

	IEnumerator coroutine;

	protected override void Start() {
		base.Start();

		// see if character has stopped moving
		playerMotor = powerUpper.GetComponent<CharacterMotor>();

		// used to determine whether it collides with anything
		theCollider = GetComponent<SphereCollider>();
		// turned on after powerup initially cast
		theCollider.enabled = false;

		if (collisionFlash != null) {
			collisionFlash = Instantiate(collisionFlash) as Transform;
			collisionFlashPS = collisionFlash.GetComponent<ParticleSystem>();
		}

		if(screenWindFX != null) {
			screenWindFX.GetComponent<ScreenPlacement>().renderingCamera = Camera.main;
		}
	}

	/// <summary>
	/// Activate the specified duration.
	/// </summary>
	/// <param name="duration">Duration.</param>
	/// <param name="fromInventory">If set to <c>true</c> one is taken from the player's inventory.</param>
	public override void Activate(float duration, bool fromInventory = false) {
		// player may have cancelled his own game by moving forward and in this case we don't want to activate a powerup.
		if (playerMotor.state.dead || playerMotor.state.miniGameActive || (fromInventory && !ActivateFromInventory())) {
			return;
		}

		// only one superspeed, leaping at a time
		if(powerUpper.IsPowerActive(ItemType.Leap)) {
			powerUpper.Deactivate(ItemType.Leap, 0);
		}

		playerMotor.EndSyncMove(false);
		playerMotor.EndWallRun();
		playerMotor.tweenManager.StopTween();
		playerMotor.state.wallRunEnabled = false;
		playerMotor.state.barJumpEnabled = false;
		playerMotor.state.barJumpActive = false;
		playerMotor.state.vaultEnabled = false;
		playerMotor.state.vaultActive = false;

		// don't do this stuff if the last one is still active
		if (!isActive || resettingSpeed == true) {
			if (resettingSpeed == true) {
				if(coroutine != null) {
					StopCoroutine(coroutine);
				}
				resettingSpeed = false;
				stoppingProgressBar = false;
			}
			// turn off certain powerups
			if (powerUpper.IsPowerActive(ItemType.Magnet)) {
				powerUpper.Deactivate(ItemType.Magnet, 0);
			}
			if (powerUpper.IsPowerActive(ItemType.Shield)) {
				powerUpper.Deactivate(ItemType.Shield, 0);
			}

			playerMotor.cameraShake.Shake(0.05f, 0);

			// See if the player is turning
			if(playerMotor.turnLeft || playerMotor.turnRight) {
				playerMotor.PrepForTurn();
			}

			NotificationCenter.DefaultCenter.PostNotification(this, "SpeedActive");
		}

		// move the player out to the sides a little
		playerMotor.animator.SetBool(HashIDs.hover, true);
		playerMotor.animator.speed = 1f;

		// prevent character speed multiplier from having an affect
		playerMotor.speedMultiplier = speedMultiplier;

		// pickups are only pulled from character level 8 on
		if (Singlet<GameState>.Instance.characterLevel < 8) {
			pullActive = false;
		}

		base.Activate(duration);
		if (Debug.isDebugBuild) {
			Debug.Log("Star Speed Now Active");
		}
		MasterAudio.PlaySound3DFollowTransformAndForget("speedWind", transform);

		Singlet<GameState>.Instance.playStats.starSpeed++;

		theCollider.enabled = true;
	}

	IEnumerator ResetSpeed(float duration = 1) {
		if (resettingSpeed == true) {
			yield break;
		}

		PowerUp leap = powerUpper.GetPowerUp(ItemType.Leap);
		if(endBurstFX != null) {
			endBurstFX.enableEmission = true;
			endBurstFX.Emit(100);
		}

		// Ignore speed change if the player has rocket mode on
		if(!leap.isActive) {
			resettingSpeed = true;

			// A linear ramp per frame from the current multiplier to 1; the step size uses the
			// frame time at the start, so the real length depends on the frame rate. A multiplier
			// of 2 over 0.7 s at 60 fps drops by about 0.024 per frame.
			float factor = playerMotor.speedMultiplier - 1;
			if(duration > 0) {
				factor *= Time.deltaTime/duration;
			}

			if (Debug.isDebugBuild) {
				Debug.Log("Reset speed in seconds: " + duration + " factor: " + factor);
			}

			while(playerMotor.speedMultiplier > 1) {
				playerMotor.speedMultiplier-= factor;
				yield return null;
			}

			playerMotor.speedMultiplier = 1;
			resettingSpeed = false;
		}

		if(endBurstFX != null) {
			endBurstFX.enableEmission = false;
		}

		if (Debug.isDebugBuild) {
			Debug.Log("Star Speed Now InActive");
		}
		NotificationCenter.DefaultCenter.PostNotification(this, "SpeedInactive");
	}

	/// <summary>
	/// deactivate speed because the powerup duration has expired.
	/// </summary>
	public override void Deactivate(float delay = 0) {
		// During the slow-down, repeat deactivations are ignored, so the ramp is not restarted.
		if(!initialized || !isActive || resettingSpeed) {
			return;
		}

		MasterAudio.StopAllSoundsOfTransform(transform);

		playerMotor.state.barJumpEnabled = true;
		playerMotor.state.wallRunEnabled = true;
		playerMotor.state.vaultEnabled = true;

		if (Debug.isDebugBuild) {
			Debug.Log("Deactivating Hover Anim");
		}
		playerMotor.animator.SetBool(HashIDs.hover, false);

		if(coroutine != null) {
			StopCoroutine(coroutine);
		}
		// The same delay both spreads the slow-down and defers DeactivatePowerup.
		coroutine = ResetSpeed(delay);
		StartCoroutine(coroutine);

		playerMotor.cameraShake.StopShake();
		
		theCollider.enabled = false;


		base.Deactivate(delay);
	}

	public override void Expire() {
		MasterAudio.PlaySoundAndForget("expire", 1f, 1f, 0f, "expired");
		Deactivate(0.7f);
	}

	/// <summary>
	/// This override does not set deactivating, so the countdown checks in Update keep running
	/// until the delay ends.
	/// </summary>
	protected override System.Collections.IEnumerator DeactivateShortBurst(float delay = 0) {
		yield return Yielders.Get(delay);
		Deactivate(0.7f);
	}

	void OnTriggerEnter(Collider other) {
		// cause the hit
		if (other.CompareTag("DeathCollider") && collisionFlashPS != null) {
			collisionFlash.position = transform.position + theCollider.center;
			collisionFlashPS.Emit(5);
		}
	}

	public void ActivateGapCover() {
		NotificationCenter.DefaultCenter.PostNotification(this, "ActivateGapCover");
	}

	public void DeactivateGapCover() {
		NotificationCenter.DefaultCenter.PostNotification(this, "DeactivateGapCover");
	}
}
