/// <summary>
/// Touch handling for the menus: taps on layer 5 run the UI item that was hit, as
/// UITouchControls does.
/// </summary>
public class MenuTouchControls : UITouchControls {}
