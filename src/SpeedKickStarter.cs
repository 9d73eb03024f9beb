using UnityEngine;

/// <summary>
/// Creates particles that follow the pixie dust around.
/// </summary>
public class SpeedKickStarter : MonoBehaviour {
	public StruggleMiniGame struggle;
	public ParticleSystem particleObject;
	
	/// <summary>
	/// Have the particle constrained to another object (for example, the pixie dust).
	/// </summary>
	public Transform constrainTo;
	public Vector3 constraintOffset;

	protected Transform transform;
	private float fxSize = 0.3f;
	
	void Awake() {
		transform = gameObject.transform;

		if (particleObject == null) {
			particleObject = GetComponent<ParticleSystem>();
		}

		if (particleObject != null) {
			NotificationCenter.DefaultCenter.AddObserver(this, "OnTap");
		}
	}

	void Update() {
		if (constrainTo != null) {
			transform.position = constrainTo.position + constrainTo.TransformDirection(constraintOffset);
		}
	}

	void OnTap() {
		if (struggle != null) {
			// Weaker struggle gives smaller bursts; at failAmount 1 or more nothing is emitted.
			fxSize = 1.0f - struggle.failAmount;
		}

		if (fxSize > 0.0f) {
			particleObject.startSize = fxSize;
			// Speed scales with size, e.g. size 0.4 gives speed 10.
			particleObject.startSpeed = 25.0f * fxSize;
			particleObject.Emit(50);
		}
	}
}
