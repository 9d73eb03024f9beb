/*
 * On release, runs base handling, then posts "PauseGame" through NotificationCenter.
 */
using UnityEngine;

public class UIPauseButton : UIMenuButton 
{
	protected override void OnRelease()
	{
		base.OnRelease ();
		NotificationCenter.DefaultCenter.PostNotification (this, "PauseGame");
	}
}
