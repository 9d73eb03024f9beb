/// <summary>
/// Camera and obstacle mode of a level.
/// </summary>
public enum GameplayType {
	Normal = 0,
	LookBack,
	LookForward
}
