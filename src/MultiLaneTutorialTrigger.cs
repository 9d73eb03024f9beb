using UnityEngine;

/// <summary>
/// Shows a swipe tutorial pointing the player off their lane after triggerDelay.
/// </summary>
public class MultiLaneTutorialTrigger : MonoBehaviour
{
	public int tutorialId = 999;
	public float triggerDelay = 0f;
	bool triggered;
	int lane;
	GameState gameState;

	void OnEnable()
	{
		triggered = false;
		gameState = Singlet<GameState>.Instance;
	}

	void OnTriggerEnter()
	{	
		if(!triggered)
		{	
			lane = gameState.playerMotor.currentLane;
			Invoke("CheckForTutorial",triggerDelay);
		}
		// Set even on repeat entries, so only the first entry schedules a check.
		triggered = true;
	}

	void CheckForTutorial()
	{
		if(gameState.playerMotor.currentLane == lane) // Don't execute tutorial if the player moved lanes
		{
			Tutorial tutorial = gameState.tutorial.GetTutorialByID(tutorialId);
			if(tutorial != null && !tutorial.completed)
			{
				// Lane 1 is the centre. The swipe direction flips when controls are mirrored.
				if(lane == 1) //the player is in the center
				{
					if(gameState.mirrorControls) tutorial.type = TutorialType.SwipeRight;
					else tutorial.type = TutorialType.SwipeLeft;
				}
				else //the player is on the left or right side
				{
					if(gameState.mirrorControls) tutorial.type = TutorialType.SwipeLeft;
					else tutorial.type = TutorialType.SwipeRight;
				}
				gameState.tutorial.Play(tutorialId);
			}
		}
	}
}
