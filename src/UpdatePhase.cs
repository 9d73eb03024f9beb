/// <summary>
/// When an asset bundle is fetched by UpdateManager.
/// </summary>
public enum UpdatePhase {
	None = 0,
	FirstPass,
	PreIntro,
	PostIntro
}
