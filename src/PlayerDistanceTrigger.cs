/*
 * Polls the player's time to reach compareObject and raises Triggered once that time falls to
 * triggerSecondsEarlier or less, then stops. Polling restarts on each enable or StartChecking
 * call. A pass is skipped while the level is unloaded, no handler or target is set, or, with
 * checkOnlyWhenRunning, the player isn't running.
 */
using UnityEngine;
using System.Collections;

public class PlayerDistanceTrigger : MonoBehaviour
{
	public delegate void EventHandler();
	public event EventHandler Triggered;
	public Transform compareObject;
	public float triggerSecondsEarlier;
	public bool checkOnlyWhenRunning = true;
	public float checksPerSecond = 60f;
	public bool checking;
	public CharacterMotor player;

	GameState gameState;

	void Awake()
	{
		if(compareObject == null) compareObject = transform;
		gameState = Singlet<GameState>.Instance;
		player = gameState.playerMotor;
	}

	public void StartChecking()
	{
		// Stops the previous loop first so only one coroutine ever polls.
		if(checking) StopAllCoroutines();
		StartCoroutine(CheckPlayerDistance());
	}

	void OnEnable()
	{
		StartChecking();
	}

	void OnDisable()
	{
		if(checking)
		{
			checking = false;
			StopAllCoroutines();
		}
	}

	IEnumerator CheckPlayerDistance()
	{
		checking = true;
		while(checking)
		{
			if(gameState.levelLoaded)
			{
				if(!checkOnlyWhenRunning || player.state.running)
				{
					if(Triggered != null && compareObject != null)
					{
						if(player.GetDistanceTime(compareObject.position, false) <= triggerSecondsEarlier)
						{
							Triggered();
							checking = false;
							yield break;
						}
					}
				}
			}
			// At the default 60 checks per second the wait is about 0.0167 s.
			yield return Yielders.Get(1f/checksPerSecond);
		}
		checking = false;
	}
}
