// Stand-in for NerdFlurry (the Flurry analytics wrapper): keeps and prints the sessions and events the game logs, and times the timed ones.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public class NerdFlurry
{
	static readonly NerdFlurry instance = new NerdFlurry();

	readonly Dictionary<string, float> timed = new Dictionary<string, float>();

	public static NerdFlurry Instance
	{
		get { return instance; }
	}

	public void StartSession(string apiKey)
	{
		Analytics.Record("session started (key " + apiKey + ")");
	}

	public void EndSession()
	{
		Analytics.Record("session ended");
	}

	public void LogEvent(string eventName, bool isTimed)
	{
		LogEvent(eventName, null, isTimed);
	}

	public void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
	{
		if (isTimed)
			timed[eventName] = Time.realtimeSinceStartup;
		Analytics.Record(eventName + " " + Analytics.Format(parameters) + (isTimed ? " timed" : ""));
	}

	public void EndTimedEvent(string eventName)
	{
		float start;
		if (timed.TryGetValue(eventName, out start))
		{
			timed.Remove(eventName);
			Analytics.Record(eventName + " ended after " + (Time.realtimeSinceStartup - start).ToString("0.00") + " s");
		}
		else
		{
			Analytics.Record(eventName + " ended (not started)");
		}
	}
}
