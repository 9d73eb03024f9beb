/*
 * Shows a gap-covering collider, renderer and optional particles only while the player's Speed
 * power is active, driven by "SpeedActive" and "SpeedInactive" notifications that reach the
 * methods of the same names. Turning the cover off is postponed while the player motor reports
 * contact with speed ground, and Update polls until that contact ends.
 */
using UnityEngine;

public class GapCoverCollider : MonoBehaviour {
	public GameObject particleObject;
	
	private CharacterMotor playerMotor;

	protected new Collider collider;
	protected new Renderer renderer;

	private bool deactivateWhenReady;
	
	void Awake () {
		collider = gameObject.collider;
		renderer = gameObject.renderer;
	}
	
	void OnEnable () {
		NotificationCenter.DefaultCenter.AddObserver(this, "SpeedActive");
		NotificationCenter.DefaultCenter.AddObserver(this, "SpeedInactive");
		
		deactivateWhenReady = false;
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		if(playerMotor.powerUpper.IsPowerActive(ItemType.Speed)) {
			ActivateGapCover();
		} else {
			// Forced, so the cover starts hidden on enable even if the player is standing on speed
			// ground.
			DeactivateGapCover(true);
		}
	}

	void OnDisable () {
		if(NotificationCenter.IsReady()) {
			NotificationCenter.DefaultCenter.RemoveObserver(this, "SpeedActive");
			NotificationCenter.DefaultCenter.RemoveObserver(this, "SpeedInactive");
		}
	}
	
	void Update () {
		// Finishes a deactivation that was postponed because the player was still on speed ground.
		if(deactivateWhenReady && !playerMotor.collidingWithSpeedGround) {
			DeactivateGapCover(false);
			deactivateWhenReady = false;
		}
	}
	
	void ActivateGapCover () {
		collider.enabled = true;
		deactivateWhenReady = false;
		
		if(renderer != null) {
			renderer.enabled = true;
		}
		
		if(particleObject != null) {
			particleObject.SetActive(true);
		}
	}

	void DeactivateGapCover (bool force = false) {
		if(!force && playerMotor.collidingWithSpeedGround) {
			deactivateWhenReady = true;
			return;
		}
		
		collider.enabled = false;
		deactivateWhenReady = false;
		
		if(renderer != null) {
			renderer.enabled = false;
		}

		if(particleObject != null) {
			particleObject.SetActive(false);
		}
	}
	
	void SpeedActive () {
		ActivateGapCover();
	}
	
	void SpeedInactive () {
		DeactivateGapCover();
	}
}
