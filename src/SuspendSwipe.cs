/*
 * Controls the motor's swipeSuspended flag around the tutorial. When the tutorial starts the flag
 * is cleared. After success, the player's next jump suspends swiping until the next landing. Each
 * handler unsubscribes itself, so every step runs once per arming. A replay notification arms both
 * tutorial handlers again.
 */
using UnityEngine;

public class SuspendSwipe : MonoBehaviour {

	public TutorialManager tutorialManager;
	
	private CharacterMotor playerMotor;

	private void Start ()
	{
		if (tutorialManager == null) {
			GameObject tutorialManagerGo = GameObject.FindGameObjectWithTag ("TutorialManager");
			if (tutorialManagerGo != null) {
				tutorialManager = tutorialManagerGo.GetComponent<TutorialManager> ();
			}
		}
		NotificationCenter.DefaultCenter.AddObserver (this, "OnReplay");
		OnReplay ();
	}
	
	private void OnStartHandler ()
	{
		tutorialManager.OnStart -= OnStartHandler;
		// Clears any suspension left from the previous run when a tutorial starts.
		playerMotor.swipeSuspended = false;
	}
	
	private void OnSucceedHandler ()
	{
		tutorialManager.OnSucceed -= OnSucceedHandler;
		playerMotor.OnJump += OnPlayerJumpHandler;
	}
	
	private void OnPlayerJumpHandler ()
	{
		playerMotor.OnJump -= OnPlayerJumpHandler;
		// Set on the jump itself, so swipes are blocked only while airborne.
		playerMotor.swipeSuspended = true;
		playerMotor.OnLand += OnPlayerLandHandler;
	}
	
	private void OnPlayerLandHandler ()
	{
		playerMotor.OnLand -= OnPlayerLandHandler;
		playerMotor.swipeSuspended = false;
	}

	private void OnReplay ()
	{
		playerMotor = Singlet<GameState>.Instance.playerMotor;
		if (tutorialManager != null) {
			// Both events are subscribed on each replay. The start handler can therefore reset the
			// flag before the success chain runs again.
			tutorialManager.OnStart += OnStartHandler;
			tutorialManager.OnSucceed += OnSucceedHandler;
		}
	}
}
