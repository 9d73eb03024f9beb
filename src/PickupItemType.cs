/// <summary>
/// Kind of pickup (stars on the track, falling stars); every pickup scores as ItemType.Score.
/// </summary>
public enum PickupItemType {
	Star,
	FallingStar
}
