using UnityEngine;

/// <summary>
/// Subclasses are computed every frame in LateUpdate unless isInvokedExternally is set.
/// </summary>
public abstract class MayaExpressions : MayaNode {
	protected Vector3 localPosition;
	protected Vector3 localEulerAngles;
	protected Vector3 localScale;
	public float importScale = 1.0f;
	public float oneOverImportScale = 1.0f;

	public MayaNode[] upstreamDependencies = new MayaNode[0];


	private void LateUpdate () {
		// do not compute if the node is being invoked externally
		if (isInvokedExternally) return;

		Compute();
	}

	/// <summary>
	/// Each upstream node is computed before this returns, so an override calling base.Compute()
	/// first sees updated inputs.
	/// </summary>
	public override void Compute () {

		// Compute dependencies first
		foreach (var node in upstreamDependencies) {
			node.Compute();
		}
	}

}
