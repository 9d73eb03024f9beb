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

	/// <summary>Runs the host's commands one after another.</summary>
	public void Do(params string[] commands)
	{
		foreach (string command in commands)
			host.Run(command);
	}

	/// <summary>A value read from the game's DB through the game's own SQLite class.</summary>
	public static int Scalar(string query)
	{
		SQLite db = new SQLite(GameParameters.Instance.dbName);
		int value = db.ExecuteScalar(query);
		db.CloseSqlConnection();
		return value;
	}

	/// <summary>A statement run on the game's DB through the game's own SQLite class (its checksum is kept).</summary>
	public static void Sql(string statement, params object[] values)
	{
		SQLite db = new SQLite(GameParameters.Instance.dbName);
		db.ExecuteNonQuery(statement, values);
		db.CloseSqlConnection();
	}

	/// <summary>Sets a field of the GameParameters asset that the host registered.</summary>
	public static void Param(string field, object value)
	{
		GameParameters p = Resources.Load<GameParameters>("GameParameters");
		p.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, value);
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
