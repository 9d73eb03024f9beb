/// <summary>
/// How the player came back to the menu, kept as an int in PlayerPrefs "toMenuFrom" (the menu
/// music reads 0 intro, 1 game, 2 game over, 3 unlock).
/// </summary>
public enum ExitFrom {
	Intro = 0,
	Quit = 1,
	CompleteRepeat = 2,
	CompleteFirstTime = 3
}
