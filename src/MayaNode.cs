using UnityEngine;

public abstract class MayaNode : MonoBehaviour {
	[HideInInspector()][SerializeField]
	public string nodeName;

	// Set true to disable automatic triggering
	// of computerExpressions in the scene in Update/LateUpdate
	public bool isInvokedExternally = false;
	
	/// <summary>
	/// Does nothing by default; subclasses override it for their own work.
	/// </summary>
	public virtual void Compute () {
	}
}
