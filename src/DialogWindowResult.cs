/// <summary>
/// The button that closed a dialog. The name is also the button's object name and the GameStrings
/// key of its default label.
/// </summary>
public enum DialogWindowResult
{
	YES,
	NO,
	OK,
	CANCEL
}
