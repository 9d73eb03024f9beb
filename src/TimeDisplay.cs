/*
 * Shows an mm:ss clock in a UI Text during timed levels, counting up from the game's elapsed time
 * or down from startSeconds. On enable, a level that is not endless may read an elapsed-time
 * objective from the database, which switches the display to countdown. A coroutine then rewrites
 * the text once a second.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class TimeDisplay : MonoBehaviour
{
	public Text display;
	public bool countdown;
	public int startSeconds;
	public Color displayColor = Color.white;
	public string timeOutSound;

	public GameState gameState;

	void Awake()
	{
		gameState = Singlet<GameState>.Instance;
	}
	
	void OnEnable()
	{
		if (display == null)
			display = GetComponent<Text>();
		if (gameState.timedLevel && display != null)
		{
			display.enabled = true;
			if (!Singlet<LevelBuilder>.Instance.IsEndless)
			{
				SQLite db = gameState.OpenDB();
				// A result of 0 or less keeps the inspector's startSeconds and countdown settings.
				int objectiveSeconds = db.ExecuteScalar("SELECT CompareValue FROM ObjectiveCompareFactors WHERE LevelID = " + gameState.activeLevelID + " AND CompareFactor = 'elapsedTime'");
				if (objectiveSeconds > 0)
				{
					startSeconds = objectiveSeconds;
					countdown = true;
				}
			}
			ResetDisplayColor();
			StartCoroutine(UpdateDisplay());
		}
		else if (display != null)
		{
			display.enabled = false;
		}
	}
	
	IEnumerator UpdateDisplay()
	{
		while(true)
		{

			if (gameState.gameStarted)
			{
				int seconds = (int)gameState.GetGameElapsedTime();
				if (countdown)
				{
					// Countdown stops at zero.
					seconds = startSeconds - seconds;
					if (seconds < 0)
						seconds = 0;
				}
				TimeSpan t = TimeSpan.FromSeconds(seconds);
				// Minutes excludes hours, so 3725 seconds shows as 02:05.
				display.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
				if (countdown)
				{
					// At zero the sound plays once, the text stays red and the coroutine ends.
					if (seconds == 0)
					{
						if (!string.IsNullOrEmpty(timeOutSound))
						{
							MasterAudio.PlaySoundAndForget(timeOutSound);
						}
						display.color = Color.red;

						yield break;
					}
					// Below ten seconds the text turns red each tick and returns to displayColor
					// half a second later.
					if (seconds < 10)
					{
						display.color = Color.red;
						Invoke("ResetDisplayColor", .5f);
					}
				}
			}
			yield return Yielders.Get(1f);
		}
	}

	void OnDisable()
	{
		// Cancels a pending ResetDisplayColor call.
		CancelInvoke();
	}

	void ResetDisplayColor()
	{
		display.color = displayColor;
	}
}
