/// <summary>
/// Kind tag of a UI item.
/// </summary>
public enum UIItemType {
	Button,
	Touch,
	TapButton
}
