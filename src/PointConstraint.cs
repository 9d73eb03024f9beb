using UnityEngine;

/// <summary>
/// Puts its object at the weighted position of its targets, plus offset.
/// </summary>
public class PointConstraint : MayaConstraint {
	public Vector3 offset;

	public override void Compute () {
		Vector3 position;
		if (GetTargetPosition(out position)) {
			transform.position = position + offset;
		}
	}
}
