using UnityEngine;

public class PowerUpMultiplier : PowerUp {
	public int multiplier = 2;
	public float multiplyRadius = 1f;			// multiplied pickups are called by radius
	float realRadius;

	// Update is called once per frame
	protected override void Update () {
		base.Update();
		
		if (isActive) {
			MultiplyPickup();
		}
	}

	/// <summary>
	/// Activate the specified duration.
	/// </summary>
	/// <param name="duration">Duration.</param>
	public override void Activate(float duration = 0, bool fromInventory = false) {
		// Forced so the inventory key and the upgrade lookup always use Multiplier, whatever the
		// inspector says.
		type = ItemType.Multiplier;
		base.Activate(duration, fromInventory);

		Singlet<GameState>.Instance.playStats.multipliers++;

		Singlet<GameState>.Instance.SetStarMultiplier(multiplier);

		// The radius scales with the character speed at activation and is not updated later; at
		// speed 10 and radius 1 it is 10.
		realRadius = multiplyRadius * (powerUpper.character.speed);

		NotificationCenter.DefaultCenter.PostNotification(this, "MultiplierActive");
	}
	
	public override void Deactivate(float delay = 0) {
		if (!isActive) {
			return;
		}
		
		base.Deactivate(delay);

		Singlet<GameState>.Instance.ResetStarMultiplier();
	}
	
	/// <summary>
	/// find the nearby pickups that were not picked up yet and double them
	/// </summary>
	protected virtual void MultiplyPickup() {
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, realRadius, 	/* layerMask */ 1<<10);
		foreach(Collider col in hitColliders) {
			// this is faster than comparing a string
			PickupItem item = col.GetComponent<PickupItem>();
			if (item != null && !item.wasPickedUp) {
				item.DoubleUp();
				// Moving to layer 12 takes the pickup out of this layer-10 search, so each pickup
				// is doubled only once, yet magnets still find it.
				col.gameObject.layer = 12;
			}
		}
	}

	/// <summary>
	/// debug method
	/// </summary>
	protected override void OnDrawGizmos() {
		if(isActive) {
			Gizmos.DrawWireSphere(transform.position, realRadius);
		}
	}
	
}
