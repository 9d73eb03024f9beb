/// <summary>
/// How a PushOutTrigger moves the player out of an obstacle; None lets the obstacle kill.
/// </summary>
public enum PushOutType {
	None = 0,
	Jump,
	Slide,
	PreviousLane,
	SpecifiedLane,
	Target,
	Up
}
