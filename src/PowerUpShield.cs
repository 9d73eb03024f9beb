using UnityEngine;
using DarkTonic.MasterAudio;

public class PowerUpShield : PowerUp {
	public int strength = 1;
	int hits;
	SphereCollider theCollider;
	public Transform collisionFlash;
	ParticleSystem collisionFlashPS; 
	public Animator animator;

	protected override void Start() {
		base.Start();
		// used to determine whether it collides with anything
		theCollider = GetComponent<SphereCollider>();
		// turned on after powerup initially cast
		theCollider.enabled = false;

		if (collisionFlash != null) {
			collisionFlash = Instantiate(collisionFlash) as Transform;
			collisionFlashPS = collisionFlash.GetComponent<ParticleSystem>();
		}

		// Reset to 1 at start, so any inspector value is overwritten and one hit ends the shield.
		strength = 1;
	}

	/// <summary>
	/// Activate the specified duration.
	/// </summary>
	/// <param name="duration">Duration.</param>
	/// <param name="fromInventory">If set to <c>true</c> one is taken from the player's inventory.</param>
	public override void Activate(float duration = 0, bool fromInventory = false) {
		if (powerUpper.IsSpeedActive()) {
			return;
		}
		base.Activate(duration, fromInventory);

		Singlet<GameState>.Instance.playStats.shields++;
		theCollider.enabled = true;
		// Every Deactivate call counts as a hit, including an expiry; with strength 1 the first
		// call ends the shield.
		hits = 0;
		if (animator != null) {
			animator.SetTrigger(HashIDs.enter);
		}

		NotificationCenter.DefaultCenter.PostNotification(this, "ShieldActive");
	}

	public override void Expire() {
		MasterAudio.PlaySoundAndForget("expire", 1f, 1f, 0f, "expired");
		Deactivate(0.5f);
	}
	
	/// <summary>
	/// When this powerup gets deactivated (when the collider gets an attack)
	/// </summary>
	/// <param name="delay">Delay.</param>
	public void Deactivate(bool playFX, float delay = 0) {
		if (!isActive) {
			return;
		}

		FlashTheLight();

		// fx is used without a null check here, so a shield needs an fx object.
		if (fx.activeSelf) {
			MasterAudio.PlaySound3DAtTransformAndForget("shieldPop", transform);
		} 

		Deactivate(delay);
	}

	public override void Deactivate(float delay = 0) {
		if (!isActive) {	
			return;
		}

		hits++;

		// != rather than >=, so it relies on strength staying at least 1.
		if (hits != strength) {
			return;
		}

		base.Deactivate(delay);
		// plan on just getting hit once and then going away
		if (delay > 0) {
			Invoke("DisableCollider", delay);
		} else {
			DisableCollider();
		}
		flashing = false;
	}

	public void DisableCollider() {
		theCollider.enabled = false;
	}

	void OnTriggerEnter(Collider other) {
		// cause the hit
		if (other.CompareTag("DeathCollider")) {
			Obstacle col = other.GetComponent<Obstacle>();
			// Obstacles without a breakable part, and hits during sync moves, do not use up the
			// shield.
			if ((col != null) && (col.breakableObstacle != null) && (!powerUpper.character.state.syncMoveActive)) {
				Deactivate(true, 0.5f);
			}
		}
	}

	public void FlashTheLight() {
		if (collisionFlashPS != null) {
			collisionFlash.position = transform.position + theCollider.center;
			collisionFlashPS.Emit(5);
		}
	}
}
