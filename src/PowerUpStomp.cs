using UnityEngine;
using System.Collections;

/// <summary>
/// Destructive shockwave powerup.
/// </summary>
public class PowerUpStomp : PowerUp {
	/// <summary>
	/// The powerup fx variations.
	/// </summary>
	public GameObject[] variations;
	
	/// <summary>
	/// The effect object shown before stomping.
	/// </summary>
	public GameObject preStompFX;
	
	/// <summary>
	/// Duration of the stomp.
	/// </summary>
	public float stompDuration = 1.0f;

	/// <summary>
	/// Refs to the player.
	/// </summary>
	private CharacterMotor playerMotor;
	private Transform playerTrans;
	private Animator anim;
	
	/// <summary>
	/// Checks if pre-stomp effect is active.
	/// </summary>
	private bool preStompActive;
	
	/// <summary>
	/// Checks every frame if conditions for stomping are met.
	/// </summary>
	IEnumerator coroutine;

	/// <summary>
	/// Start relies on base.Start having set powerUpper, and indexes variations[1] when the
	/// character level is 10 or more, so that array needs two entries.
	/// </summary>
	protected override void Start() {
		base.Start();
		playerTrans = powerUpper.transform;
		playerMotor = powerUpper.GetComponent<CharacterMotor>();

		// Change the effect if character level is high enough
		if (Singlet<GameState>.Instance.characterLevel >= 10) {
			fx = variations[1];
		}
		else {
			fx = variations[0];
		}

		anim = fx.GetComponent<Animator>();

		// Disable the animator so that the pre-stomp effect becomes visible first
		if (anim != null) {
			anim.enabled = false;
		}

		if (preStompFX != null) {
			Transform obj = preStompFX.transform;

			// Parent it under the player character
			obj.SetParent(playerTrans, false);
			obj.localRotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f));
			preStompFX.SetActive(false);
			preStompActive = false;
		}
	}

	/// <summary>
	/// Refused outright while speed is active; otherwise any earlier stomp or pre-stomp state is
	/// cleared before the animation trigger is set.
	/// </summary>
	public override void Activate(float duration = 0, bool fromInventory = false) {
		if (powerUpper.IsSpeedActive()) {
			return;
		}

		// Deactivate stops an older CheckGrounded coroutine, so repeated activations never run two
		// checks at once.
		Deactivate(0.0f);

		// Play character animations (pre-stomping)
		playerMotor.SetAnimTrigger(HashIDs.stomp, true);

		// Check character's status every frame
		coroutine = CheckGrounded();
		StartCoroutine(coroutine);
	}

	public override void Deactivate(float delay = 0) {
		if (preStompActive) {
			preStompFX.SetActive(false);
			preStompActive = false;
		}

		// Only the coroutine needs to be stopped; everything else will be
		// reset by the pooler
		if (coroutine != null) {
			StopCoroutine(coroutine);
		}

		playerMotor.animator.ResetTrigger(HashIDs.stomp);

		// The effect animator and base deactivation are touched only after the stomp really fired;
		// a stomp cancelled while airborne skips them.
		if (!isActive)
			return;

		if (anim != null) {
			anim.enabled = false;
		}

		base.Deactivate(delay);
	}

	/// <summary>
	/// Polls each frame until the runner lands, then fires the stomp once; ends silently on death
	/// or a synced move.
	/// </summary>
	IEnumerator CheckGrounded() {
		while (!playerMotor.state.dead) {
			// Do not activate stomping if player is currently on a synced move
			if (playerMotor.state.syncMoveActive) {
				yield break;
			}

			if (playerMotor.controller.isGrounded) {
				transform.rotation = playerTrans.rotation;
				transform.position = playerTrans.position + playerTrans.forward;
				// Slowed to a tenth of speed for one frame only, reset after the next yield.
				playerMotor.speedMultiplier = 0.1f;

				// anim is used without a null check here, so the chosen variation must carry an
				// Animator.
				anim.enabled = true;
				anim.Play(HashIDs.stomp, 0, 0.0f);
				playerMotor.SetAnimBool(HashIDs.isGrounded, true);
				// Lies down half a second longer than the stomp lasts, so the pose outlives the
				// shockwave.
				playerMotor.LieDown(stompDuration + 0.5f);
				playerMotor.cameraShake.Shake(2.0f, 0.1f);

				if (preStompActive) {
					preStompFX.SetActive(false);
					preStompActive = false;
				}

				if (playerMotor.state.sinking) {
					NotificationCenter.DefaultCenter.PostNotification(this, "StopStruggle");
					playerMotor.state.sinking = false;
				}

				// base.Activate is called only on landing, so isActive stays false while waiting
				// in the air.
				base.Activate();

				Singlet<GameState>.Instance.playStats.stomps++;

				// Wait until the next frame before resetting speed multiplier
				yield return null;

				playerMotor.ResetSpeedMultiplier();

				yield return Yielders.Get(stompDuration);
				Deactivate();

				yield break;
			}

			yield return null;
		}
	}
}
