/// <summary>
/// Where a prize is credited: a PlayerPrefs int, a run stat, a saved game stat or the database.
/// </summary>
public enum DataStorageType {
	PlayerPref,
	PlayStat,
	GameStat,
	Database
}
