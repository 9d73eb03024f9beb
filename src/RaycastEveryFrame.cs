using UnityEngine;
using System;

/// <summary>
/// Casts a ray each frame and stores hit state for readers such as TutorialFinder; OnCollision
/// fires on every frame with a hit.
/// </summary>
public class RaycastEveryFrame : MonoBehaviour {
	/// <summary>
	/// How long the raycast will travel.
	/// </summary>
	public float searchDistance = 10.0f;

	/// <summary>
	/// Position adjustment for raycast origin
	/// </summary>
	public Vector3 positionOffset;

	/// <summary>
	/// Direction adjustment for raycast direction
	/// </summary>
	public Vector3 directionOffset;

	// Which layers are to be tested?
	public LayerMask layers;

	// Results of raycast
	public bool collided;
	public RaycastHit hitInfo;

	/// <summary>
	/// If collision detection has a Character Controller attached
	/// </summary>
	public CharacterController characterController;
	
	/// <summary>
	/// Callback for collision detection
	/// </summary>
	public Action OnCollision;

	protected Transform trans;

	// Used in callback
	[HideInInspector] public Vector3 origin;
	[HideInInspector] public Vector3 direction;


	void Awake() {
		trans = gameObject.transform;

		if (characterController == null) {
			characterController = GetComponent<CharacterController>();
		}
	}

	void Update() {
		collided = CastRay();

		if (collided && OnCollision != null) {
			OnCollision();
		}
	}

	/// <summary>
	/// Updates origin and direction and casts a ray.
	/// </summary>
	public bool CastRay(Vector3 addOriginOffset = new Vector3(), Vector3 addDirectionOffset = new Vector3()) {
		// The offsets are in local space; the controller center is added unrotated.
		origin = trans.position + trans.TransformDirection(positionOffset + addOriginOffset);

		if (characterController != null) {
			origin += characterController.center;
		}

		// Direction is forward plus a local offset, not normalized, so offsets bend the ray
		// without changing its length limit.
		direction = trans.forward + trans.TransformDirection(directionOffset + addDirectionOffset);

		return Physics.Raycast(origin, direction, out hitInfo, searchDistance, layers);
	}

	void OnDrawGizmos() {
		if (trans != null) {
			Gizmos.color = Color.red;

			if (characterController != null) {
				// The gizmo adds offsets in world space, so it matches the cast ray only when the
				// object is unrotated.
				Gizmos.DrawRay(trans.position + characterController.center + positionOffset, (trans.forward + directionOffset) * searchDistance);
			}
			else {
				Gizmos.DrawRay(trans.position + positionOffset, (trans.forward + directionOffset) * searchDistance);
			}
		}
	}
}
