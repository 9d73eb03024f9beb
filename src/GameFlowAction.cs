/// <summary>
/// Last game-flow or menu step, kept as an int in PlayerPrefs "lastGameFlowAction". 0 also
/// reads "toMenuFrom" as a start from the intro, and ObjectPreloader tests 3 for a replay.
/// </summary>
public enum GameFlowAction {
	None = 0,
	ToLevel = 1,
	PauseGame = 2,
	RestartLevel = 3,
	UnpauseGame = 4,
	GameMenu = 5,
	GameStore = 6,
	GameStoreClosed = 7,
	GameMenu_Help = 8,
	GameMenu_HelpClosed = 9,
	GameMenu_Friends = 10,
	GameMenu_FriendsClosed = 11,
	GameMenu_CharLevel = 12,
	GameMenu_CharLevelClosed = 13
}
