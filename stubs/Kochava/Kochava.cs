// Stand-in for the Kochava SDK (Kochava attribution): the attribution callback is printed, not kept.
using UnityEngine;

public static class Kochava
{
	public delegate void AttributionCallback(string data);

	public static void SetAttributionCallback(AttributionCallback callback)
	{
		Debug.Log("[attribution] callback set");
	}
}
