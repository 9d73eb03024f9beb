/*
 * Registers a static attribution callback with the attribution SDK on Start; the data it receives
 * is only logged in debug builds.
 */
using UnityEngine;

public class KochavaCallback : MonoBehaviour
{
	void Start()
	{
		Kochava.AttributionCallback dataCallback = new Kochava.AttributionCallback (AttributionCallback);
		Kochava.SetAttributionCallback (dataCallback);
	}
	
	static void AttributionCallback(string data)
	{
        if (Debug.isDebugBuild)
            Debug.Log("Attribution Data " + data);
	}
}
