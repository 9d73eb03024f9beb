using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the level's tutorials, one at a time. A playing tutorial slows the game down to its
/// timeScale, may show its text, and waits for the player's input of its type; the right input
/// succeeds it, the player's death fails it, and it stops by itself after duration seconds of real
/// time (0 waits for ever). Lives on the object tagged "TutorialManager".
/// </summary>
public class TutorialManager : MonoBehaviour
{
	public List<Tutorial> tutorials = new List<Tutorial>();

	/// <summary>
	/// Raised when a tutorial starts, when it is succeeded, and when it ends whichever way.
	/// </summary>
	public event Action OnStart;
	public event Action OnSucceed;
	public event Action OnEnd;

	private Tutorial current;
	private bool isPlaying;
	private bool timeScaled;
	private GameMessage message;
	private IEnumerator timer;
	private GameState gameState;

	/// <summary>
	/// Motor input flags this manager turned on for suspendOtherInputs, turned off again at the end.
	/// </summary>
	private bool suspendedUp, suspendedDown, suspendedLeft, suspendedRight, suspendedTap;

	public bool playing
	{
		get { return isPlaying; }
	}

	void Awake()
	{
		gameState = Singlet<GameState>.Instance;
	}

	void OnDisable()
	{
		// Torn down with the scene: the game is given back, but nobody is told, since the
		// listeners are going too.
		if (current != null)
		{
			if (timer != null)
			{
				StopCoroutine(timer);
				timer = null;
			}

			RestoreGame();
			current = null;
			isPlaying = false;
		}
	}

	public Tutorial GetTutorialByID(int tutorialID)
	{
		foreach (Tutorial tutorial in tutorials)
		{
			if (tutorial.tutorialID == tutorialID)
			{
				return tutorial;
			}
		}

		return null;
	}

	public void Play(int tutorialID)
	{
		Tutorial tutorial = GetTutorialByID(tutorialID);

		if (tutorial == null)
		{
			if (Debug.isDebugBuild) Debug.LogWarning("TutorialManager: no tutorial " + tutorialID);
			return;
		}

		Play(tutorial);
	}

	public void Play(Tutorial tutorial)
	{
		Play(tutorial, true);
	}

	/// <summary>
	/// Plays the tutorial, ending the one playing first. With useTriggerDelay the start waits the
	/// tutorial's triggerDelay; triggers placed where the tutorial belongs pass false to start at
	/// once. A completed tutorial that is not repetitive, or one whose linked tutorial is not
	/// completed yet, is not played; OnEnd is raised for it all the same, so waiters go on.
	/// </summary>
	public void Play(Tutorial tutorial, bool useTriggerDelay)
	{
		if (tutorial == null)
		{
			return;
		}

		if (isPlaying || current != null)
		{
			End();
		}

		if ((tutorial.completed && !tutorial.repetitive) || !LinkedTutorialCompleted(tutorial))
		{
			if (OnEnd != null)
			{
				OnEnd();
			}
			return;
		}

		current = tutorial;

		timer = Run(tutorial, useTriggerDelay ? tutorial.triggerDelay : 0f);
		StartCoroutine(timer);
	}

	bool LinkedTutorialCompleted(Tutorial tutorial)
	{
		if (tutorial.linkedTutorial < 0)
		{
			return true;
		}

		Tutorial linked = GetTutorialByID(tutorial.linkedTutorial);
		return linked == null || linked.completed;
	}

	IEnumerator Run(Tutorial tutorial, float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		Begin(tutorial);

		if (tutorial.duration <= 0f)
		{
			yield break;
		}

		// Counted in real time, since the game runs slowed down, and not while it is paused.
		float elapsed = 0f;
		while (elapsed < tutorial.duration)
		{
			yield return null;

			if (Time.timeScale > 0f)
			{
				elapsed += Time.unscaledDeltaTime;
			}
		}

		if (isPlaying && current == tutorial)
		{
			timer = null;
			Stop();
		}
	}

	void Begin(Tutorial tutorial)
	{
		isPlaying = true;

		if (tutorial.timeScale > 0f && tutorial.timeScale != 1f)
		{
			gameState.SetTimeScale(tutorial.timeScale);
			timeScaled = true;
		}

		if (tutorial.suspendOtherInputs && gameState.playerMotor != null)
		{
			SuspendOtherInputs(tutorial.type, gameState.playerMotor);
		}

		if (tutorial.displayMessage && !string.IsNullOrEmpty(tutorial.tutorialText) && Singlet<GameMessageManager>.IsReady())
		{
			message = new GameMessage();
			message.creationAt = GameMessageAnchor.Screen;
			message.anchorPoint = GameMessageAnchor.Screen;
			message.screenPosition = ScreenPosition.Middle;
			message.text = tutorial.tutorialText;
			// The message clock is game time, which runs at the tutorial's time scale; it is
			// removed when the tutorial ends in any case.
			message.duration = tutorial.duration > 0f ? tutorial.duration * Mathf.Max(tutorial.timeScale, 0.01f) : 3600f;
			Singlet<GameMessageManager>.Instance.DisplayMessage(message);
		}

		gameState.playStats.tutorials++;

		if (OnStart != null)
		{
			OnStart();
		}
	}

