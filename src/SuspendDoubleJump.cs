/*
 * After the tutorial succeeds, turns double jump off until the player next lands, then back on. It
 * sets all of this up only when double jump was already enabled at Start.
 */
using UnityEngine;

public class SuspendDoubleJump : MonoBehaviour {

	public TutorialManager tutorialManager;
	
	private CharacterMotor playerMotor;

	private void Start ()
	{
		// If double jump is off at Start, no replay observer is added, so replays never arm it.
		if (Singlet<GameState>.Instance.playerMotor.state.doubleJumpEnabled) {
			if (tutorialManager == null) {
				GameObject tutorialManagerGo = GameObject.FindGameObjectWithTag ("TutorialManager");
				if (tutorialManagerGo != null) {
					tutorialManager = tutorialManagerGo.GetComponent<TutorialManager> ();
				}
			}
			NotificationCenter.DefaultCenter.AddObserver (this, "OnReplay");
			OnReplay ();
		}
	}
	
	private void OnSucceedHandler ()
	{
		tutorialManager.OnSucceed -= OnSucceedHandler;
		// Cleared before the land handler is added, so the next landing restores it.
		playerMotor.state.doubleJumpEnabled = false;
		playerMotor.OnLand += OnPlayerLandHandler;
	}
	
	private void OnPlayerLandHandler ()
	{
		playerMotor.OnLand -= OnPlayerLandHandler;
		playerMotor.state.doubleJumpEnabled = true;
	}

	private void OnReplay ()
	{
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		if (tutorialManager != null) {
			// Each replay adds another subscription, which stays until success removes it.
			tutorialManager.OnSucceed += OnSucceedHandler;
		}
	}
}
