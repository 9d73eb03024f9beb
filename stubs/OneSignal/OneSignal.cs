// Stand-in for the OneSignal SDK (OneSignal push notifications): keeps and prints the registration; a test delivers a notification to the game's handler through UnityEngine.StandIn.Push.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public static class OneSignal
{
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

	internal static NotificationReceived handler;

	public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate, bool autoRegister)
	{
		handler = inNotificationDelegate;
		Push.appId = appId;
		Debug.Log("[push] init app " + appId + " (project " + googleProjectNumber + ")" + (autoRegister ? ", registering" : ""));
		if (autoRegister)
			RegisterForPushNotifications();
	}

	public static void RegisterForPushNotifications()
	{
		Push.registered = true;
		Debug.Log("[push] registered for push notifications");
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The push service's side: what the game registered, and a way for a test to send it a notification.</summary>
	public static class Push
	{
		public static string appId;
		public static bool registered;

		/// <summary>Hands a notification to the game's handler, as a push arriving would; false when the game set no handler.</summary>
		public static bool Deliver(string message, Dictionary<string, object> additionalData, bool isActive = true)
		{
			string keys = additionalData == null ? "" : " " + Analytics.Format(additionalData);
			if (OneSignal.handler == null)
			{
				Debug.Log("[push] notification \"" + message + "\"" + keys + " dropped: no handler");
				return false;
			}
			Debug.Log("[push] notification \"" + message + "\"" + keys);
			OneSignal.handler(message, additionalData, isActive);
			return true;
		}
	}
}