	/// <summary>
	/// The player's input while a tutorial plays. The input of the tutorial's type succeeds it, when
	/// the player is grounded if mustBeGrounded, not dodging down if mustNotBeDodgingDown, the tap
	/// within inputRadius of offsetFromCenter for Tap and on buttonName for ButtonTap; a tutorial
	/// that is deactivated manually only waits for Succeed. Any other input stops the tutorial,
	/// unless it ignores other inputs.
	/// args: Tap gives "x" and "y" in screen pixels, ButtonTap "button", the button's name.
	/// </summary>
	public void SetPlayerInput(TutorialType type, Hashtable args = null)
	{
		if (!isPlaying || current == null)
		{
			return;
		}

		if (type != current.type)
		{
			if (!current.ignoreOtherInputs)
			{
				Stop();
			}
			return;
		}

		CharacterMotor motor = gameState.playerMotor;

		if (motor != null)
		{
			if (current.mustBeGrounded && !motor.controller.isGrounded)
			{
				return;
			}

			if (current.mustNotBeDodgingDown && motor.state.dodgeDownActive)
			{
				return;
			}
		}

		if (type == TutorialType.Tap && !TapMatches(current, args))
		{
			return;
		}

		if (type == TutorialType.ButtonTap && !string.IsNullOrEmpty(current.buttonName))
		{
			if (args == null || !current.buttonName.Equals(args["button"] as string))
			{
				return;
			}
		}

		if (!current.deactivateManually)
		{
			Succeed();
		}
	}

	/// <summary>
	/// offsetFromCenter is a fraction of the screen from its centre (x of the width, y of the
	/// height, so -0.5 is the bottom edge); inputRadius a fraction of the screen height, 0 meaning
	/// anywhere.
	/// </summary>
	static bool TapMatches(Tutorial tutorial, Hashtable args)
	{
		if (tutorial.inputRadius <= 0f)
		{
			return true;
		}

		if (args == null || !args.ContainsKey("x") || !args.ContainsKey("y"))
		{
			return false;
		}

		float x = Convert.ToSingle(args["x"]);
		float y = Convert.ToSingle(args["y"]);
		Vector2 target = new Vector2(Screen.width * (0.5f + tutorial.offsetFromCenter.x), Screen.height * (0.5f + tutorial.offsetFromCenter.y));

		return Vector2.Distance(new Vector2(x, y), target) <= tutorial.inputRadius * Screen.height;
	}

	/// <summary>
	/// The playing tutorial was passed: it is completed, unless it is repetitive.
	/// </summary>
	public void Succeed()
	{
		if (!isPlaying || current == null)
		{
			return;
		}

		if (!current.repetitive)
		{
			current.completed = true;
		}

		RestoreGame();

		if (OnSucceed != null)
		{
			OnSucceed();
		}

		End();
	}

	/// <summary>
	/// The player failed the playing tutorial, e.g. by dying; it counts as completed only if it
	/// completes on fail.
	/// </summary>
	public void Fail()
	{
		if (current == null)
		{
			return;
		}

		if (current.completeOnFail)
		{
			current.completed = true;
		}

		End();
	}

	/// <summary>
	/// Ends the playing tutorial without passing or failing it.
	/// </summary>
	public void Stop()
	{
		if (current == null)
		{
			return;
		}

		End();
	}

	/// <summary>
	/// Marks the tutorial as done, so it does not play again; stopIfPlaying also ends it when it is
	/// the one playing.
	/// </summary>
	public void MarkAsCompleted(Tutorial tutorial, bool stopIfPlaying)
	{
		if (tutorial == null)
		{
			return;
		}

		tutorial.completed = true;

		if (stopIfPlaying && current == tutorial)
		{
			Stop();
		}
	}

	void End()
	{
		if (timer != null)
		{
			StopCoroutine(timer);
			timer = null;
		}

		RestoreGame();

		current = null;
		isPlaying = false;

		if (OnEnd != null)
		{
			OnEnd();
		}
	}

	/// <summary>
	/// Gives back the time scale, the suspended inputs and the screen.
	/// </summary>
	void RestoreGame()
	{
		// Only the slow-down set here is undone: a death or a pause may have changed the scale since.
		if (timeScaled)
		{
			timeScaled = false;

			if (current != null && Time.timeScale == current.timeScale)
			{
				gameState.ResetTimeScale(true);
			}
		}

		CharacterMotor motor = gameState.playerMotor;
		if (motor != null)
		{
			if (suspendedUp) motor.swipeUpSuspended = false;
			if (suspendedDown) motor.swipeDownSuspended = false;
			if (suspendedLeft) motor.swipeLeftSuspended = false;
			if (suspendedRight) motor.swipeRightSuspended = false;
			if (suspendedTap) motor.tapSuspended = false;
		}
		suspendedUp = suspendedDown = suspendedLeft = suspendedRight = suspendedTap = false;

		if (message != null)
		{
			if (Singlet<GameMessageManager>.IsReady())
			{
				Singlet<GameMessageManager>.Instance.RemoveMessage(message);
			}
			message = null;
		}
	}

	void SuspendOtherInputs(TutorialType type, CharacterMotor motor)
	{
		if (type != TutorialType.SwipeUp && !motor.swipeUpSuspended)
		{
			motor.swipeUpSuspended = suspendedUp = true;
		}
		if (type != TutorialType.SwipeDown && !motor.swipeDownSuspended)
		{
			motor.swipeDownSuspended = suspendedDown = true;
		}
		if (type != TutorialType.SwipeLeft && !motor.swipeLeftSuspended)
		{
			motor.swipeLeftSuspended = suspendedLeft = true;
		}
		if (type != TutorialType.SwipeRight && !motor.swipeRightSuspended)
		{
			motor.swipeRightSuspended = suspendedRight = true;
		}
		if (type != TutorialType.Tap && !motor.tapSuspended)
		{
			motor.tapSuspended = suspendedTap = true;
		}
	}
}
