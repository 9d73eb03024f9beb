/*
 * Arms a chain of one-shot handlers: tutorial success, then the player's next jump, then the next
 * sync move. Between that jump and the start of a sync move, the motor's forceSyncStartOnContact
 * flag stays set. Each handler unsubscribes itself before arming the next step. A replay
 * notification rewires the chain to the current player motor.
 */
using UnityEngine;

public class ForceSyncMove : MonoBehaviour {

	public TutorialManager tutorialManager;
	
	private CharacterMotor playerMotor;

	private void Start () {
		if (tutorialManager == null) {
			GameObject tutorialManagerGo = GameObject.FindGameObjectWithTag ("TutorialManager");
			if (tutorialManagerGo != null) {
				tutorialManager = tutorialManagerGo.GetComponent<TutorialManager> ();
			}
		}
		NotificationCenter.DefaultCenter.AddObserver (this, "OnReplay");
		// Called once directly here; the NotificationCenter calls it again on each "OnReplay".
		OnReplay ();
	}
	
	private void OnSucceedHandler ()
	{
		tutorialManager.OnSucceed -= OnSucceedHandler;
		playerMotor.OnJump += OnPlayerJumpHandler;
	}
	
	private void OnPlayerJumpHandler ()
	{
		playerMotor.OnJump -= OnPlayerJumpHandler;
		// Stays set until the motor reports a sync move start.
		playerMotor.forceSyncStartOnContact = true;
		playerMotor.OnSyncMoveStart += OnSyncMoveStartHandler;
	}

	private void OnSyncMoveStartHandler (SyncMove syncMove)
	{
		playerMotor.OnSyncMoveStart -= OnSyncMoveStartHandler;
		playerMotor.forceSyncStartOnContact = false;
	}
	
	private void OnReplay ()
	{
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		// If no manager was assigned or found by tag, the chain never starts.
		if (tutorialManager != null) {
			tutorialManager.OnSucceed += OnSucceedHandler;
		}
	}
}
