/*
 * After base release handling, restarts the level through the shared game state.
 */
using UnityEngine;

public class UIReplayButton : UIMenuButton
{
	#region STATE CONTROL
	
	protected override void OnRelease()
	{
		base.OnRelease();
		
		Singlet<GameState>.Instance.RestartLevel();
	}
	#endregion
}
