/*
 * Turns TouchScript tap and swipe gestures and the Escape key into NotificationCenter messages for
 * the rest of the game. Awake sizes the object's BoxCollider from the UI camera, finds the
 * player's CharacterMotor, resolves the gestures and registers for OnLevelEnd before posting
 * GameInputInited. OnEnable and OnDisable then attach and detach the gesture handlers. Taps post
 * OnTap with screen coordinates and swipes post one of four direction messages. OnLevelEnd
 * disables the component, which detaches the handlers and stops Update.
 */
using System;
using System.Collections;
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Hit;

public class GameInputHandler : MonoBehaviour
{
	public SwipeGesture swipeGesture;
	public TapGesture tapGesture;
	private CharacterMotor playerMotor;

	private Hashtable posibleFlickDirection = new Hashtable();
	private Hashtable tapCoords = new Hashtable();
		
	void Awake()
	{
		BoxCollider boxCol = GetComponent<BoxCollider>();
		Camera uiCam = GameObject.FindGameObjectWithTag("UICamera").camera;
		if (boxCol != null && uiCam != null)
		{
			// Only x and y come from the UI camera; the collider keeps its own depth.
			boxCol.size = new Vector3(ScreenSpace.GetWorldWidth(uiCam), ScreenSpace.GetWorldHeight(uiCam), boxCol.size.z);
		}
		
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
		{
			playerMotor = player.GetComponent<CharacterMotor>();
		}
		
		if (swipeGesture == null)
			swipeGesture = GetComponent<SwipeGesture>();
		
		if (tapGesture == null)
			tapGesture = GetComponent<TapGesture>();
			
		posibleFlickDirection.Add("swipes", null);
		
		// Seeded with doubles; after the first tap HandleTapped stores floats, so readers see a
		// different boxed type before and after.
		tapCoords.Add("x", 0d);
		tapCoords.Add("y", 0d);
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelEnd");
		
		NotificationCenter.DefaultCenter.PostNotification(this, "GameInputInited");
	}

	private void OnEnable()
	{
		// Runs after Awake, which fills in any gesture not set in the inspector.
		swipeGesture.Swiped += HandleFlicked;
		tapGesture.Tapped += HandleTapped;
	}

	private void OnDisable()
	{
		if (swipeGesture != null)
			swipeGesture.Swiped -= HandleFlicked;
		if (tapGesture != null)
			tapGesture.Tapped -= HandleTapped;
	}

      
	private void HandleTapped(object sender, EventArgs e)
	{
		Vector2 coords = ((TapGesture)sender).ScreenPosition;
		// The same Hashtable is reused for every tap, so an observer holding on to it sees the
		// next tap's values.
		tapCoords["x"] = coords.x;
		tapCoords["y"] = coords.y;
		NotificationCenter.DefaultCenter.PostNotification(this, "OnTap", tapCoords);
	}
    
	private void HandleFlicked(object sender, EventArgs e)
	{
		SwipeGesture gesture = (SwipeGesture)sender;
		Vector2 amountVector = gesture.ScreenSwipeVector;
		
		Hashtable flickDir = new Hashtable(1);
		
		// The dominant axis picks the posted message, and the sign of the other axis fills
		// "swipes". Example: (-5, 2) has |x| > |y|, so it posts OnSwipeLeft with swipes = Up. A
		// tie such as (3, 3) takes the vertical branch and posts OnSwipeUp with swipes = Right.
		if (Mathf.Abs(amountVector.x) > Mathf.Abs(amountVector.y))
		{
			if(amountVector.y < 0)
			{
				flickDir["swipes"] = FlickDirection.Down;
			}
			else
			{
				flickDir["swipes"] = FlickDirection.Up;
			}
			
			if (amountVector.x < 0)
			{
				NotificationCenter.DefaultCenter.PostNotification(this, "OnSwipeLeft", flickDir);
			}
			else
			{
				NotificationCenter.DefaultCenter.PostNotification(this, "OnSwipeRight", flickDir);
			}
		}
		else
		{
			if(amountVector.x < 0)
			{
				flickDir["swipes"] = FlickDirection.Left;
			}
			else
			{
				flickDir["swipes"] = FlickDirection.Right;
			}
			
			if (amountVector.y < 0)
			{
				NotificationCenter.DefaultCenter.PostNotification(this, "OnSwipeDown", flickDir);
			}
			else
			{
				NotificationCenter.DefaultCenter.PostNotification(this, "OnSwipeUp", flickDir);
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape resumes through a countdown when paused. Otherwise it pauses, but only once
			// the game has started and the player is not dead.
			if(Singlet<GameState>.Instance.IsGamePaused())
			{
				NotificationCenter.DefaultCenter.PostNotification(this, "StartUnPauseCountdown");
			}
			else if(Singlet<GameState>.Instance.gameStarted && !playerMotor.state.dead)
			{
				NotificationCenter.DefaultCenter.PostNotification(this, "PauseGame");
			}
		}
		if(Input.GetKeyDown(KeyCode.Menu))
		{
            return;
		}
	}
	
	private void OnLevelEnd()
	{
		// Setting enabled to false triggers OnDisable, which unhooks both gesture handlers.
		enabled = false;
	}
	
	[Flags]
	public enum FlickDirection
	{
		Left = 1,
		Right = 2,
		Horizontal = Left | Right,
		Up = 4,
		Down = 16,
		Vertical = Up | Down,
		All = Left | Right | Up | Down
		
	}
}
