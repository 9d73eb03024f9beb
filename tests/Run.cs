using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A game started by the host on a fresh data folder, with its log kept for the test to read.</summary>
public sealed class Run : IDisposable
{
	public readonly GameHost host;
	public readonly List<string> log = new List<string>();
	readonly Action<string, LogType> listener;

	public Run(bool online = false)
	{
		HostSettings settings = new HostSettings();
		settings.dataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		settings.online = online;
		listener = (text, type) => log.Add(text);
		Debug.logged += listener;
		host = new GameHost(settings);
		host.Start();
	}

	public void Wait(float seconds)
	{
		host.Wait(seconds);
	}

	/// <summary>Runs frames until the named scene is loaded, or fails after the limit.</summary>
	public void WaitForScene(string name, float limitSeconds = 30f)
	{
		for (float t = 0; t < limitSeconds && Application.loadedLevelName != name; t += 0.5f)
			host.Wait(0.5f);
		Assert.Equal(name, Application.loadedLevelName);
	}

	public void Dispose()
	{
		Debug.logged -= listener;
		host.Stop();
		try
		{
			Directory.Delete(host.settings.dataDir, true);
		}
		catch (IOException)
		{
		}
	}
}
