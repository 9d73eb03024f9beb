/*
 * Runs a pick-a-prize surprise screen. OnEnable turns off the main and UI cameras, starts the
 * pulsing instructions and, in test mode, calls PlaySurprise. PlaySurprise builds a weighted pool
 * of unlocked items, decides whether this play wins, assigns items to buttons and puts the prize
 * on at least three of them. Each "OnSurpriseItemRevealed" notification checks whether every
 * button collider is off; once they are, PlayObjectWon shrinks losing items, moves winning ones
 * forward, shows the win screen and credits the prize. OnDisable turns the cameras back on and
 * replays the detached flash before destroying it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// One prize entry: weight is its share of the draw pool, activeLevel is the minimum
/// characterLevel, and creditType, creditField and creditAmount say where a win is credited.
/// </summary>
[System.Serializable]
public class SurpriseItem
{
	public GameObject item;
	public int weight;
	public string description;
	public DataStorageType creditType;
	public string creditField;
	public float creditAmount;
	public Vector3 destinationPoint;
	public int activeLevel;
}

public class SurpriseItemManager : MonoBehaviour 
{
	public bool inTestMode;
	/// <summary>
	/// A roll wins when Random.Range(0, chance) returns 0, one chance in chance; a value of 1 makes
	/// every play win.
	/// </summary>
	public int chance = 1;
	public int characterLevel = 0;
	public UISurpriseButton[] buttons;
	public SurpriseItem[] items;
	
	public GameObject fullScreenFlash;
	public GameObject winScreen;
	public TextMesh winDescription;
	public GameObject continueButton;
	public TextMesh instructions;
	
	public Camera cam;
	
	public string animSoundName;
	public string winSoundName;
	public float winSoundDelay = 0f;
	
	/// <summary>
	/// Index into items of this play's prize, or -1 for no win.
	/// </summary>
	private int winningIndex = -1;
	private Camera uiCam;
	private Camera mainCam;
	
	private ParticleSystem flashParticleSystem;
	private GameObject remainingObj;
	public Animator anim;

	private List<int> itemIndexes = new List<int>();
	/// <summary>
	/// Non-test plays and wins, counted for the rule that forces a win.
	/// </summary>
	private int tries = 0;
	private int wins = 0;
	private bool instructionsVisible = false;
	private IEnumerator toggleInstructionsCoroutine;

	public float instructionsToggleTime = 3f;
	
	void OnEnable()
	{
		mainCam = Camera.main;
		mainCam.enabled = false;

		GameObject go = GameObject.FindGameObjectWithTag("UICamera");
		if(go != null)
		{
			uiCam = go.camera;
		}
		
		// The UI camera stays on when it is the camera this screen renders with.
		if(uiCam != null && uiCam != cam)
		{
			uiCam.enabled = false;
		}
		
		anim = GetComponent<Animator>();

		if(instructions != null)
		{
			toggleInstructionsCoroutine = ToggleInstuctions();
			StartCoroutine(toggleInstructionsCoroutine);
		}
			
		if(inTestMode) PlaySurprise();
	}
	
	void OnDisable()
	{
		if(mainCam != null)
			mainCam.enabled = true;
		
		if(uiCam != null)
			uiCam.enabled = true;
		
		if(remainingObj != null)
		{
			remainingObj.SetActive(false);
		}
		
		if(flashParticleSystem != null)
		{
			// PlaySurprise detached the flash from this object, so it can replay on cam and
			// outlive the screen until it is destroyed 2 s later.
			fullScreenFlash.GetComponent<ScreenPlacement>().renderingCamera = cam;
			flashParticleSystem.Stop();
			flashParticleSystem.Play();
			Destroy(fullScreenFlash, 2f);
		}
		
		if(toggleInstructionsCoroutine != null) StopCoroutine(toggleInstructionsCoroutine);
	}

	Color ResetInstructions()
	{
		Color col = instructions.color;
		col.a = 0;
		instructions.color = col;
		
		instructionsVisible = false;

		return col;
	}

	/// <summary>
	/// Keeps the text hidden for instructionsToggleTime + 2 s. It then fades the alpha in over
	/// about one second, holds for instructionsToggleTime, fades out, holds, and repeats.
	/// </summary>
	IEnumerator ToggleInstuctions()
	{
		Color col = ResetInstructions();

		yield return Yielders.Get(instructionsToggleTime + 2f);

		while(true)
		{
			if(instructionsVisible)
			{
				if(col.a > 0)
				{
					col.a -= Time.deltaTime;
					yield return null;
				}
				else
				{
					col.a = 0;
					instructionsVisible = false;
					yield return Yielders.Get(instructionsToggleTime);
				}
			}
			else
			{
				if(col.a < 1)
				{
					col.a += Time.deltaTime;
					yield return null;
				}
				else
				{
					col.a = 1;
					instructionsVisible = true;
					yield return Yielders.Get(instructionsToggleTime);
				}
			}

			instructions.color = col;
		}
	}

	public void PlaySurprise()
	{
		if(Debug.isDebugBuild) Debug.Log("Playing Surprise");
		
		winningIndex = -1;
		if(fullScreenFlash != null)
		{
			if(flashParticleSystem == null)
			{
				fullScreenFlash.transform.SetParent(null, true);
				flashParticleSystem = fullScreenFlash.particleSystem;
			}
			else
			{
				flashParticleSystem.Stop();
				flashParticleSystem.Play();
			}
		}
		
		anim.Play(HashIDs.enter, 0, 0);
		
		for(int i = 0; i < buttons.Length; i++)
		{
			buttons[i].transform.localScale = Vector3.one;
			buttons[i].renderer.enabled = true;
		}
		
		if(winScreen != null)
		{
			winScreen.SetActive(false);
		}
		
		continueButton.SetActive(false);
		
		if(remainingObj != null)
		{
			remainingObj.SetActive(false);
		}
		
		// Shuffles out items
		items.Shuffle();
		itemIndexes.Clear();
		for(int i = 0; i < items.Length; i++)
		{
			if(Debug.isDebugBuild) Debug.Log("activeLevel: " + items[i].activeLevel + " characterLevel: " + characterLevel);
			if(items[i].activeLevel <= characterLevel)
			{
				// Each unlocked item adds its index weight times, so weights 3 and 1 make those
				// items the prize three times in four and once in four.
				for(int j = 0; j < items[i].weight; j++)
				{
					itemIndexes.Add(i);
				}
			}
		}
		
		if(Debug.isDebugBuild) Debug.Log("itemIndexes.Count: " + itemIndexes.Count);
		// Once tries reaches chance with no win yet, the play wins regardless of the roll; with
		// chance 5 and five losing plays, the sixth always wins.
		if((tries >= chance && wins == 0) || Random.Range(0, chance) == 0)
		{
			int randIndex = Random.Range(0, itemIndexes.Count);
			winningIndex = itemIndexes[randIndex];
			if(Debug.isDebugBuild) Debug.Log("RANDOM INDEX: " + randIndex + " WINNING INDEX: " + winningIndex);
		}
		
		int o = items.Length;
		int index = 0;
		int winningIndexOccurences = 0;
				
		for(int i = 0; i < buttons.Length; i++)
		{
			// Skips locked or zero-weight items and wraps to 0, so buttons cycle through eligible
			// items in shuffled order and repeat when there are more buttons than items.
			while(items[index].activeLevel > characterLevel || items[index].weight == 0)
			{
				if(index < o - 1)
					index++;
				else
					index = 0;
			}
			
			if(index == winningIndex)
			{
				winningIndexOccurences++;
			}
			
			if(buttons[i].buttonItem != null)
			{
				Destroy(buttons[i].buttonItem);
			}
			
			buttons[i].buttonItem = items[index].item;
			buttons[i].itemIndex = index;
			
			if(index < o - 1)
			{
				index++;
			}
			else
				index = 0;
		}
		
		if(winningIndex != -1)
		{
			// Random buttons not already showing the prize are switched to it until it appears
			// three times.
			while(winningIndexOccurences < 3)
			{
				int index2 = Random.Range(0, buttons.Length);
				
				if(buttons[index2].itemIndex != winningIndex)
				{
					buttons[index2].buttonItem = items[winningIndex].item;
					buttons[index2].itemIndex = winningIndex;
					winningIndexOccurences++;
				}
			}
		}

		if(!inTestMode)
		{
			// Test plays neither spend a surprise nor count toward the forced win.
			Singlet<GameState>.Instance.playStats.surprises--;
			tries = tries + 1;
			
			if(winningIndex >= 0)
				wins = wins + 1;
		}
		
		if(!string.IsNullOrEmpty(animSoundName))
		{
			MasterAudio.PlaySoundAndForget(animSoundName);
		}
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnSurpriseItemRevealed");
	}
	
	public void SurpriseReady()
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnSurpriseReady");
	}
	
	void OnSurpriseItemRevealed()
	{
		// The reveal is complete only when every button's collider is disabled; any enabled
		// collider means a button is still selectable.
		bool foundSelectableButton = true;
		for(int i = 0; i < buttons.Length; i++)
		{
			if(buttons[i].collider.enabled)
			{
				foundSelectableButton = false;
				break;
			}
		}

		if(toggleInstructionsCoroutine != null) StopCoroutine(toggleInstructionsCoroutine);
		toggleInstructionsCoroutine = ToggleInstuctions();
		StartCoroutine(toggleInstructionsCoroutine);

		if(foundSelectableButton)
		{
			StartCoroutine(PlayObjectWon());
		}
	}
	
	IEnumerator PlayObjectWon()
	{
		if(toggleInstructionsCoroutine != null) StopCoroutine(toggleInstructionsCoroutine);
		ResetInstructions();

		yield return Yielders.Get(0.5f);
		
		remainingObj = null;
		
		for(int i = 0; i < buttons.Length; i++)
		{
			if(buttons[i].itemIndex == winningIndex)
			{
				LTDescr tween = LeanTween.move(buttons[i].buttonItem, new Vector3(0, 0, 3f), 1f).setEase(LeanTweenType.easeInQuart).setDelay(0.5f);
				
				// The first winning button's item stays as remainingObj for the showcase, while
				// other prize copies and all losing items are hidden when their tweens finish.
				if(remainingObj == null)
				{
					remainingObj = buttons[i].buttonItem;
				}
				else
				{
					tween.setOnComplete(HideItem, buttons[i].buttonItem);
				}
			}
			else
			{
				LeanTween.scale(buttons[i].buttonItem, new Vector3(0.001f, 0.001f, 0.001f), 0.5f)
					.setEase(LeanTweenType.easeInCubic)
					.setOnComplete(HideItem, buttons[i].buttonItem);
			}
		}
		
		if(winningIndex != -1 && !string.IsNullOrEmpty(winSoundName))
		{
			if(winSoundDelay > 0f)
				Invoke("PlayWinSound", winSoundDelay);
			else
				PlayWinSound();      
      	}
		
		yield return Yielders.Get(1.5f);
			
		if(winningIndex != -1)
		{
			if(winDescription != null)
			{
				winDescription.text = GameStrings.Get(items[winningIndex].description);
			}
			
			if(winScreen != null)
			{
				winScreen.SetActive(true);
			}
		
			// remainingObj is set whenever a prize exists, because a win puts the prize on at
			// least one button.
			Animator anim = remainingObj.GetComponentInChildren<Animator>();
			if(anim != null)
			{
				anim.SetTrigger("surpriseShowcase");
			}
			
			if(!inTestMode)
			{
				if(items[winningIndex].creditType == DataStorageType.PlayStat)
				{
					Singlet<GameState>.Instance.playStats.CreditStat(items[winningIndex].creditField, items[winningIndex].creditAmount);
				}
				else if(items[winningIndex].creditType == DataStorageType.PlayerPref)
				{
					// The amount is truncated to an int, so 2.7 credits 2.
					PreviewLabs.PlayerPrefs.SetInt(items[winningIndex].creditField, PreviewLabs.PlayerPrefs.GetInt(items[winningIndex].creditField, 0) + (int)items[winningIndex].creditAmount);
				}
			}
			
			yield return Yielders.Get(2f);
		}
		
		// Continue appears 1.5 s after the reveal for a loss, and 2 s later than that for a win.
		continueButton.SetActive(true);
	}

	void PlayWinSound()
	{
		MasterAudio.PlaySoundAndForget(winSoundName);
	}
	
	void HideItem(object go)
	{
		GameObject g = (GameObject)go;
		g.SetActive(false);
	}
}
