/*
 * Runs a leap (rocket boost) powerup. Activation launches the player into a jump with fixed speed,
 * gravity and jump values, and turns off grounded moves. While the powerup is active, a coroutine
 * pushes nearby physics pickups upward. Deactivation restores those moves and resets the
 * multipliers. The speed multiplier is reset only when no speed powerup, sync move or wind
 * struggle still depends on it.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class PowerUpLeap : PowerUp {
	public CharacterMotor playerMotor;
	public float speed = 20f;
	public float gravity = 0.1f;
	public float jumpHeight = 10f;
	public float boostStartRadius = 1f;
	float boostRadius;			// expanding until the boostTarget
	Vector3 startPos = Vector3.zero;
	Vector3 pos;
	bool forceYahoo;
	float lastSoundTime;

	IEnumerator boostPickupCoroutine;

	//---------------------------------------------------
	// Start
	//---------------------------------------------------
	protected override void Start() {
		base.Start();
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelEnd");
	}

	/// <summary>
	/// Refused while speed is active; an already running leap is deactivated first so the boost
	/// restarts cleanly.
	/// </summary>
	public override void Activate(float duration = 0, bool fromInventory = false) {
		if(powerUpper.IsSpeedActive()) {
			return;
		}
		
		// deactivate this powerup if it is still running
		if(isActive) {
			Deactivate(0);
		}

		// Rocket boost and wind don't mix
		NotificationCenter.DefaultCenter.PostNotification(this, "DisableWind");

		base.Activate(duration, fromInventory);

		playerMotor.EndSyncMove(false);
		playerMotor.tweenManager.StopTween();
		playerMotor.powerUpper.Deactivate(ItemType.Stomp, 0);
		playerMotor.EndWallRun();
		
		// do not allow the multiplayer to affects the speed
		playerMotor.speedMultiplier = speed / playerMotor.originalSpeed;
		playerMotor.gravityMultiplier = gravity / playerMotor.gravity;
		playerMotor.jumpMultiplier = jumpHeight / playerMotor.jumpHeight;

		// make sure movements are disabled
		playerMotor.state.barJumpEnabled = false;
		playerMotor.state.barJumpActive = false;
		playerMotor.state.vaultEnabled = false;
		playerMotor.state.vaultActive = false;
		playerMotor.state.dropEnabled = true;
		playerMotor.state.wallRunEnabled = false;

		playerMotor.secondsInAir = 0;
		playerMotor.Jump();

		// Turn on inAirMoves if leap has been upgraded
		if(playerMotor.state.inAirMovesEnabled) {
			// The upgraded in-air move window is opened by a coroutine.
			StartCoroutine(EnableInAirMoves());
		}

		playerMotor.cameraShake.Shake(0.5f, 0.01f);

		if(boostPickupCoroutine != null) {
			StopCoroutine(boostPickupCoroutine);
		}
		// Any earlier pickup coroutine is stopped before a new one starts, so only one pushes
		// pickups.
		boostPickupCoroutine = BoostPickups();
		StartCoroutine(boostPickupCoroutine);
		
		// Let the player flick their butt over some things
		playerMotor.MakeInvulnerable(0.8f);

		Singlet<GameState>.Instance.playStats.rocketBoosts++;

		float now = Time.time;
		// Yahoo plays when more than 5 seconds have passed and a 3-in-4 roll succeeds, or after
		// the level ended, or on the first boost of the play session.
		if( (lastSoundTime + 5 < now && Random.Range(0, 4) != 0) || forceYahoo || Singlet<GameState>.Instance.playStats.rocketBoosts == 1) {
			//Player Yahoo
			MasterAudio.PlaySound3DFollowTransform("player_yahoo", transform);
			lastSoundTime = now;
		}
	}

	public override void Deactivate (float delay = 0) {
		if(!isActive) {
			return;
		}

		base.Deactivate (delay);
		
		playerMotor.state.barJumpEnabled = true;
		playerMotor.state.wallRunEnabled = true;
		playerMotor.state.vaultEnabled = true;
		
		playerMotor.gravityMultiplier = 1;
		playerMotor.jumpMultiplier = 1;

		// Speed is left alone if another effect still drives it.
		if(!powerUpper.IsPowerActive(ItemType.Speed) && !playerMotor.state.syncMoveActive && !playerMotor.state.strugglingWind) {
			playerMotor.speedMultiplier = 1;
		}

		if(boostPickupCoroutine != null) {
			StopCoroutine(boostPickupCoroutine);
		}
		// After the level ends the yahoo is allowed to finish.
		if(!forceYahoo) {
			MasterAudio.StopSoundGroupOfTransform(transform, "player_yahoo");
		}
	}

	/// <summary>
	/// In-air moves are on only from 0.5 to 2.15 seconds after activation.
	/// </summary>
	IEnumerator EnableInAirMoves() {
		yield return Yielders.Get(0.5f);
		playerMotor.state.inAirMovesActive = true;
		yield return Yielders.Get(1.65f);
		playerMotor.state.inAirMovesActive = false;
		yield break;
	}

	IEnumerator BoostPickups() {
		startPos = transform.position;
		while(isActive) {
			pos = transform.position;
			// The radius grows with height climbed, at the start height: start radius 1 plus 4
			// units climbed gives 5.
			boostRadius = boostStartRadius + (pos.y - startPos.y);
			pos.y = startPos.y;

			Collider[] hitColliders = Physics.OverlapSphere(pos, boostRadius,  /* layerMask */ (1<<10)+(1<<12));
			foreach(Collider col in hitColliders) {
				BoostItem(col);
			}
			yield return null;
		}
	}

	void BoostItem(Collider objCollider) {
		Rigidbody rigidbody = objCollider.rigidbody;

		if(rigidbody == null) {
			return;
		}

		// Make object animateable again
		if(rigidbody.isKinematic) {
			Animation anim = objCollider.animation;
			if(anim != null) {
				anim.enabled = false;
			}

			rigidbody.useGravity = true;
			rigidbody.isKinematic = false;
		}
		// Applied every frame the item is in range.
		rigidbody.AddRelativeForce(new Vector3(0, 80, 0));
	}
	
	/// <summary>
	/// Called by notification; the flag stays set from then on.
	/// </summary>
	void OnLevelEnd() {
		forceYahoo = true;
	}

	/// <summary>
	/// debug method
	/// </summary>
	protected override void OnDrawGizmos() {
		if(isActive) {
			Gizmos.DrawWireSphere(pos, boostRadius);
			Gizmos.DrawWireSphere(transform.position, pullRadius);
		}
	}
}
