/// <summary>
/// Interstitial ad slot. None asks for every cached slot.
/// </summary>
public enum AdPlacement {
	None = 0,
	Home,
	Replay
}
