/*
 * Sets the player motor's swipeSuspended flag when something enters this trigger after the game
 * has started.
 */
using UnityEngine;

public class SuspendSwipeTrigger : MonoBehaviour
{

	void OnTriggerEnter ()
	{
		if (Singlet<GameState>.Instance.gameStarted == true)
        {
			Singlet<GameState>.Instance.playerMotor.swipeSuspended = true;
        }
	}
}
