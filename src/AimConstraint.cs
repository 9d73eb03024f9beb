using UnityEngine;

/// <summary>
/// Turns the constrained object so that its +X axis aims at the weighted position of the targets,
/// keeping its up axis toward the world-up object, or along upVector.
/// </summary>
public class AimConstraint : MayaConstraint {
	public enum WorldUpType {
		Vector,
		ObjectUp,
		ObjectRotationUp
	}

	public Transform constrainedObject;
	public Transform worldUpObject;
	public WorldUpType worldUpType = WorldUpType.Vector;
	public Vector3 upVector = Vector3.up;

	public override void Compute () {
		Transform driven = constrainedObject != null ? constrainedObject : transform;
		Vector3 targetPosition;
		if (!GetTargetPosition(out targetPosition)) return;

		Vector3 aim = targetPosition - driven.position;
		if (aim.sqrMagnitude < Mathf.Epsilon) return;

		Vector3 up = upVector;
		if (worldUpObject != null) {
			if (worldUpType == WorldUpType.ObjectUp) {
				up = worldUpObject.position - driven.position;
			} else if (worldUpType == WorldUpType.ObjectRotationUp) {
				up = worldUpObject.rotation * upVector;
			}
		}

		// LookRotation aims +Z; the turn of -90 degrees about Y then brings +X onto the aim.
		driven.rotation = Quaternion.LookRotation(aim, up) * Quaternion.Euler(0f, -90f, 0f);
	}
}
