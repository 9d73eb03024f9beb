/*
 * Collectible power-up that passes its itemType to the player's PowerUpper and hides itself when a
 * running, living player touches it; the PowerUpper is looked up once in Awake.
 */
using UnityEngine;

public class PowerUpItem : WorldItem {

	protected PowerUpper powerUpper;
	
	protected override void Awake () {
		base.Awake();
		powerUpper = Singlet<GameState>.Instance.playerMotor.GetComponent<PowerUpper>();
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player") && !powerUpper.character.state.dead && powerUpper.character.state.running ) {
			ActivateItem();
		}
	}	

	public virtual void ActivateItem() {
		powerUpper.Activate(itemType, false);
		DeactivateItem();
	}
	
	public virtual void DeactivateItem() {
		gameObject.SetActive(false);
	}
	
}
