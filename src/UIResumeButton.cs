/*
 * After base release handling, posts StartUnPauseCountdown rather than unpausing directly.
 */
using UnityEngine;

public class UIResumeButton : UIMenuButton
{
	#region STATE CONTROL
	
	protected override void OnRelease()
	{
		base.OnRelease();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "StartUnPauseCountdown");
	}
	#endregion
}
