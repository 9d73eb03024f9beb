/*
 * Displays the star streak meter: each frame a material threshold follows the streak percentage,
 * and notifications switch the meter between locked and reset. StarStreakLocked makes the button
 * usable, scales the particle column and its emission by the streak, plays a pop and an optional
 * tutorial, and flashes. Activate works only during live, unpaused play with a lock set. It spends
 * the streak, then DepleteStarMeter resets the meter and swaps the star icon for the speed icon
 * until StarStreakDepleted swaps back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIStarMeter : MonoBehaviour
{
	public Button button = null;
	public Animator animator = null;
	public Material material = null;
	
	public GameObject particleObject = null;
	public Transform particlePivot = null;
	
	public Image starIcon = null;
	public Image speedIcon = null;
	
	private ParticleSystem theParticleSystem;
	private float emitRate;
	private CharacterMotor playerMotor = null;

	private GameState gameState;
	
	public int tutorialID = 111;
	
	void Start()
	{
		if (animator == null)
		{
	    	animator = GetComponent<Animator>();
		}
		
		if (material == null)
		{
			material = GetComponent<CanvasRenderer>().GetMaterial();
		}

		gameState = Singlet<GameState>.Instance;
		playerMotor = gameState.playerMotor;
		
		if (particleObject != null)
		{
			if (particlePivot == null)
			{
				particlePivot = particleObject.transform;
			}
			
			theParticleSystem = particleObject.particleSystem;
			emitRate = theParticleSystem.emissionRate;
		}
		
		// Starts with the star icon shown and the speed icon hidden.
		StarStreakDepleted();
		
		NotificationCenter.DefaultCenter.AddObserver(this, "StarStreakLocked");
		NotificationCenter.DefaultCenter.AddObserver(this, "StarStreakDepleted");
		NotificationCenter.DefaultCenter.AddObserver(this, "DepleteStarMeter");
	}

	void Update()
	{
		// starStreak is read as 0 to 100. For example, 30 gives a threshold of 0.7, and anything
		// above 100 clamps to 0.
		material.SetFloat("_Threshold", 1.0f - Mathf.Clamp01(gameState.starStreak * 0.01f));
	}
	
	private void StarStreakLocked()
	{
		// A lock of -1 is the state Activate refuses, so the meter is reset instead.
		if (gameState.starStreakLock == -1)
		{
			Reset();
		}
		else
		{
			particleObject.SetActive(true);
			
			// For example, a streak of 50 sets the pivot's Y scale to 0.5 and emission to half the
			// rate saved in Start.
			float pcnt = gameState.starStreak * 0.01f;
			
			particlePivot.localScale = new Vector3(particlePivot.localScale.x, pcnt, particlePivot.localScale.z);
			theParticleSystem.emissionRate = emitRate * pcnt;
			
			button.interactable = true;
			
			if (animator != null)
			{
				animator.SetTrigger(HashIDs.pop);
			}
			
			if (gameState.tutorialActive && tutorialID >= 0)
			{
				gameState.tutorial.Play(tutorialID);
			}
			
			StartCoroutine(Flash());
		}
	}

	public void Activate()
	{
		if (gameState.gameStarted && !gameState.IsGamePaused() && gameState.starStreakLock > -1 && !playerMotor.state.dead)
		{
			gameState.UseStarStreak(false);
			DepleteStarMeter();
			playerMotor.SuspendShooting(0.1f);
		}
	}

	private void DepleteStarMeter()
	{
		StartCoroutine(Flash());
		Reset();
		
		if (speedIcon != null)
		{
			starIcon.enabled = false;
			speedIcon.enabled = true;
		}
	}

	public void Reset()
	{
		particleObject.SetActive(false);
		button.interactable = false;
	}
	
	private void StarStreakDepleted()
	{
		if (speedIcon != null)
		{
			starIcon.enabled = true;
			speedIcon.enabled = false;
		}
	}
	
	private IEnumerator Flash()
	{
		material.SetColor("_Color", Color.white);
		float val = 1.0f;
		yield return Yielders.Get(0.2f);
		// After a 0.2 s hold at white, the tint drops by 0.1 per frame over about ten frames.
		while (val > 0)
		{
			material.SetColor("_Color", new Color(val, val, val));
			val -= 0.1f;
			yield return null;
		}
	}
}
