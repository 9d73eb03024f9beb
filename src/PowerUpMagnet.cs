/*
 * Pulls pickups toward the player each frame while active, unless a leap is running. It refuses
 * activation during speed, counts uses and announces activation by notification.
 */
using UnityEngine;

public class PowerUpMagnet : PowerUp {
	protected override void Update() {
		base.Update();
		if(isActive && !powerUpper.IsPowerActive(ItemType.Leap)) {
			PullPickupItems(pullRadius);
		}
	}

	public override void Activate(float duration = 0, bool fromInventory = false) {
		if (powerUpper.IsSpeedActive()) {
			return;
		}

		base.Activate(duration, fromInventory);

		Singlet<GameState>.Instance.playStats.magnets++;

		NotificationCenter.DefaultCenter.PostNotification(this, "MagnetActive");
	}

	/// <summary>
	/// Ignores calls while inactive.
	/// </summary>
	public override void Deactivate(float delay = 0) {
		if (!isActive) {
			return;
		}
			
		base.Deactivate(delay);
	}
}
