/*
 * Plays a power-up tutorial and marks it succeeded once a tap has activated that power-up.
 * powerupName must parse as an ItemType. A Speed tutorial placed below center waits for the
 * StarStreakLocked notification; otherwise it plays at Start only if the stored pref for that name
 * is positive. Each tap schedules a power-up check 0.05 s later.
 */
using UnityEngine;

public class PowerUpTutorialTrigger : MonoBehaviour
{
	public string powerupName;
	public int tutorialID;
	public bool firstTimePlayingLevel = true;
	public TutorialManager tutorialManager;
	PowerUpper powerUpper;
	ItemType powerUp;
	int lastStarStreakLock = -1;

	void Start()
	{
		if(tutorialManager == null) tutorialManager = GetComponent<TutorialManager>();
		powerUpper = Singlet<GameState>.Instance.playerMotor.GetComponent<PowerUpper>();
		powerUp = (ItemType)System.Enum.Parse(typeof(ItemType), powerupName);
		if(powerUp == ItemType.Speed && tutorialManager.GetTutorialByID(tutorialID).offsetFromCenter.y < 0f)
		{
			NotificationCenter.DefaultCenter.AddObserver(this,"StarStreakLocked");
		}
		else
		{
			if(PreviewLabs.PlayerPrefs.GetInt(powerupName,0) > 0)
			{
				// Plays when firstTimePlayingLevel is off, or when no level has been completed
				// yet.
				if(!firstTimePlayingLevel || Singlet<GameState>.Instance.GetLevelCompletedCount() == 0) tutorialManager.Play(tutorialID);
			}
		}
		NotificationCenter.DefaultCenter.AddObserver(this,"OnTap");
	}

	void OnDisable()
	{
		CancelInvoke();
	}

	void OnTap()
	{
		// Cancelling first collapses rapid taps into a single check.
		CancelInvoke("CheckForPowerup");
		Invoke("CheckForPowerup",0.05f);		
	}

	void CheckForPowerup()
	{
		if(powerUpper.IsPowerActive(powerUp))
		{
			tutorialManager.Succeed();
			NotificationCenter.DefaultCenter.RemoveObserver(this,"OnTap");
		}
	}

	void StarStreakLocked()
	{
		// Plays only when the lock value rises past the last one seen, e.g. 1 after the initial
		// -1.
		if(Singlet<GameState>.Instance.starStreakLock > lastStarStreakLock)
		{
			if(!firstTimePlayingLevel || Singlet<GameState>.Instance.GetLevelCompletedCount() == 0) tutorialManager.Play(tutorialID);
			lastStarStreakLock = Singlet<GameState>.Instance.starStreakLock;
		}
	}
}
