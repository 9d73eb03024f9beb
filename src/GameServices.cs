using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The platform game service (Google Play Games on Android, Game Center on iOS) through Unity's
/// Social API: sign-in and sign-out, achievements worked out from the player's stats, and the saved
/// game, which is the player's record on the game's save server (SavedGameManager) under the game
/// services id.
/// A sign-in raises OnAuthenticate, then, when it succeeded, OnAchievementsLoaded once the
/// achievements are in, then OnFinish.
/// </summary>
public class GameServices : Singlet<GameServices>
{
	/// <summary>
	/// One achievement: its id on the platform, the stat it follows and the value that completes it.
	/// stat is "levels" (levels completed), "objectives" (objectives completed), "characterLevel",
	/// "score", or the name of a lifetime stat (a PlayerStats field such as "stars" or "stomps").
	/// </summary>
	[Serializable]
	public class Achievement
	{
		public string id;
		public string stat;
		public float target;

		public Achievement()
		{
		}

		public Achievement(string id, string stat, float target)
		{
			this.id = id;
			this.stat = stat;
			this.target = target;
		}
	}

	public Achievement[] achievements = new Achievement[] {
		new Achievement("complete_first_level", "levels", 1f),
		new Achievement("complete_10_levels", "levels", 10f),
		new Achievement("complete_25_objectives", "objectives", 25f),
		new Achievement("character_level_5", "characterLevel", 5f),
		new Achievement("collect_10000_stars", "stars", 10000f),
		new Achievement("stomp_100_enemies", "stomps", 100f),
		new Achievement("ride_25_flyers", "flyerRides", 25f)
	};

	public event Action OnFinish;
	public event Action<bool> OnAuthenticate;
	public event Action OnSignout;
	public event Action<bool> OnAchievementsLoaded;
	/// <summary>
	/// True when a saved game with a higher score than the local one exists.
	/// </summary>
	public event Action<bool> OnCheckForPastSaves;
	public event Action<bool> OnRestoreGame;

	private bool initialized;
	private bool signedIn;
	private bool authenticating;
	private Dictionary<string, double> reportedProgress = new Dictionary<string, double>();

