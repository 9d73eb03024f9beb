/// <summary>
/// When a queued tween starts: None waits for an explicit start, OnTweenEnded follows the one before.
/// </summary>
public enum TweenTrigger {
	None = 0,
	OnTweenEnded
}
