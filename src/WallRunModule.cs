using UnityEngine;

/// <summary>
/// Wall-run module that shows one of its gates, or none, each time it is placed. A large gate
/// lets the wall run start only from the trigger's own lane.
/// </summary>
public class WallRunModule : MonoBehaviour
{
	public GameObject smallGate;
	public GameObject largeGate;

	public GateType gateActive;

	private void OnEnable()
	{
		// Pooled modules pick again on every placement; a gate that is not assigned is never
		// picked.
		GateType picked = (GateType)Random.Range(0, 3);
		if ((picked == GateType.Small && smallGate == null) || (picked == GateType.Large && largeGate == null))
		{
			picked = GateType.None;
		}
		gateActive = picked;

		if (smallGate != null)
		{
			smallGate.SetActive(gateActive == GateType.Small);
		}
		if (largeGate != null)
		{
			largeGate.SetActive(gateActive == GateType.Large);
		}
	}

	public enum GateType
	{
		None,
		Small,
		Large
	}
}
