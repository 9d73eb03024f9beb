/*
 * Plays a 1.5-second countdown, then runs the handlers in OnEnd. The unpause handler posts
 * UnPauseGame and the respawn handler posts OnGameStart, and each removes itself so it fires once.
 * A PauseGame notification while the game has started cancels a running countdown.
 */
using UnityEngine;
using System;
using System.Collections;

public class Countdown : MonoBehaviour 
{
	public Animator animator;

	bool countdownStarted = false;
	public Action OnEnd;

	// Use this for initialization
	void Start () 
	{
		if(animator == null)
		{
			animator = GetComponent<Animator>();
		}

		NotificationCenter.DefaultCenter.AddObserver(this, "PauseGame");
		NotificationCenter.DefaultCenter.AddObserver(this, "StartUnPauseCountdown");
		NotificationCenter.DefaultCenter.AddObserver(this, "StartRespawnCountdown");
	}

	public void StartUnPauseCountdown()
	{
		// A second unpause request while counting posts PauseGame, which cancels the running
		// countdown once the game has started.
		if(countdownStarted)
		{
			NotificationCenter.DefaultCenter.PostNotification(this, "PauseGame");
		}
		else
		{
			animator.SetTrigger(HashIDs.appear);
			OnEnd += UnPauseGame;
			StartCoroutine(StartCountdown());
		}
	}

	public void StartRespawnCountdown()
	{
		animator.SetTrigger(HashIDs.appear);
		OnEnd += StartGame;
		StartCoroutine(StartCountdown());
	}

	IEnumerator StartCountdown()
	{
		countdownStarted = true;

		var t = 0f;
		while(t < 1.5f) {
			// Unscaled time keeps the count running even when Time.timeScale is 0.
			t += Time.unscaledDeltaTime;
			yield return null;
		}

		countdownStarted = false;

		if(OnEnd != null)
		{
			OnEnd();
		}
	}

	void PauseGame()
	{
		if(Singlet<GameState>.Instance.gameStarted && countdownStarted)
		{
			StopAllCoroutines();
			OnEnd -= UnPauseGame;
			animator.SetTrigger(HashIDs.disappear);
			countdownStarted = false;
		}
	}

	void UnPauseGame()
	{
		OnEnd -= UnPauseGame;
		NotificationCenter.DefaultCenter.PostNotification(this, "UnPauseGame");
	}

	void StartGame()
	{
		OnEnd -= StartGame;
		NotificationCenter.DefaultCenter.PostNotification(this, "OnGameStart");
	}
}
