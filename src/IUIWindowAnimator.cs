using System.Collections;

/// <summary>
/// A result window that plays its entrance, counts its stats up, then grants its bonuses; each
/// step runs as a coroutine and starts the next.
/// </summary>
public interface IUIWindowAnimator {
	IEnumerator AnimateMenu();
	IEnumerator CountStats();
	IEnumerator GrantBonuses();
}
