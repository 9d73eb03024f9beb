/// <summary>
/// Easing curve for Utils.Ease; None (the default) and any type Ease does not handle are linear.
/// </summary>
public enum EaseType {
	None = 0,
	Linear,
	In,
	Out,
	InOut,
	OutInQuad,
	OutInCubic,
	OutInQuart,
	OutInQuint,
	OutInHex,
	OutInHept,
	OutInOcto,
	Peak
}
