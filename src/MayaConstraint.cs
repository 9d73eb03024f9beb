using UnityEngine;

/// <summary>
/// A constraint of the Maya rig: the constrained object follows its targets, computed every frame in
/// LateUpdate unless isInvokedExternally is set.
/// </summary>
public abstract class MayaConstraint : MayaNode {
	[System.Serializable]
	public class Target {
		public Transform target;
		public float weight = 1.0f;
	}

	public Target[] targets = new Target[0];

	private void LateUpdate () {
		// do not compute if the node is being invoked externally
		if (isInvokedExternally) return;

		Compute();
	}

	/// <summary>
	/// The weighted mean of the targets' positions; false when no target has weight.
	/// </summary>
	protected bool GetTargetPosition (out Vector3 position) {
		position = Vector3.zero;
		float totalWeight = 0f;
		foreach (Target t in targets) {
			if (t == null || t.target == null || t.weight <= 0f) continue;
			position += t.target.position * t.weight;
			totalWeight += t.weight;
		}
		if (totalWeight <= 0f) return false;
		position /= totalWeight;
		return true;
	}
}
