using UnityEngine;

public class Billboard : MonoBehaviour {
	public Transform target;
	public Transform upTarget;
	protected Transform transform;
	
	/// <summary>
	/// Axes left false keep their previous local angle after LookAt.
	/// </summary>
	public bool x = true, y = true, z = true;
	public Vector3 upVector = Vector3.up;

	void Start() {
		transform = gameObject.transform;
	}
	
	void Update() {
		if (target == null) return;

		Vector3 originalAngles = transform.localEulerAngles;
		
		if (upTarget != null) {
			transform.LookAt(target, upTarget.up);
		}
		else {
			// Without upTarget, upVector is used as the world-space up direction.
			transform.LookAt(target, upVector);
		}
		
		// Cancel angle changes on any axis not included.
		if (x) {
			originalAngles.x = transform.localEulerAngles.x;
		}
		if (y) {
			originalAngles.y = transform.localEulerAngles.y;
		}
		if (z) {
			originalAngles.z = transform.localEulerAngles.z;
		}
		
		// Skipped when all axes are on, since LookAt's rotation already applies.
		if (!x || !y || !z) {
			transform.localEulerAngles = originalAngles;
		}
	}
}
