/// <summary>
/// How a point filters items by its itemList names. None applies no list.
/// </summary>
public enum ItemMask {
	None = 0,
	Include,
	Exclude
}
