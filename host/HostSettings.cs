using System;
using System.Collections.Generic;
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

	/// <summary>Where the game-server stand-in keeps the saves that players post; null keeps them in memory, for this host.</summary>
	public string saveDir;

	/// <summary>GameParameters fields set for this run (e.g. m_googleGameCenterActive=true), as the game's settings asset
	/// would hold them; arrays comma-separated.</summary>
	public readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

	/// <summary>The local player that the social stand-ins sign in (id and name).</summary>
	public string playerId = "local-player";
	public string playerName = "Player";

	/// <summary>The local player's friends.</summary>
	public readonly List<Friend> friends = new List<Friend>();

	public class Friend
	{
		public string id;
		public string name;

		/// <summary>The friend's score in the app's scores; below 0, none.</summary>
		public int score = -1;
	}

	/// <summary>The game's servers as its URLs name them: the update and friends' progress server, and the cloud-save
	/// server. Online, WWW takes both to the game-server stand-in.</summary>
	public const string gameServerHost = "game-server.example";
	public const string saveServerHost = "game-saves.example";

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
				case "--saves":
					s.saveDir = Path.GetFullPath(args[++i]);
					break;
				case "--player":
					string[] player = args[++i].Split(new[] { ':' }, 2);
					s.playerId = player[0];
					s.playerName = player.Length > 1 ? player[1] : player[0];
					break;
				case "--friend":
					string[] parts = args[++i].Split(':');
					Friend friend = new Friend();
					friend.id = parts[0];
					friend.name = parts.Length > 1 ? parts[1] : parts[0];
					if (parts.Length > 2)
						friend.score = int.Parse(parts[2]);
					s.friends.Add(friend);
					break;
				case "--param":
					string[] pair = args[++i].Split(new[] { '=' }, 2);
					s.parameters.Add(new KeyValuePair<string, string>(pair[0], pair.Length > 1 ? pair[1] : "true"));
					break;
				default:
					throw new ArgumentException("unknown argument " + args[i] + " (use --data DIR, --online, --updates DIR, --saves DIR, --param FIELD=VALUE, --player ID[:NAME], --friend ID[:NAME[:SCORE]])");
			}
		}
		return s;
	}
}
