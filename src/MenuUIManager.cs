/*
 * Runs the main menu scene. Start reads the game state, saved prefs and game parameters to decide
 * which buttons show and whether the daily prize appears. It also schedules at most one prompt
 * (rate, revive or upgrade suggestion) two seconds later. The window open and close methods swap a
 * window with the main menu, toggle the touch input object, store lastGameFlowAction in prefs,
 * time an analytics event and raise OnWindowOpened or OnWindowClosed with the window name. Escape
 * closes the first open window of shop, friends and help, in that order, or else asks to quit.
 * Delayed work goes through Invoke, so CancelInvoke in StartLevel and OnDisable drops any pending
 * prompt or intro unlock.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MenuUIManager : Singlet <MenuUIManager>
{
	// buttons on startup
	public GameObject mainMenu;
	/// <summary>
	/// Shown together with buyButtons from level 2 on; Start hides all of them below that.
	/// </summary>
	public GameObject shopButton;

	// windows
	public GameObject shopWindow;
	public GameObject friendsButton;
	public GameObject friendsWindow;
	public GameObject helpButton;
	public GameObject helpWindow;
	public GameObject characterLevelButton;
	public GameObject characterLevelWindow;
	public GameObject objectivesWindow;
	public GameObject[] buyButtons;
	public GameObject dailyPrize;
	public GameObject characterBubble;
	
	// camera masking
	public UICameraMask cameraMask;

	public Sprite ratePopupSprite;
	public Sprite suggestReviveSprite;
	public Sprite suggestUpgradeSprite;

	public GameObject loadingImage;

	public GameObject touchScript;

	public GameObject eventSystem;
	
	// dialog windows open flags
	private bool friendsActive;
	/// <summary>
	/// Copied from GameParameters in Start, then forced to false when the player has completed
	/// fewer than 2 levels, so isStoreActive reports the level gate too.
	/// </summary>
	private bool storeActive;
	
	//rate pop up
	private int ratePopUpLevel;
	
	// reference to the game state
	private GameState gameState;
	
	// last visited menu ( to get player back )
	private GameFlowAction toMenuFrom;

	/// <summary>
	/// Called with "shop", "help", "friends", "characterLevel" and, for OnWindowClosed,
	/// "objectives"; both are checked for null before each call.
	/// </summary>
	public Action<string> OnWindowOpened = null;
	public Action<string> OnWindowClosed = null;

	/// <summary>
	/// Stays true while the quit dialog is open, so repeated Escape presses don't open a second
	/// one; the dialog's close callback clears it.
	/// </summary>
	private bool escapeButtonPressed = false;

	public bool isStoreActive
	{
		get 
		{
			return storeActive;
		}
	}

	public bool isFriendsActive
	{
		get
		{
			return friendsActive;
		}
	}

	// Use this for initialization
	private void Start ()
	{
		// store local reference
		gameState = GameState.Instance;

		// Later methods null-check touchScript because the tag lookup can also find nothing.
		if( touchScript == null )
		{
			touchScript = GameObject.FindGameObjectWithTag("UserInputManager");
		}

		if( eventSystem == null )
		{
			eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem>().gameObject;
		}

		// Each mask handler removes itself on its first call, so only the first mask start and end
		// toggle touch.
		cameraMask.OnStart += MaskOnStartHandler;
		cameraMask.OnEnd += MaskOnEndHandler;

		// Creates default parameters when none exist, because every GameParameters.Instance read
		// below needs them.
		if( !GameParameters.hasInstance )
		{
			GameParameters.InitDefault();
		}

		friendsActive = GameParameters.Instance.menuFriendsActive;
		storeActive = GameParameters.Instance.menuStoreActive;

		// if we've not reached a level where friends open
		// turn the button off
		if( friendsActive && friendsButton != null )
		{
			// Friends unlock after level 1; exactly at level 1 the newFriends flag is set so the
			// button can mark them as new.
			if( gameState.highestCompletedLevelID >= 1 )
			{
				if( gameState.highestCompletedLevelID == 1 )
				{
					PlayerPrefs.SetInt("newFriends", 1);
				}
				friendsButton.SetActive(true);
			}
			else
			{
				friendsButton.SetActive(false);
			}
		}

		// if we've not reached a level where the store opens
		// turn the button off
		if( storeActive && shopButton != null )
		{
			// Exactly level 2 marks the store as new. Past level 2 the newItems count is bumped
			// only while levelingUp and when the new characterLevel matches an active upgrade's
			// unlock level. Below level 2 the store is hidden and disabled.
			if( gameState.highestCompletedLevelID == 2 )
			{
				PlayerPrefs.SetInt("newItems", 1);
				shopButton.SetActive(true);
				foreach( GameObject b in buyButtons )
				{
					b.SetActive(true);
				}
			}
			else if( gameState.highestCompletedLevelID > 2 )
			{
				SQLite db = gameState.OpenDB();
			
				// DISTINCT keeps each unlock level once, and the break adds at most 1 to newItems
				// per Start.
				Mono.Data.Sqlite.SqliteDataReader reader = db.ExecuteQuery("SELECT DISTINCT UpgradeCharacterLevel "+
				                                                          "FROM Upgrades WHERE UpgradeActive = 1");
				while( reader.Read() )
				{
					if( gameState.characterLevel == reader.GetInt32(0) && gameState.levelingUp )
					{
						PlayerPrefs.SetInt("newItems", PlayerPrefs.GetInt("newItems",0)+1);
						break;
					}
				}
				
				reader.Close();
				reader = null;
				
				shopButton.SetActive(true);
				foreach( GameObject b in buyButtons )
				{
					b.SetActive(true);
				}
			}
			else
			{
				shopButton.SetActive(false);
				storeActive = false;
				foreach( GameObject b in buyButtons )
				{
					b.SetActive(false);
				}
			}
		}

		// on start up we don't want any windows active even
		// if they might be left open ( for debugging )
		if( shopWindow != null )
		{
			shopWindow.SetActive(false);
		}

		if( helpWindow != null )
		{
			helpWindow.SetActive(false);
		}

		// if the player has already played, just show
		// the main menu immediately ( skip the animation )
		if( gameState.characterLevel > 1 )
		{
			mainMenu.SetActive(true);
		}
		
		// show daily prize ?
		if( dailyPrize != null )
		{
			// On the very first run IsDailyPrizePickedUp stores today and returns true, so the
			// prize stays hidden until a later day. While levelingUp it is left as is, and
			// LevelUpCharacterComplete shows it afterwards.
			if( !IsDailyPrizePickedUp())
			{
				if( !gameState.levelingUp )
				{
					dailyPrize.SetActive(true);
				}
			}
			else
			{
				dailyPrize.SetActive( false );
			}
		}
		
		// set rate popup level ( the level when to present player with
		// the rate the game popup
		ratePopUpLevel = PlayerPrefs.GetInt("ratePopUpLevel",0);
		
		// get last visited menu
		toMenuFrom = (GameFlowAction)PlayerPrefs.GetInt("toMenuFrom");
		
		if( Debug.isDebugBuild )
		{
			Debug.Log("SUGGEST REVIVES - levelingUp: " + gameState.levelingUp + 
			          " toMenuFrom: " + toMenuFrom + 
			          " player replays: " + gameState.playStats.replays + 
			          " suggest replays: " + GameParameters.Instance.suggestRevivesAfterReplays);
		}
		
		// if the rate the game level is 0, then it has not been
		// initialized.
		if( ratePopUpLevel == 0 )
		{
			// Only one branch of this chain runs, so a Start queues at most one of the rate,
			// revive and upgrade prompts, in that priority. A zero level is filled in here and not
			// shown until a later Start.
			QueueRatePopUpLevel();
		}
		// if a level is queued for rate popup and the player has reached it,
		// ask to rate the game
		else if( !gameState.levelingUp &&
		         gameState.highestCompletedLevelID >= ratePopUpLevel && 
		         gameState.highestCompletedLevelID != 0 && 
		         !PlayerPrefs.GetBool("ratedGame",false)
		         )
		{
			// Needs a completed level at or past the queued one, not level 0, no level-up in
			// progress and no earlier rating.
			Invoke("RateTheGame", 2f);
		}
		//suggest reviving
		else if( !gameState.levelingUp && 
		         toMenuFrom != GameFlowAction.None &&
		         gameState.playStats.replays >= GameParameters.Instance.suggestRevivesAfterReplays &&
		         gameState.playerRevives == 0 )
		{
			// Only when returning from another flow, after enough replays and with no revives
			// left.
			Invoke("SuggestRevives", 2f);
		}

		// suggest an upgrade if there's an upgrade the user can afford
		else if( !gameState.levelingUp && GameParameters.Instance.suggestUpgradeSkipCount > 0 )
		{
			SQLite db = gameState.OpenDB();
			
			// BETWEEN is inclusive: with 50 stars, an unbought active upgrade priced 50 counts.
			int upgradesCount = db.ExecuteScalar("SELECT COUNT(*) FROM Upgrades WHERE UpgradeActive = 1 " +
			                                     "AND Upgraded = 0 AND UpgradePrice BETWEEN 0 AND "+gameState.gameStats.stars+";");
			if( upgradesCount > 0 )
			{
				Invoke ("SuggestUpgrades", 2f);
			}
		}
		
		// add local observers
		NotificationCenter.DefaultCenter.AddObserver(this,"StartLevel");
		// The registered names, like StartLevel above, each match a handler method of this class.
		NotificationCenter.DefaultCenter.AddObserver(this,"UnPauseGame");
		NotificationCenter.DefaultCenter.AddObserver(this,"PauseGame");
		NotificationCenter.DefaultCenter.AddObserver(this,"LevelUpCharacter");
		NotificationCenter.DefaultCenter.AddObserver(this,"LevelUpCharacterComplete");
		NotificationCenter.DefaultCenter.AddObserver(this,"TransactionCancelled");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRevivesPurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this,"OnBundlePurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this,"OnStarsPurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this,"OnDoublerPurchaseComplete");

		// initialize ads and cache rewarded video
		CacheVideoAds();

		// Removing first keeps a single subscription if Start runs again on this instance.
		Singlet<LevelMap>.Instance.OnInit -= OnLevelMapInit;
		Singlet<LevelMap>.Instance.OnInit += OnLevelMapInit;

		//pregenerate text at the start of the game
		if( toMenuFrom == GameFlowAction.None )
		{
			// On a fresh start, every localized label's text is pushed into its font texture at
			// the label's size and style before the label is drawn.
			LocalizedString[] locStrings = FindObjectsOfType<LocalizedString>();
			for( int i = 0; i < locStrings.Length; i++ )
			{
				if( locStrings[i] != null && !string.IsNullOrEmpty(locStrings[i].key) )
				{
					Text text = locStrings[i].GetComponent<Text>();
					string textValue = GameStrings.Get(locStrings[i].key);
					
					if( text != null )
					{
						// Falls back to the label's current text when the key has no localized
						// value.
						if( string.IsNullOrEmpty(textValue) )
						{
							textValue = text.text;
						}

						if( Debug.isDebugBuild )
						{
							Debug.Log( locStrings[i].gameObject.name + " " + locStrings[i].fontGroup );
						}

						LanguageFont lf = GameFonts.Instance.Get(locStrings[i].fontGroup, null);
						if( lf != null && lf.font != null )
						{
							lf.font.RequestCharactersInTexture( textValue, text.fontSize , text.fontStyle );
						}
					}
				}
			}
		}
	}

	void Update()
	{
		// The DialogWindowManager check leaves Escape handling to an open dialog.
		if( !escapeButtonPressed && Input.GetKeyDown(KeyCode.Escape) && !DialogWindowManager.isDialogWindowOpen )
		{
			escapeButtonPressed = true;

			if( shopWindow != null && shopWindow.activeSelf )
			{
				CloseShop();
				escapeButtonPressed = false;
			}
			else if( friendsWindow != null && friendsWindow.activeSelf )
			{
				CloseFriends();
				escapeButtonPressed = false;
			}
			else if( helpWindow != null && helpWindow.activeSelf )
			{
				CloseHelp();
				escapeButtonPressed = false;
			}
			else
			{
				Dictionary<DialogWindowResult, string> buttons = new Dictionary<DialogWindowResult, string>();
				buttons.Add(DialogWindowResult.OK, GameStrings.Get("EXIT"));
				buttons.Add(DialogWindowResult.CANCEL, GameStrings.Get("CANCEL"));
				DialogWindow window = DialogWindowManager.Open( GameStrings.Get("EXITTEXT"), buttons, null, true, null );
				// Only OK or YES quits. Any other result just re-arms Escape.
				window.OnDialogClose += delegate(DialogWindowResult result) {
					escapeButtonPressed = false;

					if( result == DialogWindowResult.OK || result == DialogWindowResult.YES )
					{
						Application.Quit();
					}
				};
			}
		}
	}

	void OnDisable()
	{
		// CancelInvoke stops every pending Invoke on this component, including ActivateUI and the
		// delayed prompts.
		CancelInvoke();
	}

	void OnLevelMapInit()
	{
		// Unsubscribes first so this runs once per subscription.
		Singlet<LevelMap>.Instance.OnInit -= OnLevelMapInit;
		if( Debug.isDebugBuild )
		{
			Debug.Log("Disabling Ping and UI elements");
		}

		// Only on a fresh start before the intro has been played: level buttons, bubble, help,
		// touch input and character level button stay off for 12 seconds, then ActivateUI restores
		// them.
		if( toMenuFrom == GameFlowAction.None && !PlayerPrefs.GetBool("introPlayed", false) )
		{
			//disable Ping
			if( Debug.isDebugBuild )
			{
				Debug.Log("Disable Ping");
			}
			Singlet<LevelMap>.Instance.DisableLevelButtons();
			if( Debug.isDebugBuild )
			{
				Debug.Log("Disable Character Bubble");
			}
			if( characterBubble != null )
			{
				characterBubble.SetActive(false);
			}
			if( Debug.isDebugBuild )
			{
				Debug.Log("Disable Help Button");
			}
			if( helpButton != null )
			{
				helpButton.SetActive(false);
			}
			if( Debug.isDebugBuild )
			{
				Debug.Log("Disable touch script");
			}
			if( touchScript != null )
			{
				touchScript.SetActive(false);
			}
			if( Debug.isDebugBuild )
			{
				Debug.Log("Disable Character Level Button");
			}
			if( characterLevelButton != null )
			{
				characterLevelButton.SetActive(false);
			}
			Invoke("ActivateUI", 12f);
		}
	}

	void CacheVideoAds()
	{
		// Ads are set up only after the first level is completed, and only when the revive ad
		// count is positive.
		if( gameState.highestCompletedLevelID > 0 )
		{
			int maxRewardAdCount = 0;
			Dictionary<ChartboostSDK.CBLocation, int> intertitialLocationReplayCounter = new Dictionary<ChartboostSDK.CBLocation, int>();

			maxRewardAdCount = GameParameters.Instance.rewardAdsMaxReviveCount;

			intertitialLocationReplayCounter.Add( ChartboostSDK.CBLocation.MainMenu, GameParameters.Instance.menuIntertitialStartAfterLevel );
			intertitialLocationReplayCounter.Add( ChartboostSDK.CBLocation.LevelStart, GameParameters.Instance.replayIntertitialStartAfterLevel );

			if( maxRewardAdCount > 0 )
			{
				if( Debug.isDebugBuild )
				{
					Debug.Log("Cache Video ads");
				}
				
				// Unity Ads is initialized at most once per session, with a separate game id for
				// Android and for every other platform.
				if( UnityEngine.Advertisements.Advertisement.isSupported && !UnityEngine.Advertisements.Advertisement.isInitialized )
				{
					UnityEngine.Advertisements.Advertisement.debugLevel = UnityEngine.Advertisements.Advertisement.DebugLevel.ERROR;

					if(Application.platform == RuntimePlatform.Android)
					{
						UnityEngine.Advertisements.Advertisement.Initialize("YOUR_UNITY_ADS_ANDROID_GAME_ID", false);
					}
					else
					{
						UnityEngine.Advertisements.Advertisement.Initialize("YOUR_UNITY_ADS_IOS_GAME_ID", false);
					}
				}
				
				// A Chartboost rewarded video is cached only when none is ready at the default
				// location.
				if( !ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default))
				{
					ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
				}
			} 
		}
	}

	void ActivateUI()
	{
		Singlet<LevelMap>.Instance.EnableLevelButtons();
		if( characterBubble != null )
		{
			characterBubble.SetActive(true);
		}
		if( helpButton != null )
		{
			helpButton.SetActive(true);
		}
		if( touchScript != null )
		{
			touchScript.SetActive(true);
		}
		if( characterLevelButton != null )
		{
			characterLevelButton.SetActive(true);
		}

		// Once stored, OnLevelMapInit no longer hides the UI on later launches.
		PlayerPrefs.SetBool("introPlayed", true);
	}

	void UnlockCharacter( int characterID )
	{
		SQLite db = gameState.OpenDB();
		// The id goes into the SQL text directly. The connection is closed right after.
		db.ExecuteNonQuery("UPDATE Characters SET CharacterActive = 1 WHERE CharacterID = "+characterID);
		db.CloseSqlConnection();
		db = null;
	}

	void HandleTextureRebuilt(Font font)
	{
		// Every Text drawn with the given font is told its glyph texture changed, so labels
		// refresh after the font's atlas is rebuilt.
		Text[] newUIlabel = FindObjectsOfType<Text>();
		for(int i=0; i < newUIlabel.Length; i++)
		{
			if( newUIlabel[i].font == font )
			{
				newUIlabel[i].FontTextureChanged();
			}
		}
	}
	
	public void PauseGame()
	{
		// Target volume 0 with zero fade time silences the playlist at once.
		MasterAudio.FadePlaylistToVolume(0f, 0f);
	}
	
	public void UnPauseGame()
	{
		// Snaps to silence first, so the 2-second fade up to full volume always starts from 0.
		MasterAudio.FadePlaylistToVolume(0f, 0f);
		MasterAudio.FadePlaylistToVolume(1f, 2f);
	}

	public void OpenShop()
	{
		if( shopWindow != null )
		{
			// Needs dailyPrize assigned, because StopDailyPrizeCreditAnim reads its component
			// without a null check.
			StopDailyPrizeCreditAnim();

			Singlet<ScreenCapture>.Instance.ShowCapture( shopWindow );
			shopWindow.SetActive( true );

			// The shop keeps the main menu active and hides only its EverythingElse child. Turning
			// mainMenu off and on again makes its components run OnDisable and OnEnable.
			mainMenu.transform.Find("EverythingElse").gameObject.SetActive(false);
			mainMenu.SetActive(false);
			mainMenu.SetActive(true);

			// Opening the shop clears the new-items count set in Start.
			PlayerPrefs.SetInt("newItems",0);

			PlayerPrefs.SetInt("lastGameFlowAction", (int)GameFlowAction.GameStore);
			// The timed event started here is ended in CloseShop.
			NerdFlurry.Instance.LogEvent( "Enter_Store", true );
			if( OnWindowOpened != null )
			{
				OnWindowOpened( "shop" );
			}
		}
	}

	public void OpenShopToBookmark( string bookmark )
	{
		// Unlike OpenShop, this does nothing until the menu character has spawned.
		if( !Singlet<MenuCharacterManager>.Instance.characterSpawned )
		{
			return;
		}

		OpenShop();
		Singlet<StoreMenu>.Instance.GoToBookmark(bookmark);
	}

	/// <summary>
	/// Opens the shop at its first product. Product rows are bookmarked by ItemID, so the ids go
	/// in shop order and the store scrolls to the first one it lists.
	/// </summary>
	public void OpenShopToProducts()
	{
		List<string> ids = new List<string>();
		Mono.Data.Sqlite.SqliteDataReader reader = gameState.OpenDB().ExecuteQuery("SELECT ItemID FROM Products ORDER BY ItemOrder");
		while( reader.Read() )
		{
			ids.Add( reader.GetInt32(0).ToString() );
		}
		reader.Close();

		// All ids are joined into one bookmark string: rows with ItemID 3 and 7 give "3,7".
		OpenShopToBookmark( string.Join( ",", ids.ToArray() ) );
	}

	/// <summary>
	/// Closes the level objectives window if one is assigned and showing.
	/// </summary>
	public void CloseObjectives()
	{
		if( objectivesWindow != null && objectivesWindow.activeSelf )
		{
			objectivesWindow.SetActive( false );
			if( OnWindowClosed != null )
			{
				OnWindowClosed( "objectives" );
			}
		}
	}

	public void OpenHelp()
	{
		if( !Singlet<MenuCharacterManager>.Instance.characterSpawned )
		{
			return;
		}

		if( helpWindow != null )
		{
			StopDailyPrizeCreditAnim();

			Singlet<ScreenCapture>.Instance.ShowCapture( helpWindow );
			// Help replaces the whole main menu and turns off touch input until CloseHelp.
			mainMenu.SetActive( false );
			helpWindow.SetActive( true );
			
			if( touchScript != null )
			{
				touchScript.SetActive(false);
			}
			PlayerPrefs.SetInt("lastGameFlowAction", (int)GameFlowAction.GameMenu_Help);
			NerdFlurry.Instance.LogEvent( "Enter_Help", true );
			if( OnWindowOpened != null )
			{
				OnWindowOpened( "help" );
			}
		}
	}

	public void OpenFriends()
	{
		if( friendsWindow != null )
		{
			StopDailyPrizeCreditAnim();

			Singlet<ScreenCapture>.Instance.ShowCapture( friendsWindow );
			friendsWindow.SetActive( true );
			mainMenu.SetActive( false );
			
			if( touchScript != null )
			{
				touchScript.SetActive(false);
			}
			// Opening friends clears the newFriends flag set in Start.
			PlayerPrefs.SetInt("newFriends",0);
			PlayerPrefs.SetInt("lastGameFlowAction", (int)GameFlowAction.GameMenu_Friends);
			NerdFlurry.Instance.LogEvent("Enter_Friends",true);
			if( OnWindowOpened != null )
			{
				OnWindowOpened( "friends" );
			}
		}
	}

	public void CloseShop()
	{
		if( shopWindow != null )
		{
			Singlet<ScreenCapture>.Instance.HideCapture(shopWindow);
			shopWindow.SetActive( false );

			// Restores the child that OpenShop hid; mainMenu itself was never turned off.
			mainMenu.transform.Find("EverythingElse").gameObject.SetActive(true);

			PlayerPrefs.SetInt("lastGameFlowAction", (int)GameFlowAction.GameStoreClosed);
			NerdFlurry.Instance.EndTimedEvent( "Enter_Store" );
			if( OnWindowClosed != null )
			{
				OnWindowClosed( "shop" );
			}
		}
	}

	public void CloseHelp()
	{
		if( helpWindow != null )
		{
			helpWindow.SetActive( false );
		}
		
		// Runs even when helpWindow is null, so the menu and touch input always come back.
		mainMenu.SetActive(true);
		Singlet<ScreenCapture>.Instance.HideCapture(helpWindow);
		if( touchScript != null )
		{
			touchScript.SetActive(true);
		}
		PlayerPrefs.SetInt("lastGameFlowAction", (int)GameFlowAction.GameMenu_HelpClosed);
		NerdFlurry.Instance.EndTimedEvent("Enter_Help");
		if( OnWindowClosed != null )
		{
			OnWindowClosed( "help" );
		}
	}

	public void CloseFriends()
	{
		if( friendsWindow != null )
		{
			friendsWindow.SetActive( false );
			mainMenu.SetActive( true );

			Singlet<ScreenCapture>.Instance.HideCapture( friendsWindow );

			if( touchScript != null )
			{
				touchScript.SetActive(true);
			}
			
			PlayerPrefs.SetInt("lastGameFlowAction", (int)GameFlowAction.GameMenu_FriendsClosed);
			NerdFlurry.Instance.EndTimedEvent("Enter_Friends");
			if( OnWindowClosed != null )
			{
				OnWindowClosed( "friends" );
			}
		}
	}

	public void OpenCharacterLevelWindow()
	{
		if( !Singlet<MenuCharacterManager>.Instance.characterSpawned )
		{
			return;
		}

		// Needs characterLevelWindow assigned, since it is used without a null check.
		characterLevelWindow.SetActive(true);
		mainMenu.SetActive(false);
		Singlet<ScreenCapture>.Instance.ShowCapture(characterLevelWindow);
		
		if( touchScript != null )
		{
			touchScript.SetActive(false);
		}
		PlayerPrefs.SetInt("lastGameFlowAction", (int)GameFlowAction.GameMenu_CharLevel);
		NerdFlurry.Instance.LogEvent("Enter_CharacterWindow",true);
		if( OnWindowOpened != null )
		{
			OnWindowOpened( "characterLevel" );
		}
	}
	
	public void CloseCharacterLevelWindow()
	{
		characterLevelWindow.SetActive(false);
		mainMenu.SetActive(true);
		Singlet<ScreenCapture>.Instance.HideCapture(characterLevelWindow);
		
		if( touchScript != null )
		{
			touchScript.SetActive(true);
		}
		PlayerPrefs.SetInt("lastGameFlowAction", (int)GameFlowAction.GameMenu_CharLevelClosed);
		NerdFlurry.Instance.EndTimedEvent("Enter_CharacterWindow");
		if( OnWindowClosed != null )
		{
			OnWindowClosed( "characterLevel" );
		}
	}

	public void StartLevel()
	{
		// Drops pending prompts and the intro unlock before the level loads.
		CancelInvoke();
		
		mainMenu.SetActive(false);
		LoadingScreen.Instance.DisableTouch();
	}
	
	public bool IsDailyPrizePickedUp()
	{
		string lastPickupDay = PlayerPrefs.GetString("dailyPrizeLastPickupDate",string.Empty);
		// The first call records today and reports the prize as already picked up.
		if( string.IsNullOrEmpty(lastPickupDay) )
		{
			PlayerPrefs.SetString("dailyPrizeLastPickupDate", DateTime.Now.ToShortDateString() );
			return true;
		}
		else
		{
			// Compares short date strings in the current culture, so any other stored day counts
			// as not picked up.
			return lastPickupDay == DateTime.Now.ToShortDateString();
		}
	}
	
	public void StopDailyPrizeCreditAnim()
	{
		// Only a credit animation in progress is stopped.
		UIDailyButton watcher = dailyPrize.GetComponent<UIDailyButton>();
		if( watcher != null && watcher.crediting )
		{
			watcher.StopCrediting();
		}
	}
	
	void LevelUpCharacter()
	{
		mainMenu.SetActive(false);
		LoadingScreen.Instance.DisableTouch();
	}
	
	void LevelUpCharacterComplete()
	{
		mainMenu.SetActive(true);
		LoadingScreen.Instance.EnableTouch();
		
		// Shows the prize that Start held back while levelingUp.
		if( !IsDailyPrizePickedUp() )
		{
			dailyPrize.SetActive(true);
		}
	}
	
	void MaskOnEndHandler()
	{
		cameraMask.OnEnd -= MaskOnEndHandler;
		LoadingScreen.Instance.EnableTouch();
	}
	
	void MaskOnStartHandler()
	{
		cameraMask.OnStart -= MaskOnStartHandler;
		LoadingScreen.Instance.DisableTouch();
	}

	public void RateTheGame()
	{
		// Clearing OnCheckComplete drops every other subscriber before this one is added.
		InternetAvailability.Instance.OnCheckComplete = null;
		InternetAvailability.Instance.OnCheckComplete += OnCheckCompleteRateTheGame;
		InternetAvailability.Instance.CheckAvailability(true);
	}

	void OnCheckCompleteRateTheGame( bool internetAvailable )
	{
		InternetAvailability.Instance.OnCheckComplete -= OnCheckCompleteRateTheGame;

		// Without internet nothing changes, so the same conditions ask again on the next Start.
		if( !internetAvailable )
		{
			return;
		}

		Dictionary<DialogWindowResult, string> dialogButtons = new Dictionary<DialogWindowResult, string>();
		dialogButtons.Add(DialogWindowResult.YES, GameStrings.Get("RATENOW"));
		dialogButtons.Add(DialogWindowResult.CANCEL, GameStrings.Get("ASKLATER"));
		dialogButtons.Add(DialogWindowResult.NO, GameStrings.Get("NOTHANKS"));
		
		DialogWindow window = DialogWindowManager.Open( GameStrings.Get("RATETEXT"), dialogButtons, ratePopupSprite, true, null);
		window.OnDialogClose += delegate(DialogWindowResult result) 
		{		
			string status = string.Empty;
			
			// Rating ends the prompt for good and opens the platform's store page.
			if( result == DialogWindowResult.YES || result == DialogWindowResult.OK)
			{
				EndRatePopUp();
				PlayerPrefs.SetBool("ratedGame",true);
				status = "Rated";
				if( Debug.isDebugBuild )
				{
					Debug.Log("Rate Popup Rated");
				}
				
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
				    Application.OpenURL("itms-apps://itunes.apple.com/app/idYOUR_APPSTORE_APP_ID");
				}
				else if ( Application.platform == RuntimePlatform.Android )
				{
					Application.OpenURL("market://details?id=" + BundleVersionInfo.BundleId);
				}
			}
			else if( result == DialogWindowResult.NO )
			{
				// Declining also ends the prompt through EndRatePopUp.
				PlayerPrefs.SetBool("ratedGame",false);
				status = "Declined";
				if( Debug.isDebugBuild )
				{
					Debug.Log("Rate Popup Declined");
				}
				EndRatePopUp ();
			}
			else
			{
				// Any other result moves the prompt to the next configured level.
				QueueRatePopUpLevel();
				status = "Remind";
				if( Debug.isDebugBuild )
				{
					Debug.Log("Rate Popup Remind");
				}
			}
			
			PlayerPrefs.SetInt("lastGameFlowAction", (int)GameFlowAction.GameMenu);
			
			Dictionary<string,string> parameters = new Dictionary<string, string>();
			
			parameters.Add("status",status);
			
			NerdFlurry.Instance.LogEvent("Rate_Game", parameters, false);
		};
	}
	
	void QueueRatePopUpLevel()
	{
		// Reloads the stored level, so this works both from Start and from the dialog callback.
		ratePopUpLevel = PlayerPrefs.GetInt("ratePopUpLevel",0);
		int[] ratePopUpLevels = GameParameters.Instance.rateGameAfterLevel;
		
		// With no thresholds configured nothing is stored, and ratePopUpLevel stays at its stored
		// value.
		if( ratePopUpLevels == null || ratePopUpLevels.Length == 0 )
		{
			return;
		}
		else if( ratePopUpLevel >= ratePopUpLevels[ratePopUpLevels.Length-1] )
		{
			// A stored level at or past the last threshold ends the prompt.
			EndRatePopUp ();
			return;
		}
		else if( ratePopUpLevel <= gameState.highestCompletedLevelID )
		{
			// Picks the first threshold above the highest completed level. With thresholds {3, 6,
			// 10}, stored 0 and highest 4, it queues 6. A stored level still ahead of the player
			// is kept.
			for (int i = 0; i < ratePopUpLevels.Length; i++)
			{
				if (gameState.highestCompletedLevelID < ratePopUpLevels [i])
				{
					ratePopUpLevel = ratePopUpLevels [i];
					break;
				}
			}
		}
		
		// The chosen or unchanged level is stored in every case that reaches here.
		PlayerPrefs.SetInt("ratePopUpLevel",ratePopUpLevel);
	}

	/// <summary>
	/// Stores the given level and keeps the cached copy in step.
	/// </summary>
	public void QueueRatePopUpLevel( int queueLevel )
	{
		PlayerPrefs.SetInt("ratePopUpLevel",queueLevel);
		ratePopUpLevel = queueLevel;
	}
	
	void EndRatePopUp()
	{
		// Start shows the prompt only when the highest completed level is at least 10000, and
		// QueueRatePopUpLevel ends it again from there.
		QueueRatePopUpLevel(10000);
	}
	
	public void SuggestRevives()
	{
		// Declining does nothing. Accepting opens the shop at its ReviveItem bookmark, but only
		// once the menu character has spawned.
		DialogWindowManager.Open( 
           GameStrings.Get("SUGGESTREVIVES"),
                          new DialogWindowResult[] { DialogWindowResult.YES, DialogWindowResult.NO},
                          suggestReviveSprite,
                          true,
                          delegate(DialogWindowResult r) 
			{ 
				if( r == DialogWindowResult.YES)
				{
					OpenShopToBookmark("ReviveItem");
				}
			}
		);
	}

	public void SuggestUpgrades()
	{
		// Each eligible Start uses up one skip. With suggestUpgradeSkipCount 3, the counter resets
		// to 3 after a dialog, falls to 2 and 1 silently, and the third call shows the dialog.
		PlayerPrefs.SetInt("suggestUpgradeSkipsLeft", PlayerPrefs.GetInt("suggestUpgradeSkipsLeft")-1);
		if( PlayerPrefs.GetInt("suggestUpgradeSkipsLeft",0) > 0 )
		{
			return;
		}

		Dictionary<DialogWindowResult, string> dialogButtons = new Dictionary<DialogWindowResult, string>();
		dialogButtons.Add(DialogWindowResult.YES, GameStrings.Get("UPGRADE"));
		// Falls back to CANCEL when LATER has no text.
		dialogButtons.Add(DialogWindowResult.CANCEL, GameStrings.Get("LATER") != string.Empty ? GameStrings.Get("LATER") : GameStrings.Get("CANCEL"));

		DialogWindowManager.Queue( 
           GameStrings.Get("SUGGESTUPGRADES"),
           dialogButtons,
           suggestUpgradeSprite,
           true,
           delegate(DialogWindowResult r) 
			{ 
				if( r == DialogWindowResult.YES )
				{
					OpenShop();
				}

				// Any answer restarts the skip count.
				PlayerPrefs.SetInt("suggestUpgradeSkipsLeft", GameParameters.Instance.suggestUpgradeSkipCount);
			}
		);
	}
	
	/// <summary>
	/// Cancelled transactions only hide the loading screen. The completed purchase handlers below
	/// also save player data.
	/// </summary>
	void TransactionCancelled()
	{
		LoadingScreen.Instance.HideLoadingScreen();
	}

	void OnRevivesPurchaseComplete()
	{
		LoadingScreen.Instance.HideLoadingScreen();
		GameServices.Instance.SavePlayerGameData();
	}

	void OnBundlePurchaseComplete()
	{
		LoadingScreen.Instance.HideLoadingScreen();
		GameServices.Instance.SavePlayerGameData();
	}

	void OnStarsPurchaseComplete()
	{
		LoadingScreen.Instance.HideLoadingScreen();
		GameServices.Instance.SavePlayerGameData();
	}

	void OnDoublerPurchaseComplete()
	{
		LoadingScreen.Instance.HideLoadingScreen();
		GameServices.Instance.SavePlayerGameData();
	}
}
