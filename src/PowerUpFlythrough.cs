using UnityEngine;

public class PowerUpFlythrough : PowerUp {
	public float radius = 30;
	public float growRate = 1;
	float currentRadius;

	public override void Activate(float duration = 0, bool fromInventory = false) {
		base.Activate(duration, fromInventory);

		// The sweep begins only after the base activation; a refused inventory activation still
		// runs it, because base.Activate returns no result.
		StartCoroutine(MovePickups());
	}

	// grows the search for pickups, sets them.. the missiles follow through
	System.Collections.IEnumerator MovePickups() {
		currentRadius = 0;
		// The centre is fixed where activation happened, so the sweep does not follow the player.
		Vector3 pos = transform.position;
		// With radius 30 and growRate 1, the sweep lasts 30 frames; a growRate of zero or less
		// never ends.
		while (currentRadius < radius) {
			Collider[] hitColliders = Physics.OverlapSphere(pos, currentRadius, /* layerMask */ (1<<10)+(1<<12));
			foreach(Collider col in hitColliders) {
				// this is faster than comparing a string
				PickupItem item = col.GetComponent<PickupItem>();
				if (item != null) {
					// Moving to layer 0 takes the pickup out of the 10/12 masks used by the magnet
					// and multiplier searches.
					col.gameObject.layer = 0;
				}
			}

			currentRadius+= growRate;

			yield return null;
		}
	}

	/// <summary>
	/// debug method
	/// </summary>
	protected override void OnDrawGizmos() {
		if(isActive) {
			Gizmos.DrawWireSphere(transform.position, currentRadius);
		}
	}
}
