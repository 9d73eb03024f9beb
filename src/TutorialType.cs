/// <summary>
/// The input a tutorial step waits for.
/// </summary>
public enum TutorialType {
	Tap,
	SwipeUp,
	SwipeDown,
	SwipeLeft,
	SwipeRight,
	ButtonTap
}
