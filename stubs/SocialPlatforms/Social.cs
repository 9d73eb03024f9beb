// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity's Social API, Google Play Games' platform behind it): signs in the local player that UnityEngine.StandIn.SocialSettings names, keeps the achievement progress reported in this run and answers LoadAchievements from it. Answers come on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static readonly LocalUser user = new LocalUser();

		public static ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>Records the progress (0 to 100) of an achievement for the signed-in player; progress never goes back.</summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!user.authenticated || string.IsNullOrEmpty(achievementID))
			{
				Answer(callback, false);
				return;
			}
			double kept;
			if (!SocialAchievements.progress.TryGetValue(achievementID, out kept) || progress > kept)
			{
				SocialAchievements.progress[achievementID] = progress;
				Debug.Log("[social] achievement " + achievementID + ": " + progress.ToString("0.#") + "%");
			}
			Answer(callback, true);
		}

		/// <summary>The achievements the signed-in player has progress in; none when signed out.</summary>
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> found = new List<IAchievement>();
			if (user.authenticated)
			{
				foreach (KeyValuePair<string, double> pair in SocialAchievements.progress)
					found.Add(new Achievement(pair.Key, pair.Value));
			}
			IAchievement[] result = found.ToArray();
			if (callback != null)
				ServiceQueue.Later(() => callback(result));
		}

		static void Answer(Action<bool> callback, bool success)
		{
			if (callback != null)
				ServiceQueue.Later(() => callback(success));
		}

		internal static void SignOutLocalUser()
		{
			user.SignOut();
		}

		class LocalUser : ILocalUser
		{
			string userId = "0";
			string name = "";

			public bool authenticated { get; private set; }

			internal void SignOut()
			{
				authenticated = false;
				userId = "0";
				name = "";
			}

			public string id
			{
				get { return userId; }
			}

			public string userName
			{
				get { return name; }
			}

			/// <summary>Signs in the host's player while the network is up; an authenticated user is answered at once.</summary>
			public void Authenticate(Action<bool> callback)
			{
				if (authenticated)
				{
					if (callback != null)
						callback(true);
					return;
				}
				ServiceQueue.Later(() =>
				{
					if (SocialSettings.online)
					{
						userId = SocialSettings.playerId;
						name = SocialSettings.playerName;
						authenticated = true;
						Debug.Log("[social] signed in to game services as " + name + " (" + userId + ")");
					}
					else
					{
						Debug.Log("[social] game services sign-in failed: offline");
					}
					if (callback != null)
						callback(authenticated);
				});
			}
		}

		class Achievement : IAchievement
		{
			public string id { get; private set; }
			public double percentCompleted { get; private set; }

			public Achievement(string id, double percentCompleted)
			{
				this.id = id;
				this.percentCompleted = percentCompleted;
			}
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The achievement progress that the game reported in this run, by achievement id (0 to 100).</summary>
	public static class SocialAchievements
	{
		public static readonly Dictionary<string, double> progress = new Dictionary<string, double>();

		/// <summary>Forgets the progress and signs the local player out of the game services, for a new start.</summary>
		public static void Reset()
		{
			progress.Clear();
			Social.SignOutLocalUser();
		}
	}
}
