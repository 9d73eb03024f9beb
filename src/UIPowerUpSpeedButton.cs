using UnityEngine;

public class UIPowerUpSpeedButton : MonoBehaviour
{
	public void Execute()
	{
		// Filling the streak to 100 maxes the meter, since the star meter reads starStreak as a
		// percentage.
		Singlet<GameState>.Instance.starStreak = 100;

		// Automatically trigger star streak if it has arleady been unlocked
		if (Singlet<GameState>.Instance.LockStarStreak())
		{
			Singlet<GameState>.Instance.UseStarStreak(true);
			NotificationCenter.DefaultCenter.PostNotification(this, "DepleteStarMeter");
		}
	}
}
