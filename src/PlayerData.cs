/*
 * Captures the player's saved progress in one serializable snapshot and writes such a snapshot
 * back. Refresh gathers counters from GameState, values from the prefs store and completion rows
 * from four SQLite tables. Restore pushes each field back into those same places, then refreshes
 * GameState's gameStats and flushes prefs. The constructor calls Refresh, so a new instance
 * mirrors current state whenever GameState is ready. PlayerDataLevel pairs a level ID with its
 * completion count.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mono.Data.Sqlite;
using PreviewLabs;

[Serializable]
public class PlayerDataLevel {

	public int level;
	public int timesCompleted;

	public PlayerDataLevel() {}

	/// <summary>
	/// Because both parameters are optional, new PlayerDataLevel() still binds to the parameterless
	/// constructor above, which C# prefers when no defaults are needed.
	/// </summary>
	public PlayerDataLevel(int theLevel = 0, int theTimesCompleted = 0) {
		level = theLevel;
		timesCompleted = theTimesCompleted;
	}
}

[Serializable]
public class PlayerData {

	public int revives;
	public int score;
	public int stars;

	public PlayStats lastStats;
	public PlayStats bestStats;
	public PlayerStats lifetimeStats;
	
	public List<PlayerDataLevel> completedLevels = new List<PlayerDataLevel>();
	public List<int> completedObjectives = new List<int>();
	public List<int> unlockedCharacters = new List<int>();

	public int characterLevel;
	public int lastLevelUpPlayed;

	public int scoreMultiplier;

	public int shieldCount;
	public int magnetCount;
	public int multiplierCount;
	public int speedCount;

	public List<int> appliedUpgrades = new List<int>();

	public bool showAds;
	public bool useFacebook;
	public bool isFacebookStarsGranted;

	public PlayerData() {
		
		Refresh();
	}

	public void Refresh() {

		// Before GameState exists nothing is read, so fields keep their zero or false defaults and
		// the lists stay empty.
		if (!Singlet<GameState>.IsReady())
			return;

		revives = Singlet<GameState>.Instance.playerRevives;

		score = PlayerPrefs.GetInt("score");
		stars = PlayerPrefs.GetInt("stars");

		// Where a key is absent the second argument is used, giving ads shown, character level 1
		// and score multiplier 1.
		showAds = PlayerPrefs.GetBool("showAds", true);
		useFacebook = PlayerPrefs.GetBool("useFacebook", false);
		isFacebookStarsGranted = PlayerPrefs.GetBool("faceBookStarsGranted");

		characterLevel = PlayerPrefs.GetInt("characterLevel", 1);
		lastLevelUpPlayed = PlayerPrefs.GetInt("lastLevelUpPlayed");

		scoreMultiplier = PlayerPrefs.GetInt("scoreMultiplier", 1);

		shieldCount = PlayerPrefs.GetInt("Shield");
		magnetCount = PlayerPrefs.GetInt("Magnet");
		multiplierCount = PlayerPrefs.GetInt("Multiplier");
		speedCount = PlayerPrefs.GetInt("Speed");

		lastStats = Singlet<GameState>.Instance.GetLastStats();
		bestStats = Singlet<GameState>.Instance.GetBestStats();
		lifetimeStats = Singlet<GameState>.Instance.GetLifetimeStats();

		SQLite sqlDB = Singlet<GameState>.Instance.OpenDB();
		SqliteDataReader reader = null;

		// Each query appends to a list that is not cleared here, so calling Refresh again on the
		// same instance adds every row a second time. A level row with LevelCompleted 3 becomes
		// PlayerDataLevel(levelID, 3).
		reader = (SqliteDataReader) sqlDB.ExecuteQuery("SELECT LevelID, LevelCompleted FROM Levels WHERE LevelCompleted > 0");
		while(reader.Read()){
			completedLevels.Add(new PlayerDataLevel(reader.GetInt32(0), reader.GetInt32(1)));
		}
		reader.Close();
		reader = null;

		reader = (SqliteDataReader) sqlDB.ExecuteQuery("SELECT ObjectiveID FROM LevelObjectives WHERE ObjectiveComplete = 1");
		while(reader.Read()){
			completedObjectives.Add(reader.GetInt32(0));
		}
		reader.Close();
		reader = null;

		reader = (SqliteDataReader) sqlDB.ExecuteQuery("SELECT CharacterID FROM Characters WHERE CharacterActive = 1");
		while(reader.Read()){
			unlockedCharacters.Add(reader.GetInt32(0));
		}
		reader.Close();
		reader = null;

		reader = (SqliteDataReader) sqlDB.ExecuteQuery("SELECT UpgradeID FROM Upgrades WHERE Upgraded = 1");
		while(reader.Read()){
			appliedUpgrades.Add(reader.GetInt32(0));
		}
		reader.Close();
		reader = null;
	}

	public void Restore() {
		
		Singlet<GameState>.Instance.playerRevives = revives;

		PlayerPrefs.SetInt("score", score);
		PlayerPrefs.SetInt("stars", stars);

		PlayerPrefs.SetBool("showAds", showAds);
		PlayerPrefs.SetBool("useFacebook", useFacebook);
		PlayerPrefs.SetBool("faceBookStarsGranted", isFacebookStarsGranted);
		
		// Marks the intro as played, which PushNotificationManager reads at start when it sets up
		// push messages.
		PlayerPrefs.SetBool("introPlayed", true);
		PlayerPrefs.SetInt("characterLevel", characterLevel);
		PlayerPrefs.SetInt("lastLevelUpPlayed", lastLevelUpPlayed);
		
		PlayerPrefs.SetInt("scoreMultiplier", scoreMultiplier);
		
		PlayerPrefs.SetInt("Shield", shieldCount);
		PlayerPrefs.SetInt("Magnet", magnetCount);
		PlayerPrefs.SetInt("Multiplier", multiplierCount);
		PlayerPrefs.SetInt("Speed", speedCount);

		// The restored last run also becomes GameState's current playStats, not just the stored
		// last stats.
		Singlet<GameState>.Instance.playStats = lastStats;

		Singlet<GameState>.Instance.SetLastStats(lastStats);
		Singlet<GameState>.Instance.SetBestStats(bestStats);
		Singlet<GameState>.Instance.SetLifetimeStats(lifetimeStats);

		// All updates go into one script run by a single ExecuteNonQuery. Only listed IDs are
		// touched and flags are only ever set to 1, so progress already in the database for other
		// rows is kept. For example, completedObjectives [7, 9] yields "... IN (7,9);".
		var sb = new StringBuilder();

		// Levels get one statement each because every level carries its own completion count,
		// unlike the yes/no flags below.
		for (var i=0; i < completedLevels.Count; i++) {
			sb.Append("UPDATE Levels SET LevelCompleted = ");
			sb.Append(completedLevels[i].timesCompleted);
			sb.Append(" WHERE LevelID = ");
			sb.Append(completedLevels[i].level);
			sb.AppendLine(";");
		}
		
		sb.Append("UPDATE LevelObjectives SET ObjectiveComplete = 1 WHERE ObjectiveID IN (");
		for (var i=0; i < completedObjectives.Count; i++) {
			if(i > 0)
				sb.Append(",");
			sb.Append(completedObjectives[i]);
		}
		sb.AppendLine(");");

		sb.Append("UPDATE Characters SET CharacterActive = 1 WHERE CharacterID IN (");
		for (var i=0; i < unlockedCharacters.Count; i++) {
			if(i > 0)
				sb.Append(",");
			sb.Append(unlockedCharacters[i]);
		}
		sb.AppendLine(");");

		sb.Append("UPDATE Upgrades SET Upgraded = 1 WHERE UpgradeID IN (");
		for (var i=0; i < appliedUpgrades.Count; i++) {
			if(i > 0)
				sb.Append(",");
			sb.Append(appliedUpgrades[i]);
		}
		sb.AppendLine(");");

		var sqlDB = Singlet<GameState>.Instance.OpenDB();
		sqlDB.ExecuteNonQuery(sb.ToString());
		sqlDB.CloseSqlConnection();
		sqlDB = null;

		// Runs after the database writes and stat setters; Flush then persists the prefs written
		// above.
		Singlet<GameState>.Instance.gameStats.Refresh();
		
		PlayerPrefs.Flush();
	}
}
