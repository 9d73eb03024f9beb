// Stand-in for the Kochava SDK (Kochava attribution): keeps and prints the attribution callback; a test hands it attribution data through UnityEngine.StandIn.Attribution.
using UnityEngine;
using UnityEngine.StandIn;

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

namespace UnityEngine.StandIn
{
	public static class Attribution
	{
		/// <summary>Hands attribution data to the game's callback; false when the game set none.</summary>
		public static bool Deliver(string data)
		{
			Debug.Log("[attribution] data " + data + (Kochava.callback == null ? " dropped: no callback" : ""));
			if (Kochava.callback == null)
				return false;
			Kochava.callback(data);
			return true;
		}
	}
}
