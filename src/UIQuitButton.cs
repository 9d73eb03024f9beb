/*
 * After base release handling, posts OnQuitLevel so observers can quit the level.
 */
using UnityEngine;

public class UIQuitButton : UIMenuButton
{
#region STATE CONTROL

	protected override void OnRelease()
	{
		base.OnRelease();

		NotificationCenter.DefaultCenter.PostNotification(this, "OnQuitLevel");
	}
#endregion
}
