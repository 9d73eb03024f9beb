/// <summary>
/// Unit of a ScreenPlacement offset: pixels (doubled on HD screens) or a fraction of the screen.
/// </summary>
public enum ScreenPlacementType {
	Pixels = 0,
	Percent
}
