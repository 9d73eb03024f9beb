using UnityEngine;

/// <summary>
/// Passes the player's touch to a surprise pickup once per enable and counts it in play stats.
/// Contact with untagged, death or ground colliders instead reverses the bounce animation.
/// </summary>
public class SurpriseTrigger : MonoBehaviour
{
	public PickupItem surpriseItem;

	private bool wasPickedUp;

	private Collider lastCollider;

	private void Awake()
	{
		if (this.surpriseItem == null)
		{
			this.surpriseItem = base.GetComponentInParent<PickupItem>();
		}
	}

	private void OnEnable()
	{
		this.wasPickedUp = false;
		this.animation.enabled = true;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (this.wasPickedUp)
		{
			return;
		}
		if (other.CompareTag("Player"))
		{
			this.wasPickedUp = true;
			this.animation.enabled = false;
			Singlet<GameState>.Instance.playStats.surprises++;
			this.surpriseItem.OnTriggerEnter(other);
		}
		else if (other.CompareTag("Untagged") || other.CompareTag("DeathCollider") || other.CompareTag("GroundCollider"))
		{
			if (this.lastCollider != other)
			{
				// Mirroring the normalized time flips the bounce direction, so 0.3 becomes 0.7.
				// Storing lastCollider stops the same collider flipping it twice in a row.
				this.animation["surpriseBounce"].normalizedTime = 1f - this.animation["surpriseBounce"].normalizedTime;
				this.lastCollider = other;
			}
		}
	}
}
