/// <summary>
/// What sets off a speed-meter tutorial.
/// </summary>
public enum TutorialTriggerType {
	Activate
}
