// Stand-in for the Kochava SDK (Kochava attribution): keeps and prints the attribution callback.
using UnityEngine;

public static class Kochava
{
	public delegate void AttributionCallback(string data);

	internal static AttributionCallback callback;

	public static void SetAttributionCallback(AttributionCallback callback)
	{
		Kochava.callback = callback;
		Debug.Log("[attribution] callback set");
	}
}
