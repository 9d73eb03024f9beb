/// <summary>
/// Which point set of a lane: Generic for items and obstacles, Prop for props.
/// </summary>
public enum PathType {
	Generic,
	Prop
}
