using System;
using UnityEngine;
using UnityEngine.UI;

public class CharacterReviveDisplay : MonoBehaviour 
{
	public Text text;

	GameObject fxGo;
	/// <summary>
	/// Last shown revive count, used to skip effects when a purchase didn't change it.
	/// </summary>
	int currentValue = 0;
	
	void Awake () 
	{
		if(text == null)
		{
			text = GetComponent<Text>();
		}
		// Shows the count at once; observers are added afterwards, so notifications posted earlier
		// are not seen.
		UpdateDisplay();
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRevivesPurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnStarsPurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBundlePurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnUnlockCharacterComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "UpdatePlayerRevives");
	}
	
	void OnEnable()
	{
		UpdateDisplay();
	}

	void OnDisable () 
	{
		// The splash effect is removed when the display hides so it doesn't stay on screen.
		if(fxGo != null)
		{
			UnityEngine.Object.Destroy(fxGo);
		}
	}

	void OnRevivesPurchaseComplete()
	{
		// check to see if we have enough for a new display (not just star replace)
		if(currentValue != Singlet<GameState>.Instance.playerRevives)
		{
			// The half-second delay runs on scaled time, so it stalls while the game is paused at
			// a time scale of zero.
			Invoke("UpdateWithFx", 0.5f);
		}
	}

	void OnBundlePurchaseComplete()
	{
		// check to see if we have enough for a new display (not just star replace)
		if(currentValue != Singlet<GameState>.Instance.playerRevives)
		{
			Invoke("UpdateWithFx", 0.5f);
		}
	}
	
	void OnStarsPurchaseComplete()
	{
		// check to see if we have enough for a new display (not just star replace)
		if(currentValue != Singlet<GameState>.Instance.playerRevives)
		{
			Invoke("UpdateWithFx", 0.5f);
		}
	}
	
	void OnRespawn()
	{
		UpdateDisplay();
	}
	
	public void UpdateDisplay()
	{
		currentValue = Singlet<GameState>.Instance.playerRevives;
		if(text != null)
		{
			text.text = currentValue.ToString();
		}
	}
	
	public void UpdateWithFx()
	{
		Transform thisTransform = transform;
		// fxGo holds only the latest splash; an earlier one still alive is no longer tracked for
		// OnDisable.
		fxGo = (GameObject)Instantiate(Resources.Load("FX/starSplashFX"), thisTransform.position, thisTransform.rotation);
		if(fxGo != null)
		{
			// Layer 5 is Unity's built-in UI layer, so UI cameras render the effect.
			fxGo.layer = 5;
		}
		UpdateDisplay();
	}

	void UpdatePlayerRevives()
	{
		if(currentValue != Singlet<GameState>.Instance.playerRevives)
		{
			// Runs at once with no delay, unlike the purchase handlers.
			UpdateWithFx();
		}
	}

	void OnUnlockCharacterComplete()
	{
		// check to see if we have enough for a new display (not just star replace)
		if(currentValue != Singlet<GameState>.Instance.playerRevives)
		{
			Invoke("UpdateWithFx", 0.5f);
		}
	}
}
