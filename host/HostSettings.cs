using System;
using System.IO;

/// <summary>What the host is told at the start: where the player's data lives and how this machine is reached.</summary>
public class HostSettings
{
	/// <summary>The persistent data folder (PlayerPrefs file, the copied DB), kept between runs.</summary>
	public string dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-host", "data");

	/// <summary>With the network on, the internet check looks up this machine and the game servers are the local stand-in.</summary>
	public bool online;

	/// <summary>The folder of update files that the local game-server stand-in serves.</summary>
	public string updateDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updates");

	public static HostSettings FromArgs(string[] args)
	{
		HostSettings s = new HostSettings();
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--data":
					s.dataDir = Path.GetFullPath(args[++i]);
					break;
				case "--online":
					s.online = true;
					break;
				case "--updates":
					s.updateDir = Path.GetFullPath(args[++i]);
					break;
				default:
					throw new ArgumentException("unknown argument " + args[i] + " (use --data DIR, --online, --updates DIR)");
			}
		}
		return s;
	}
}