	public bool isAuthenticated
	{
		get { return signedIn && Social.localUser.authenticated; }
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Called once at start-up; sign-in happens later, once the menu knows it is wanted.
	/// </summary>
	public void Initialize()
	{
		if (initialized)
		{
			return;
		}

		initialized = true;

		if (Debug.isDebugBuild) Debug.Log("GameServices initialised.");
	}

	/// <summary>
	/// Signs the player in. A silent sign-in is the automatic one at start-up: it is skipped while
	/// the player has signed out by hand. A sign-in the player asked for turns the automatic one
	/// back on.
	/// </summary>
	public void SignIn(bool silent)
	{
		Initialize();

		if (isAuthenticated)
		{
			FinishSignIn(true);
			return;
		}

		if (silent && !PreviewLabs.PlayerPrefs.GetBool("initGameServices", true))
		{
			if (Debug.isDebugBuild) Debug.Log("GameServices: signed out by the player, no silent sign-in.");
			FinishSignIn(false);
			return;
		}

		if (authenticating)
		{
			return;
		}

		authenticating = true;

		Social.localUser.Authenticate((bool success) => {
			authenticating = false;
			signedIn = success;

			if (success)
			{
				if (!silent)
				{
					PreviewLabs.PlayerPrefs.SetBool("initGameServices", true);
				}

				if (Debug.isDebugBuild) Debug.Log("GameServices: signed in as " + Social.localUser.userName + " (" + Social.localUser.id + ")");
			}
			else if (Debug.isDebugBuild)
			{
				Debug.Log("GameServices: sign-in failed.");
			}

			FinishSignIn(success);
		});
	}

	void FinishSignIn(bool success)
	{
		if (OnAuthenticate != null)
		{
			OnAuthenticate(success);
		}

		if (!success)
		{
			if (OnAchievementsLoaded != null)
			{
				OnAchievementsLoaded(false);
			}

			if (OnFinish != null)
			{
				OnFinish();
			}
			return;
		}

		Social.LoadAchievements((IAchievement[] loaded) => {
			reportedProgress.Clear();

			foreach (IAchievement achievement in loaded)
			{
				reportedProgress[achievement.id] = achievement.percentCompleted;
			}

			if (OnAchievementsLoaded != null)
			{
				OnAchievementsLoaded(true);
			}

			if (OnFinish != null)
			{
				OnFinish();
			}
		});
	}

	/// <summary>
	/// The game keeps the player signed out until they sign in again; the automatic sign-in stays off
	/// until then.
	/// </summary>
	public void SignOut()
	{
		signedIn = false;
		PreviewLabs.PlayerPrefs.SetBool("initGameServices", false);

		if (Debug.isDebugBuild) Debug.Log("GameServices: signed out.");

		if (OnSignout != null)
		{
			OnSignout();
		}
	}

	#region Achievements
	/// <summary>
	/// Reports the progress of every achievement that moved on since it was last reported.
	/// </summary>
	public void CheckAchievements()
	{
		if (!isAuthenticated || !Singlet<GameState>.IsReady())
		{
			return;
		}

		GameState gameState = Singlet<GameState>.Instance;
		PlayerStats lifetime = gameState.GetLifetimeStats();

		foreach (Achievement achievement in achievements)
		{
			if (achievement == null || string.IsNullOrEmpty(achievement.id) || achievement.target <= 0f)
			{
				continue;
			}

			double progress = Math.Min(100.0, Math.Floor(StatValue(achievement.stat, gameState, lifetime) * 100.0 / achievement.target));

			double reported;
			if (progress <= 0.0 || (reportedProgress.TryGetValue(achievement.id, out reported) && reported >= progress))
			{
				continue;
			}

			reportedProgress[achievement.id] = progress;

			string id = achievement.id;
			Social.ReportProgress(id, progress, (bool success) => {
				if (!success)
				{
					// Reported again at the next check.
					reportedProgress.Remove(id);
				}
			});
		}
	}

	double StatValue(string stat, GameState gameState, PlayerStats lifetime)
	{
		switch (stat)
		{
		case "levels":
			return gameState.OpenDB().ExecuteScalar("SELECT COUNT(LevelID) FROM Levels WHERE LevelCompleted > 0");
		case "objectives":
			return gameState.GetCompletedObjectivesCount();
		case "characterLevel":
			return gameState.characterLevel;
		case "score":
			return gameState.gameStats.score;
		}

		if (lifetime == null || string.IsNullOrEmpty(stat))
		{
			return 0.0;
		}

		FieldInfo field = typeof(PlayerStats).GetField(stat, BindingFlags.Public | BindingFlags.Instance);
		if (field == null)
		{
			if (Debug.isDebugBuild) Debug.LogWarning("GameServices: no stat named " + stat);
			return 0.0;
		}

		return Convert.ToDouble(field.GetValue(lifetime));
	}
	#endregion

	#region Saved games
	/// <summary>
	/// Looks for the player's saved game; answers OnCheckForPastSaves with true when it has a higher
	/// score than this device.
	/// </summary>
	public void CheckForPastSaves()
	{
		if (!isAuthenticated)
		{
			if (OnCheckForPastSaves != null)
			{
				OnCheckForPastSaves(false);
			}
			return;
		}

		Singlet<SavedGameManager>.Instance.OnGetInfoComplete -= HandleOnGetInfoComplete;
		Singlet<SavedGameManager>.Instance.OnGetInfoComplete += HandleOnGetInfoComplete;
		Singlet<SavedGameManager>.Instance.GetSavedGameInfo();
	}

	void HandleOnGetInfoComplete(bool success)
	{
		SavedGameManager savedGames = Singlet<SavedGameManager>.Instance;
		savedGames.OnGetInfoComplete -= HandleOnGetInfoComplete;

		bool betterSave = success && savedGames.dataExistsOnServer &&
			savedGames.info.score > Singlet<GameState>.Instance.gameStats.score;

		// With no saved game yet, this one becomes the first.
		if (success && !savedGames.dataExistsOnServer)
		{
			savedGames.SaveGameData(true);
		}

		if (OnCheckForPastSaves != null)
		{
			OnCheckForPastSaves(betterSave);
		}
	}

	/// <summary>
	/// Asks the player whether to restore the saved game found by CheckForPastSaves, and restores it
	/// on YES; OnRestoreGame tells whether a restore happened.
	/// </summary>
	public void ConfirmFirstRestore()
	{
		DialogWindowManager.Open(GameStrings.Get("CONFIRMFIRSTRESTORE"), new DialogWindowResult[] { DialogWindowResult.YES, DialogWindowResult.NO }, null, true, (DialogWindowResult result) => {
			if (result == DialogWindowResult.YES)
			{
				Singlet<SavedGameManager>.Instance.OnRestoreComplete -= HandleOnRestoreComplete;
				Singlet<SavedGameManager>.Instance.OnRestoreComplete += HandleOnRestoreComplete;
				Singlet<SavedGameManager>.Instance.RestoreGameData();
			}
			else
			{
				// Declining is remembered, as for the first restore offered after a Facebook login.
				PreviewLabs.PlayerPrefs.SetBool("hasCheckedSavedGame", true);

				if (OnRestoreGame != null)
				{
					OnRestoreGame(false);
				}
			}
		});
	}

	void HandleOnRestoreComplete(bool success)
	{
		Singlet<SavedGameManager>.Instance.OnRestoreComplete -= HandleOnRestoreComplete;

		if (OnRestoreGame != null)
		{
			OnRestoreGame(success);
		}
	}

	/// <summary>
	/// Saves the player's progress, e.g. after a purchase. Nothing is saved before the first check
	/// for an older saved game, so that check cannot be overwritten.
	/// </summary>
	public void SavePlayerGameData()
	{
		if (!isAuthenticated || !PreviewLabs.PlayerPrefs.GetBool("hasCheckedSavedGame"))
		{
			return;
		}

		Singlet<SavedGameManager>.Instance.SaveGameData(true);
	}
	#endregion
}
