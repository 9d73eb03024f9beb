/// <summary>
/// State of a star on the level map. A new point is Inactive.
/// </summary>
public enum LevelMapPointStatus {
	Inactive = 0,
	Active,
	Complete
}
