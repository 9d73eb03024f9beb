// Stand-in for the social networks' accounts (host side of the Facebook SDKs, the Android native plug-in's Facebook and Twitter): the local player, the network state and the host's friends.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class SocialSettings
	{
		/// <summary>The local player that every sign-in signs in.</summary>
		public static string playerId = "local-player";
		public static string playerName = "Player";
		public static string email = "player@localhost";

		/// <summary>When false, init, sign-in and every request fail as offline.</summary>
		public static bool online = true;

		/// <summary>The Facebook app id that FB.AppId answers.</summary>
		public static string appId = "stand-in-app";

		internal static readonly List<Friend> friends = new List<Friend>();

		internal class Friend
		{
			internal string id;
			internal string name;
		}

		/// <summary>Adds a friend of the local player; a score of 0 or more enters the friend in the app's scores.</summary>
		public static void AddFriend(string id, string name, int score = -1)
		{
			Friend f = new Friend();
			f.id = id;
			f.name = name;
			friends.Add(f);
			if (score >= 0)
				SocialRecord.scores[id] = score;
		}

		internal static string NameOf(string id)
		{
			if (id == playerId)
				return playerName;
			foreach (Friend f in friends)
			{
				if (f.id == id)
					return f.name;
			}
			return id;
		}

		/// <summary>Forgets the friends, what was posted and every sign-in of this run.</summary>
		public static void Reset()
		{
			friends.Clear();
			SocialRecord.scores.Clear();
			SocialRecord.posts.Clear();
			FacebookBackend.Reset();
			TwitterBackend.Reset();
		}
	}

	/// <summary>What the game posted in this run.</summary>
	public static class SocialRecord
	{
		/// <summary>The app's scores by user id: what the game submitted for the local player, and the host's friends'.</summary>
		public static readonly Dictionary<string, int> scores = new Dictionary<string, int>();

		/// <summary>Feeds, app requests, shares and tweets, one printed line each.</summary>
		public static readonly List<string> posts = new List<string>();

		internal static void Post(string line)
		{
			line = "[social] " + line;
			posts.Add(line);
			Debug.Log(line);
		}
	}
}
