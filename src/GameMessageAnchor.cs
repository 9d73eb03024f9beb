/// <summary>
/// Where an on-screen message is placed and what it follows.
/// </summary>
public enum GameMessageAnchor {
	Screen,
	Object
}
