/// <summary>
/// The three running lanes. The value is the lateral step: it multiplies the lane width, and
/// the lower-cased name names the module's point folders (leftPoints, centerPoints, rightPoints).
/// </summary>
public enum Lane {
	Left = -1,
	Center = 0,
	Right = 1
}
