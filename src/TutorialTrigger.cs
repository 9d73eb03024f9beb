/*
 * Claims a tutorial when the trigger is enabled and plays it when the player enters. OnEnable
 * takes the first suitable tutorial, either by tutorialID or, when that is -1 or lower, by
 * matching the root object's name against the obstacle module of tutorials whose ID is zero or
 * less. A tutorial qualifies only if it is repetitive or not yet reserved, and only once enough
 * modules are loaded.
 */
using System;
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
	public int tutorialID = -1;

	private bool startTutorial;

	private Tutorial tutorial;

	private bool triggered;

	private GameState gameState;

	private void Awake()
	{
		this.gameState = Singlet<GameState>.Instance;
	}

	private void OnEnable()
	{
		this.triggered = false;
		this.startTutorial = false;
		this.tutorial = null;
		// Without a tutorial system the trigger marks itself as spent and turns off.
		if (this.gameState.tutorial == null)
		{
			this.triggered = true;
			base.enabled = false;
			return;
		}
		if (this.tutorialID > -1)
		{
			foreach (Tutorial current in this.gameState.tutorial.tutorials)
			{
				if (current.tutorialID == this.tutorialID)
				{
					if (current.repetitive || !current.reserved)
					{
						// The count must be strictly greater, so a triggerAfterModule of 3 needs
						// at least 4 loaded modules.
						if (Singlet<LevelBuilder>.Instance.modulesLoaded > current.triggerAfterModule)
						{
							this.startTutorial = true;
							this.tutorial = current;
							// Reserving it stops other triggers from claiming a tutorial that is
							// not repetitive.
							this.tutorial.reserved = true;
							break;
						}
					}
				}
			}
		}
		else
		{
			string text = base.transform.root.name;
			foreach (Tutorial current2 in this.gameState.tutorial.tutorials)
			{
				if (current2.tutorialID <= 0)
				{
					if (current2.obstacleModule != null)
					{
						// Uses an ordinal prefix match, so a root named with extra suffixes after
						// the module name still matches.
						if (text.StartsWith(current2.obstacleModule.name, StringComparison.Ordinal))
						{
							if (current2.repetitive || !current2.reserved)
							{
								if (Singlet<LevelBuilder>.Instance.modulesLoaded > current2.triggerAfterModule)
								{
									this.startTutorial = true;
									this.tutorial = current2;
									this.tutorial.reserved = true;
									break;
								}
							}
						}
					}
				}
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!other.CompareTag("Player") || this.triggered)
		{
			return;
		}
		if (this.startTutorial)
		{
			// If tutorials are inactive at contact, startTutorial is cleared, so this trigger
			// stays idle until it is enabled again.
			if (this.gameState.tutorialActive)
			{
				this.gameState.tutorial.Play(this.tutorial, false);
				this.triggered = true;
			}
			else
			{
				this.startTutorial = false;
				this.triggered = false;
			}
		}
	}
}
