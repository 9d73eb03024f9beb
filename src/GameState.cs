/*
 * Runs one scene of the game, the menu or a level, and holds its shared state: pause, started and
 * ended flags, score, stars and a star-streak meter. The meter fills from collected stars, locks
 * at set marks, drains slowly while the player runs, and can be spent as a speed boost. Run stats
 * are saved through PreviewLabs.PlayerPrefs as last, best and lifetime records, and level progress
 * is read and written in a SQLite database. Awake restores saved settings and, in a level,
 * resolves the level ID and spawns the player. Start registers notifications whose names match
 * methods here or, in the menu, decides on a character level-up and starts online sign-in. Leaving
 * a level goes through QuitLevel, ExitLevel or RestartLevel, which fold the run into the totals
 * before a scene is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using System;
using DarkTonic.MasterAudio;
using Mono.Data.Sqlite;

/// <summary>
/// The rest of the code reaches this object through GameState.Instance or
/// Singlet&lt;GameState&gt;.Instance.
/// </summary>
public class GameState : Singlet<GameState>{
	public int playerRevives {
		get {return PreviewLabs.PlayerPrefs.GetInt("playerRevives", 30);}
		set {
			// Negative values are stored as 0, so setting -3 saves 0. Reading with no saved key
			// gives 30.
			PreviewLabs.PlayerPrefs.SetInt("playerRevives", value < 0 ? 0 : value);
		}
	}
	
	
	/// <summary>
	/// Recomputed in Awake by SetCharacterLevel. In the menu, Start lowers it by one when a
	/// level-up is pending, and LevelUpCharacter raises it again.
	/// </summary>
	public int characterLevel = 1;
	
	public CharacterMotor 	playerMotor;
	public ObstacleManager	obstacleManager;
	public GameplayType		gameplayType;
	
	/// <summary>
	/// Ascending thresholds compared with highestCompletedLevelID. Each threshold reached adds one
	/// character level. It is set in Awake and exposed through levelUpAfter.
	/// </summary>
	private int[]	m_levelUpAfter;
	
	/// <summary>
	/// Set by the menu's Start when a level-up is pending and cleared by LevelUpCharacter.
	/// </summary>
	public bool		levelingUp			= false;
	public bool		playMusic			= true;
	public bool		mirrorControls		= false;
	public bool		mainMenuActive		= false;
	public bool		gamePaused			= false;
	public bool		gameStarted			= false;
	public bool		levelLoaded			= false;
	/// <summary>
	/// Only ever set to true, so once StartLevel has scheduled its sequence, further calls in the
	/// same scene do nothing.
	/// </summary>
	private bool	startingLevel		= false;

	public 	int		playerLevel			= 1;
	
	public	bool	musicMuted			= false;
	public	bool	soundMuted			= false;
	
	public	bool	timedLevel			= false;
	
	public  bool	speedMeterActive	= true;
	/// <summary>
	/// Ascending streak thresholds. starStreakLock holds the index of the highest one reached, and
	/// the last one is the cap that the streak is clamped to.
	/// </summary>
	public  int[]	starStreakMarks 	= {33, 65, 100};
	/// <summary>
	/// When non-empty, it is indexed by starStreakLock to get the boost duration, so it needs at
	/// least as many entries as starStreakMarks.
	/// </summary>
	public	float[]	starStreakDurations	= {};
	public	int		starStreak			= 0;
	/// <summary>
	/// -1 means no mark has been reached yet.
	/// </summary>
	public  int		starStreakLock		= -1;
	/// <summary>
	/// Grows toward 1 before passive decay takes one point off the streak.
	/// </summary>
	private float	starStreakTimer		= 0f;
	/// <summary>
	/// True while DepleteStarStreak runs. While set, it blocks both new gains and passive decay.
	/// </summary>
	private bool	starStreakDepleting	= false;
	
	private float	starStreakDepleteTime	= 0f;
	/// <summary>
	/// Kept so that StopUsingStarStreak can stop the running drain.
	/// </summary>
	private IEnumerator depleteCoroutine;
	
	/// <summary>
	/// Scales how fast starStreakTimer fills. With 2, the timer reaches 1 after about 0.5 s, so the
	/// streak loses about two points per second.
	/// </summary>
	public	int		starStreakDescreaseSpeed = 2;
	
	/// <summary>
	/// Both multipliers are the saved base value from prefs times any temporary factor passed to
	/// SetStarMultiplier or SetScoreMultiplier.
	/// </summary>
	public	int		starMultiplier = 1;
	public	int		scoreMultiplier = 1;
	
	public CameraController cam;
	
	public	string	selectedCharacter	= "player00";
	
	/// <summary>
	/// Scene name of the current level. SetLevel looks it up in the Levels table by LevelFile.
	/// </summary>
	public	string  activeLevel			= string.Empty;
	/// <summary>
	/// -1 until SetLevel runs. SetLevel warns when the lookup gives 0, so 0 is treated as "not
	/// found".
	/// </summary>
	public	int		activeLevelID		= -1;
	
	public	int		lastCompletedLevelID = 0;
	public	int		highestCompletedLevelID = 0;
	
	/// <summary>
	/// How many times the active level has been completed, as last read or written. 0 counts as a
	/// first play.
	/// </summary>
	public	int		levelCompleted		= 0;
	
	public	bool	tutorialActive		= false;
	
	public	TutorialManager tutorial;
	/// <summary>
	/// Holds tutorialActive while a speed boost is active so that SpeedInactive can restore it.
	/// </summary>
	private bool	reactivateTutorial	= false;
	
	private Transform playerTransform;
	/// <summary>
	/// Set by LoadLevelAsync and polled by CheckLevelLoadProgress.
	/// </summary>
	private AsyncOperation asyncOp;
	
	/// <summary>
	/// The time scale in effect before the last change. ResetTimeScale swaps it with the current
	/// scale.
	/// </summary>
	private float lastTimeScale = 1f;
	
	private bool	doneWithSurprise = false;
	
	/// <summary>
	/// Carries the fractional distance between fixed steps, so that distance score is added in
	/// whole units.
	/// </summary>
	private float distanceWholeUnits = 0f;
	
	/// <summary>
	/// Stats of the current run. A new PlayStats is made in each level's Awake.
	/// </summary>
	public PlayStats playStats;
	/// <summary>
	/// Totals across runs. QuitLevel, RestartLevel and OnSurpriseEnded add run results to it, and
	/// SavePlayerPrefs stores it.
	/// </summary>
	public GameStats gameStats;
	
	// database
	private SQLite sql;
	
	// ThirdParty APIs
	[Header ("ThirdParty APIs")]
	private string FLURRY_API = "YOUR_FLURRY_API_KEY";
	
	/// <summary>
	/// Snapshot whose indices match PlaylistController.Instances, taken in PauseGame and consumed
	/// by UnPauseGame.
	/// </summary>
	private PlaylistController.PlaylistStates[] playlistControllerStates;
	
	//Gameplay Info
	public bool levelEnded = false;
	
	//Achievements
	private bool checkingAchievements = false;
	
	#region Standard Methods
	/// <summary>
	/// The order matters here. The base delta times are captured before any scaling, the level ID
	/// is resolved before Start copies it into playStats, and the camera is found before
	/// SpawnPlayer sets its target.
	/// </summary>
	void Awake(){
		if (Debug.isDebugBuild) {
			Debug.Log ("awake");
		}
		
		// Keeps the device screen from dimming while this scene runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		Application.targetFrameRate = 60;
		
		// SetTimeScale, ResetTimeScale and ScaleTime multiply these captured base values by the
		// current scale.
		fixedDeltaTime = Time.fixedDeltaTime;
		
		maximumDeltaTime = Time.maximumDeltaTime;
		
		if (!GameParameters.hasInstance) {
			GameParameters.InitDefault();
		}
		
		NerdFlurry.Instance.StartSession(FLURRY_API);
		
		// These are compared with highestCompletedLevelID in SetCharacterLevel and in the menu's
		// level-up check.
		m_levelUpAfter = new int[]{1,	2,	4,	7,	10,	14,	17,	22,	27};
		
		scoreMultiplier = PreviewLabs.PlayerPrefs.GetInt("scoreMultiplier", 1);
		
		ResetStarMultiplier();
		
		lastCompletedLevelID = PreviewLabs.PlayerPrefs.GetInt("lastCompletedLevelID", 0); 
 		
		selectedCharacter = PreviewLabs.PlayerPrefs.GetString("selectedCharacter", selectedCharacter);
		
		levelCompleted = PreviewLabs.PlayerPrefs.GetInt("levelCompleted", 0);
		
		// Get the highest level completed from the database
		highestCompletedLevelID = GetHighestLevelCompletedID();
		
		// determine character level based on level ups and score multiplier from player prefs
		SetCharacterLevel();
		
		// instantiate Game Stats
		gameStats = new GameStats();
		
		if (mainMenuActive == false) {
			if (GameParameters.Instance.adjustResolution) {
				// In a level, the stored size is scaled by the multiplier. For example, 1280x720
				// with 0.75 becomes 960x540 after rounding up. The menu branch below uses the
				// stored size without the multiplier.
				float resMult = PreviewLabs.PlayerPrefs.GetFloat("screenResMultiplier", 1f);
				if (Mathf.Approximately(resMult, 1f) == false) {
					int newWidth = PreviewLabs.PlayerPrefs.GetInt("screenWidth", Screen.width);
					int newHeight = PreviewLabs.PlayerPrefs.GetInt("screenHeight", Screen.height);
					
					Screen.SetResolution(Mathf.CeilToInt((float)newWidth * resMult), Mathf.CeilToInt((float)newHeight * resMult), true);
				}
			}
			
			// With no level set yet, the loaded scene's name is used, and SetLevel then looks up
			// its ID.
			if (activeLevel == string.Empty) {
				string lvl = Application.loadedLevelName;
				SetLevel(lvl);
			}
			
			// Must run before SpawnPlayer, which sets cam.target.
			if (cam == null) {
				cam = Camera.main.transform.root.GetComponent<CameraController>();
			}
			
			playStats 	= new PlayStats();
			
			// Counts consecutive restarts. If the last flow action was RestartLevel, the stored
			// count plus one is used, so a stored 2 becomes 3. Convert.ToUInt16 throws
			// OverflowException for values outside 0 to 65535.
			if (PreviewLabs.PlayerPrefs.GetInt("lastGameFlowAction") == (int) GameFlowAction.RestartLevel) {
				playStats.replays = Convert.ToUInt16(PreviewLabs.PlayerPrefs.GetInt("levelReplayCount", 0) + 1);
			} 
			
			// Stored so that the next restart can add one to it. The menu branch resets it to 0.
			PreviewLabs.PlayerPrefs.SetInt("levelReplayCount", playStats.replays);
			
			SpawnPlayer();
			
			if (Debug.isDebugBuild) {
				Debug.Log ("spawned player");
			}
		} else {
			// update resolution
			if (GameParameters.Instance.adjustResolution) {
				float resMult = PreviewLabs.PlayerPrefs.GetFloat("screenResMultiplier", 1f);
				if (Mathf.Approximately(resMult, 1f) == false) {
					int newWidth = PreviewLabs.PlayerPrefs.GetInt("screenWidth", Screen.width);
					int newHeight = PreviewLabs.PlayerPrefs.GetInt("screenHeight", Screen.height);
					
					Screen.SetResolution(newWidth, newHeight, true);
				}
			}
			
			playStats.replays = Convert.ToUInt16(PreviewLabs.PlayerPrefs.GetInt("levelReplayCount", 0));
			
			// Clears the restart counter, so the next level starts counting replays from zero.
			PreviewLabs.PlayerPrefs.SetInt("levelReplayCount", 0);
			
			// Runs only when toMenuFrom holds 0, its default when never set. QuitLevel and
			// MarkLevelCompleted write other ExitFrom values there.
			if (PreviewLabs.PlayerPrefs.GetInt("toMenuFrom", 0) == 0) {
				sql = OpenDB();
				
				// Ads are enabled only when the Transactions table has no rows.
				int recordCount = sql.ExecuteScalar("SELECT COUNT(TransactionID) FROM Transactions");
				
				if (recordCount == 0) {
					PreviewLabs.PlayerPrefs.SetBool("showAds", true);
				} else {
					PreviewLabs.PlayerPrefs.SetBool("showAds", false);
				}
				
				// Cleared so that CheckAndSaveGame retrieves saved-game info again instead of
				// saving directly.
				PreviewLabs.PlayerPrefs.SetBool("hasCheckedSavedGame", false);
			}
		}
	}
	
	/// <summary>
	/// Levels register their notification observers here. The menu instead decides on a pending
	/// level-up and starts the online sign-in chain. Both then restore saved mute settings and post
	/// GameStateInited.
	/// </summary>
	public void Start(){
		if (mainMenuActive == false) {
			if (obstacleManager == null) {
				// Found by tag when not set in the scene.
				obstacleManager = GameObject.FindGameObjectWithTag("ObstacleManager").GetComponent<ObstacleManager>();
			}
			
			// notification registrations
			NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerDead");
			
			NotificationCenter.DefaultCenter.AddObserver(this, "PauseGame");
			NotificationCenter.DefaultCenter.AddObserver(this, "UnPauseGame");
			
			NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
			
			NotificationCenter.DefaultCenter.AddObserver(this, "SpeedActive");
			NotificationCenter.DefaultCenter.AddObserver(this, "SpeedInactive");
			
			NotificationCenter.DefaultCenter.AddObserver(this, "OnGameStart");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelEnd");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelComplete");
			
			NotificationCenter.DefaultCenter.AddObserver(this, "OnSurpriseEnded");
			
			NotificationCenter.DefaultCenter.AddObserver(this, "ResetStarStreak");
			
			NotificationCenter.DefaultCenter.AddObserver(this, "OnReviveExpire");
			
			// Copied here because SaveBestStats and SaveLifetimeStats read the level ID from
			// playStats.
			playStats.levelID = activeLevelID;
			
			// If no object is tagged TutorialManager, the tutorial is switched off for this run.
			if (tutorialActive && tutorial == null) {
				GameObject obj = GameObject.FindGameObjectWithTag("TutorialManager");
				
				if (obj == null) {
					tutorialActive = false;
				} else {
					tutorial = obj.GetComponent<TutorialManager>();
				}
			}
			
			// Restores the default marks if the array was emptied, because LockStarStreak and
			// StopUsingStarStreak index into it.
			if (starStreakMarks == null || starStreakMarks.Length == 0) {
				starStreakMarks = new int[] {33, 65, 100};
			}
			
			starStreakLock = -1;
			
			// Toggles MasterAudio's playlist mute when musicMuted is already true at this point.
			if (musicMuted) {
				MasterAudio.ToggleMuteAllPlaylists();
			}
			
			// flurry logging
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("Level", activeLevel);
			parameters.Add("Times Level Completed", levelCompleted.ToString());
			parameters.Add("Character", this.selectedCharacter);
			
			NerdFlurry.Instance.LogEvent("Level_Started", parameters, true);
		} else {
			// flurry logging
			NerdFlurry.Instance.LogEvent("Main_Menu", true);
			
			// level up character if options met
			for (int i = 0; i < m_levelUpAfter.Length; i++) {
				// The pref condition does not depend on i, and the thresholds ascend from 1. So
				// the loop stops at i = 0 whenever any level counts as completed and
				// lastLevelUpPlayed is below characterLevel. For example, with highest ID 5, Awake
				// gives level 4. If lastLevelUpPlayed is 3, the level drops to 3 here, and
				// LevelUpCharacter later brings it back to 4.
				if (highestCompletedLevelID >= m_levelUpAfter[i] && PreviewLabs.PlayerPrefs.GetInt("lastLevelUpPlayed") < this.characterLevel) {
					// level up here
					this.levelingUp = true;
					this.characterLevel--; // bring this back 1 level so it can be leveled up properly after animation
					break;
				}
			}
			
			// Past the last threshold, further level-ups come from lifetime distance.
			if (levelingUp == false && highestCompletedLevelID > m_levelUpAfter[m_levelUpAfter.Length-1]) {
				// chech more level up
				float distance = GetLifetimeStats().distance;
				// Each step needs more distance than the last: 30000, then 40000, then 50000,
				// after the first 300000. For a distance of 350000, 50000 minus 30000 leaves 20000
				// (step 1), then minus 40000 gives -20000 (step 2). Step 2 beats a scoreMultiplier
				// of 1, so a level-up is flagged.
				float nextLevelDist = distance - 300000f;
				int step = 0;
				
				while (nextLevelDist >= 0) {
					nextLevelDist -= (30000+(step*10000));
					step++;
				}
				
				if (step > scoreMultiplier) {
					// level up
					levelingUp = true;
				}
			}
			
			// Starts the online chain: availability check, then SignIntoOnlineServices, then
			// CheckAndSaveGame, then OnGetSavedGameInfoComplete.
			CheckInternet();
			
			// Only the menu listens for StartLevel.
			NotificationCenter.DefaultCenter.AddObserver(this, "StartLevel");
		}
		
		// The mute fields start false and the toggle methods flip them, so invoking a toggle once
		// brings the audio and the flag in line with the saved setting. Invoke runs the call 0.01
		// s later in scaled time.
		if (PreviewLabs.PlayerPrefs.GetBool("soundMuted", false)) {
			Invoke("ToggleMuteSound", 0.01f);
		}
		if (PreviewLabs.PlayerPrefs.GetBool("musicMuted", false)) {
			Invoke("ToggleMuteMusic", 0.01f);
		}
		
		// Posted after all setup on both branches, so listeners see initialized state.
		NotificationCenter.DefaultCenter.PostNotification(this, "GameStateInited");
	}
	
	void OnDisable() {
		// Drops pending Invoke calls, such as the delayed mute toggles or the StartLevel sequence,
		// when this component is disabled.
		CancelInvoke();
	}
	#endregion
	
	#region Online
	//Apple Game Center
	void OnAchievementsLoaded (bool success) {
		// Unsubscribes first, so only one callback is handled. The checkingAchievements flag then
		// lets CheckAchievements run at most once per instance.
		GameServices.Instance.OnAchievementsLoaded -= OnAchievementsLoaded;
		
		if (success && !checkingAchievements) {
			if (GameServices.Instance != null) {
				GameServices.Instance.CheckAchievements();
			}
			
			checkingAchievements = true;
		}
	}

	/// <summary>
	/// Used for delegates that pass no argument. A call with no arguments binds to this overload
	/// rather than to the one with an optional parameter.
	/// </summary>
	void OnFinishResumePreloader() {
		OnFinishResumePreloader(true);
	}

	/// <summary>
	/// Unsubscribes from both finish events and posts UnpausePreloader, the partner of the
	/// PausePreloader posted in SignIntoOnlineServices.
	/// </summary>
	void OnFinishResumePreloader(bool success = true) {
		GameServices.Instance.OnFinish -= OnFinishResumePreloader;
		SavedGameManager.Instance.OnSaveComplete -= OnFinishResumePreloader;
		
		NotificationCenter.DefaultCenter.PostNotification(this, "UnpausePreloader");
	}

	void CheckInternet () {
		// Removing before adding keeps a repeated CheckInternet from subscribing twice.
		InternetAvailability.Instance.OnCheckComplete -= SignIntoOnlineServices;
		InternetAvailability.Instance.OnCheckComplete += SignIntoOnlineServices;
		
		InternetAvailability.Instance.CheckAvailability(true);
	}
	
	//Signs into iTunes & Facebook
	private void SignIntoOnlineServices(bool internetAvailable) {
		// When offline, it returns while still subscribed, so a later check that reports true
		// still runs this method.
		if (!internetAvailable) {
			return;
		}
		
		InternetAvailability.Instance.OnCheckComplete -= SignIntoOnlineServices;
		
		// The store is only set up once a level past the first counts as completed.
		if (highestCompletedLevelID > 1 && !Store.Instance.isInited) {
			Store.Instance.Init();
		}
		
		// When Facebook is used, the save check is triggered by its score load, and game-service
		// authentication is also wired to CheckAndSaveGame below. Without Facebook, authentication
		// does not trigger it.
		bool waitForAuthentication = true;
		
		if (PreviewLabs.PlayerPrefs.GetBool("useFacebook")) {
			FBFriendScores.Instance.OnScoreLoaded -= CheckAndSaveGame;
			
			FBFriendScores.Instance.OnScoreLoaded += CheckAndSaveGame;
			
			FBFriendScores.Instance.FBInit();
		} else {
			waitForAuthentication = false;
		}
		
		// Game services sign-in needs the feature on, a completed level, and the initGameServices
		// pref, which defaults to true.
		if (GameParameters.Instance.gameCenterActive && highestCompletedLevelID != 0) {
			if (PreviewLabs.PlayerPrefs.GetBool("initGameServices", true)) {
				// Holds the preloader until OnFinishResumePreloader posts UnpausePreloader.
				NotificationCenter.DefaultCenter.PostNotification(this, "PausePreloader");
				
				GameServices.Instance.OnFinish -= OnFinishResumePreloader;
				GameServices.Instance.OnFinish += OnFinishResumePreloader;
				
				if (GameParameters.Instance.checkAchievements) {
					GameServices.Instance.OnAchievementsLoaded -= OnAchievementsLoaded;
					GameServices.Instance.OnAchievementsLoaded += OnAchievementsLoaded;
				}
				
				if (waitForAuthentication) {
					GameServices.Instance.OnAuthenticate -= CheckAndSaveGame;
					GameServices.Instance.OnAuthenticate += CheckAndSaveGame;
				}
				
				GameServices.Instance.SignIn(true);
			}
		}
	}

	/// <summary>
	/// Used for delegates that pass no argument, and forwards success as true.
	/// </summary>
	private void CheckAndSaveGame () {
		CheckAndSaveGame(true);
	}

	//Consolidated save game due to checks at FaceBook and Game Center
	private void CheckAndSaveGame (bool success = true) {
		//Unsubscribe from events
		InternetAvailability.Instance.OnCheckComplete -= CheckAndSaveGame;
		// Every source that can trigger this check is unsubscribed first, so whichever fires first
		// runs the check and the rest no longer call it.
		GameServices.Instance.OnAuthenticate -= CheckAndSaveGame;
		FBFriendScores.Instance.OnScoreLoaded -= CheckAndSaveGame;
		if (SA_Singleton<SPFacebook>.HasInstance) {
			SPFacebook.instance.OnInitCompleteAction -= CheckAndSaveGame;
		}
		
		//If failed, disable saving
		if (!success) { //disable saving
			// A failed trigger stops here with nothing saved.
			return;
		}
		
		//If we have checked before, save as we proceed
		if (PreviewLabs.PlayerPrefs.GetBool("hasCheckedSavedGame")) {
			// Once the server copy has been checked, later triggers save directly.
			SavedGameManager.Instance.SaveGameData(false);
		} else {
		//Otherwise, try and retrieve info
			try {
				//Subscribe, and try and get saved game info
				SavedGameManager.Instance.OnGetInfoComplete += OnGetSavedGameInfoComplete;
				SavedGameManager.Instance.GetSavedGameInfo();
			} catch {
				if (Debug.isDebugBuild) {
					Debug.LogWarning("SavedGameManager.GetSavedGameInfo Errored out.. Must check");
				}
			} finally {}
		}
	}
	
	/// <summary>
	/// The outcome depends on the server data. A server copy with a higher score than gameStats
	/// asks the player whether to restore it. A lower or equal one is overwritten by a first save.
	/// With no server copy, an authenticated player is checked for past saves; otherwise a first
	/// save is made. A failed lookup only resumes the preloader.
	/// </summary>
	private void OnGetSavedGameInfoComplete(bool getInfoSuccessful) {
		//Unsubscribe
		SavedGameManager.Instance.OnGetInfoComplete -= OnGetSavedGameInfoComplete;
		
		if (getInfoSuccessful) {
			if (Debug.isDebugBuild) {
				Debug.Log("Successfully retrieved info.");
			}
			
			if (SavedGameManager.Instance.dataExistsOnServer) {
				// Declining the restore marks the check as done, so later triggers save over the
				// server copy.
				if (SavedGameManager.Instance.info.score > Singlet<GameState>.Instance.gameStats.score) {
					DialogWindow d = DialogWindowManager.Open(GameStrings.Get("CONFIRMFIRSTRESTORE"), new DialogWindowResult[] {DialogWindowResult.YES, DialogWindowResult.NO}, null, true, null);
				
					d.OnDialogClose += delegate(DialogWindowResult result) {
						
						if (result == DialogWindowResult.YES) { //restore
							SavedGameManager.Instance.RestoreGameData();
						} else { //dont
							PreviewLabs.PlayerPrefs.SetBool("hasCheckedSavedGame", true);
							OnFinishResumePreloader(false);
						}
						
					};
				} else {
					//save first
					if (Debug.isDebugBuild) {
						Debug.Log("Save first data on Server.");
					}
					SavedGameManager.Instance.SaveGameData(true);
				}
			} else {
				// Only an authenticated player is sent to the past-saves lookup; others get a
				// first save.
				if (GameServices.Instance.isAuthenticated) {
					if (Debug.isDebugBuild) {
						Debug.Log ("Check Google Play for saved game.");
					}
					GameServices.Instance.OnCheckForPastSaves += HandleOnCheckForPastSaves;
					GameServices.Instance.CheckForPastSaves();
				} else {
					if (Debug.isDebugBuild) {
						Debug.Log("Save first data on Server.");
					}
					SavedGameManager.Instance.SaveGameData(true);
				}
			}
		} else {
			if (Debug.isDebugBuild) {
				Debug.Log("Couldn't get info.  Resume preload.");
			}
			// Lets the preloader continue even though the info lookup failed.
			OnFinishResumePreloader(false);
		}
	}
	
	/// <summary>
	/// Acts only when a save with a higher score exists. It then asks for the first restore and
	/// waits for HandleOnRestoreGame.
	/// </summary>
	void HandleOnCheckForPastSaves (bool objExistsWithHigherScore) {
		if (objExistsWithHigherScore) {
			if (Debug.isDebugBuild) {
				Debug.Log("Perform first restore from Google Play.");
			}
			GameServices.Instance.OnRestoreGame += HandleOnRestoreGame;
			GameServices.Instance.ConfirmFirstRestore();
		}
	}
	
	/// <summary>
	/// After a successful restore, the data is saved back with false, the same flag used once the
	/// check is done.
	/// </summary>
	void HandleOnRestoreGame (bool success) {
		if (success) {
			if (Debug.isDebugBuild) {
				Debug.Log ("Save game on server.");
			}
			SavedGameManager.Instance.SaveGameData(false);
		}
	}
	#endregion
	
	#region Game States
	/// <summary>
	/// Music and the bell sound start only on the first start of a run, when revives is 0.
	/// OnRespawn handles music after a revive.
	/// </summary>
	private void OnGameStart() {
		gameStarted = true;
		
		if (playStats.revives == 0 && playMusic && MasterAudio.SoundsReady) {
			MasterAudioExtensions.QueuePlaylistClip("MusicPlaylistController", 2);
			MasterAudio.PlaySoundAndForget("BellTree");
		}
	}
	
	/// <summary>
	/// elapsedTime adds the fixed delta time, which SetTimeScale scales, so it measures game time
	/// rather than real time.
	/// </summary>
	public void FixedUpdate() {
		if (mainMenuActive == false && gamePaused == false && gameStarted == true && levelEnded == false) {
			playStats.elapsedTime += Time.fixedDeltaTime;
			UpdateGameDistance();
			
			//check for starStreak depletion
			if (playerMotor.state.running && speedMeterActive && !starStreakDepleting) {
				DecreaseStarStreak();
			}
		}
	}
	
	// Universal Pause / Unpause Methods
	public void PauseGame() {
		// Playlist states are recorded before PauseEverything changes them. UnPauseGame depends on
		// PlaylistController.Instances keeping the same order until then.
		if (gameStarted && gamePaused == false) {
			// pause game
			int count = PlaylistController.Instances.Count;
			playlistControllerStates = new PlaylistController.PlaylistStates[count];
			for (int i = 0; i < count; i++) {
				playlistControllerStates[i] = PlaylistController.Instances[i].PlaylistState;
			}
			
			MasterAudio.PauseEverything();
		
			// SetTimeScale(0) saves the current scale in lastTimeScale, so ResetTimeScale() later
			// restores it. For example, a 0.5 slow motion resumes at 0.5.
			GameState.Instance.SetTimeScale(0f);
			System.GC.Collect();
			gamePaused = true;
			
			// Records the last flow action in prefs, as the other flow methods do.
			PreviewLabs.PlayerPrefs.SetInt("lastGameFlowAction", (int) GameFlowAction.PauseGame);
		}
	}
	
	/// <summary>
	/// ResetTimeScale with no argument restores the scale saved by PauseGame.
	/// </summary>
	public void UnPauseGame() {
		if (gameStarted && gamePaused == true) {
			// unpause game
			ResetTimeScale();
			
			MasterAudio.UnpauseMixer();
			
			// Only playlists that were Playing, Paused or Crossfading when the game was paused are
			// resumed. Stopped ones stay stopped.
			for (int i = 0; i < playlistControllerStates.Length; i++) {
				if (playlistControllerStates[i] == PlaylistController.PlaylistStates.Playing || playlistControllerStates[i] == PlaylistController.PlaylistStates.Paused || playlistControllerStates[i] == PlaylistController.PlaylistStates.Crossfading) {
					PlaylistController.Instances[i].ResumePlaylist();
				}
			}
			
			playlistControllerStates = null;
			System.GC.Collect();
			gamePaused = false;
			
			PreviewLabs.PlayerPrefs.SetInt("lastGameFlowAction", (int) GameFlowAction.UnpauseGame);
		}
	}
	
	public bool IsGamePaused() {
		return gamePaused;
	}
	#endregion
	
	#region Time Scaling
	// Time Scaling Methods ///////////////////
	private float 	maximumDeltaTime		= 1.0f / 3.0f;
	/// <summary>
	/// Default base values, which Awake replaces with the project's settings.
	/// </summary>
	private	float	fixedDeltaTime			= 0.02f;
	
	/// <summary>
	/// Scales the physics step along with time. At 0.5 with a base of 0.02, the fixed delta becomes
	/// 0.01 and the maximum delta becomes 1/6.
	/// </summary>
	public void SetTimeScale(float scaleFactor = 0.5f) {
		lastTimeScale = Time.timeScale;
		Time.timeScale = scaleFactor;
		
		Time.fixedDeltaTime = fixedDeltaTime * scaleFactor;
		
		Time.maximumDeltaTime = maximumDeltaTime * scaleFactor;
	}
	
	/// <summary>
	/// Swaps the current and previous scales, so two calls toggle between them. For example, 1 then
	/// SetTimeScale(0.5) leaves lastTimeScale at 1; ResetTimeScale() restores 1 and saves 0.5; a
	/// second call returns to 0.5. Passing true forces 1.
	/// </summary>
	public void ResetTimeScale(bool resetToOne = false) {
		float temp = lastTimeScale;
		
		lastTimeScale = Time.timeScale;
		
		if (resetToOne) {
			Time.timeScale = 1f;
		} else {
			Time.timeScale = temp;
		}
		
		Time.fixedDeltaTime = fixedDeltaTime * Time.timeScale;
		
		Time.maximumDeltaTime = maximumDeltaTime * Time.timeScale;
	}
	
	/// <summary>
	/// Exact comparison with 1, so any scale other than exactly 1 counts as scaled.
	/// </summary>
	public bool IsTimeScaled() {
		if (Time.timeScale == 1f) {
			return false;
		} else {
			return true;
		}
	}
	#endregion
	
	#region Star & Score Management
	/// <summary>
	/// For example, 1 point at a multiplier of 3 adds 3.
	/// </summary>
	public void AddScore(int score = 1) {
		int adjScore = score * scoreMultiplier;
		
		playStats.score += adjScore;
	}
	
	/// <summary>
	/// The star multiplier is applied once, and the result then goes through AddScore's multiplier.
	/// With 2 points, starMultiplier 2 and scoreMultiplier 3, stars gain 4, score gains 12 and the
	/// streak gains 4.
	/// </summary>
	public void AddStar(int points = 1) {
		int adjPoints = points * starMultiplier;
		playStats.stars += adjPoints;
		
		AddScore(adjPoints);
		AddStarStreak(adjPoints);
	}
	
	public void AddStarStreak(int stars = 1) {
		if (starStreakMarks.Length == 0) {
			return;
		}
		
		// No gain while draining, after the last mark is locked, or while a speed power-up is
		// active.
		if (speedMeterActive == true && !starStreakDepleting && starStreakLock < (starStreakMarks.Length - 1) && !playerMotor.powerUpper.IsSpeedActive()) {
			starStreak += stars;
			
			LockStarStreak();
		}
	}
	
	/// <summary>
	/// Scans from the top mark down to just above the current lock, so the lock only moves up. With
	/// marks 33, 65, 100, lock -1 and streak 70, index 2 fails and index 1 succeeds, giving lock 1
	/// and a return of true.
	/// </summary>
	public bool LockStarStreak() {
		for (int i = (starStreakMarks.Length - 1); i > starStreakLock; i--) { 
			if (starStreak >= starStreakMarks[i]) {
				starStreakLock = i;
				
				// Reaching the last mark clamps the streak to it, so 104 becomes 100.
				if (starStreakLock == (starStreakMarks.Length - 1)) { //set end cap
					starStreak = starStreakMarks[i];
				}
				
				NotificationCenter.DefaultCenter.PostNotification(this, "StarStreakLocked");
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// When fewer stars are held than requested, nothing is removed at all.
	/// </summary>
	public void RemoveStar(int points = 1) {
		if (playStats.stars >= points) {
			playStats.stars -= points;
		}
	}
	
	/// <summary>
	/// Never drops the streak below its locked mark. With lock 1 (65) and streak 65 it stays put.
	/// The timer is not reset while blocked, so a later gain above the mark loses a point on the
	/// next call.
	/// </summary>
	public void DecreaseStarStreak() {
		if (starStreak <= 0) {
			return;
		}
		
		starStreakTimer += Time.deltaTime * starStreakDescreaseSpeed;
		
		// Resets the timer only after a point is taken.
		if (starStreakTimer >= 1f) {
			//if starStreakLock isn't assigned or star Streak is greater than locked mark
			if (starStreakLock == -1 || starStreak > starStreakMarks[starStreakLock]) {
				starStreak--;
				
				starStreakTimer = 0f;
			}
		}
	}
	
	/// <summary>
	/// Starts a speed boost and the drain of the meter. From inventory, the duration comes from the
	/// power-up's Activate. Otherwise a lock is required.
	/// </summary>
	public void UseStarStreak(bool fromInventory = false) {
		if (!speedMeterActive || playerMotor.state.dead) {
			return;
		}
		
		if (fromInventory) {
			starStreakDepleteTime = playerMotor.powerUpper.Activate(ItemType.Speed, fromInventory);
		} else {
			if (starStreakLock == -1) { 
				return;
			}
			
			starStreakDepleteTime = 0f;
			
			// Without per-mark durations, the duration scales with the streak. A 10 s power-up at
			// streak 65 gives 6.5 s.
			if (starStreakDurations.Length > 0) {
				starStreakDepleteTime = starStreakDurations[starStreakLock];
			} else {
				PowerUp pup = playerMotor.powerUpper.GetPowerUp(ItemType.Speed);
				
				if (pup != null) {
					starStreakDepleteTime = pup.GetDuration() * ((float)starStreak/100);
				}
			}
			
			if (starStreakDepleteTime > 0f) {
				playerMotor.powerUpper.Activate(ItemType.Speed, starStreakDepleteTime, false);
			}
		}
		
		// Kept so that StopUsingStarStreak can stop this drain.
		depleteCoroutine = DepleteStarStreak();
		
		StartCoroutine(depleteCoroutine);
	}
	
	/// <summary>
	/// Also runs as the ResetStarStreak notification target registered in Start.
	/// </summary>
	public void ResetStarStreak() {
		starStreak = 0;
		
		starStreakLock = -1;
		
		starStreakTimer = 0f;
	}
	
	/// <summary>
	/// Stops the drain, then relocks at the highest mark the partly drained streak still reaches.
	/// With marks 33, 65, 100 and streak 40, the lock becomes 0; below 33 it becomes -1.
	/// StarStreakLocked is posted either way.
	/// </summary>
	public void StopUsingStarStreak() {
		if (!speedMeterActive) {
			return;
		}
		
		if (depleteCoroutine != null) {
			StopCoroutine(depleteCoroutine);
		}
		
		starStreakDepleting = false;
		
		if (starStreak < starStreakMarks[0]) {
			starStreakLock = -1;
			NotificationCenter.DefaultCenter.PostNotification(this, "StarStreakLocked");
		} else {
			for (int i = starStreakMarks.Length - 1; i >= 0; i--) {
				if (starStreak >= starStreakMarks[i]) {
					starStreakLock = i;
					NotificationCenter.DefaultCenter.PostNotification(this, "StarStreakLocked");
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Drains linearly from the starting value to zero over starStreakDepleteTime, then resets the
	/// streak and posts StarStreakDepleted.
	/// </summary>
	private IEnumerator DepleteStarStreak() {
		if (!speedMeterActive) {
			yield break;
		}
		
		int og = starStreak;
		// Points removed per second. Streak 65 over 6.5 s gives 10, so after 1.2 s the streak is
		// 65 - ceil(12) = 53.
		float factor = 1f / starStreakDepleteTime * og;
		float timeElapsed = 0f;
		
		starStreakDepleting = true;
		
		while (timeElapsed < starStreakDepleteTime) {
			timeElapsed += Time.deltaTime;
			starStreak = og - Mathf.CeilToInt(timeElapsed * factor);
			yield return null;
		}
		
		// With a zero duration the loop body never runs, and the streak is reset at once.
		starStreakDepleting = false;
		
		ResetStarStreak();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "StarStreakDepleted");
	}
	
	/// <summary>
	/// The factor multiplies the saved base rather than the current value, so calling with 2 twice
	/// still gives base × 2.
	/// </summary>
	public void SetScoreMultiplier(int multiplier) {
		scoreMultiplier = PreviewLabs.PlayerPrefs.GetInt("scoreMultiplier", 1) * multiplier;
	}
	
	public void SetStarMultiplier(int multiplier) {
		starMultiplier = PreviewLabs.PlayerPrefs.GetInt("starMultiplier", 1) * multiplier;
	}
	
	/// <summary>
	/// Restores the saved base value with no temporary factor.
	/// </summary>
	public void ResetStarMultiplier() {
		starMultiplier = PreviewLabs.PlayerPrefs.GetInt("starMultiplier", 1);
	}
	
	public void ResetScoreMultiplier() {
		scoreMultiplier = PreviewLabs.PlayerPrefs.GetInt("scoreMultiplier", 1);
	}
	
	/// <summary>
	/// Tears down the level and loads Menu. ResetStarStreak is posted before NotificationCenter is
	/// cleared, so its observers still receive it.
	/// </summary>
	public void ExitLevel() {
		if (Debug.isDebugBuild) {
			Debug.Log("Removing all recognizers");
		}
		
		NotificationCenter.DefaultCenter.PostNotification(this, "ResetStarStreak");
		
		CancelInvoke();
		
		StopAllCoroutines();
		
		// Removes every observer, so no handler from this scene runs after the load.
		NotificationCenter.DefaultCenter.Clear();
		
		if (sql != null && sql.IsConnectionOpen()) {
			sql.CloseSqlConnection();
		}
		
		// Saves last, best and lifetime stats and the totals before the scene changes.
		SavePlayerPrefs();
		
		Application.LoadLevel("Menu");
	}
	
	/// <summary>
	/// Shows the game in a newly chosen language: the strings and fonts are read again for it and
	/// the menu is loaded anew, so that every text is set again.
	/// </summary>
	public void ResetGame() {
		GameStrings.Refresh();
		Singlet<GameFonts>.Instance.Refresh();
		ExitLevel();
	}
	
	/// <summary>
	/// Logs the unfinished run to analytics, folds its score into gameStats and exits to the menu.
	/// Stars are not added on a quit.
	/// </summary>
	public void QuitLevel() {
		//Flurry click logging
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Level", activeLevel);
		parameters.Add("Level Completed", false.ToString());
		parameters.Add("First Time Playing", (levelCompleted == 0) ? "True" : "False");
		parameters.Add("Time Played", GetGameElapsedTime().ToString());
		parameters.Add("Revives Used", playStats.revives.ToString());
		parameters.Add("Stars Collected", playStats.stars.ToString());
		parameters.Add("Score", playStats.score.ToString());
		parameters.Add("Enemy Takedowns", playStats.enemies.ToString());
		// The current module is looked up by the motor's currentModuleIndex in
		// LevelBuilder.activeModules.
		parameters.Add("Module Name", Singlet<LevelBuilder>.Instance.activeModules[playerMotor.currentModuleIndex].name);
		parameters.Add("Module Index", (playerMotor.modulesCrossed - 1).ToString());
		
		NerdFlurry.Instance.LogEvent("Level_Ended", parameters, false);
		NerdFlurry.Instance.EndTimedEvent("Level_Started");
			
			
		// Time is forced back to 1, so the menu does not keep a paused or slowed scale.
		ResetTimeScale(true);
		
		levelCompleted = 0;
		
		PreviewLabs.PlayerPrefs.SetInt("toMenuFrom", (int) ExitFrom.Quit);
		
		// Must happen before ExitLevel, whose SavePlayerPrefs stores gameStats.score.
		gameStats.score += playStats.score;
		
		ExitLevel();
	}
	
	/// <summary>
	/// gameStarted is set false first, which stops FixedUpdate from adding time and distance.
	/// </summary>
	private void OnLevelComplete () {
		gameStarted = false;
		
		// Runs before the parameters are built, so levelCompleted already includes this
		// completion.
		MarkLevelCompleted();
		
		//Flurry click logging
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Level", activeLevel);
		parameters.Add("Level Completed", true.ToString());
		parameters.Add("First Time Playing", (levelCompleted == 0) ? "True" : "False");
		parameters.Add("Time Played", GetGameElapsedTime().ToString());
		parameters.Add("Revives Used", playStats.revives.ToString());
		parameters.Add("Stars Collected", playStats.stars.ToString());
		parameters.Add("Score", playStats.score.ToString());
		parameters.Add("Enemy Takedowns", playStats.enemies.ToString());
		parameters.Add("Objectives Completed", playStats.objectivesCompleted.ToString());
		
		NerdFlurry.Instance.LogEvent("Level_Ended", parameters, false);
		NerdFlurry.Instance.EndTimedEvent("Level_Started");
	}
	
	/// <summary>
	/// Reads the level's ID and completion count by file name, stores the count plus one and
	/// records how the menu is reached. If no row matches, nothing changes.
	/// </summary>
	public void MarkLevelCompleted() {
		sql = OpenDB();
		SqliteDataReader reader = sql.ExecuteQuery("SELECT LevelID, LevelCompleted FROM Levels WHERE LevelFile = '" + SqlEscape(activeLevel) + "'");
		
		if (reader.Read()) {
			lastCompletedLevelID = reader.GetInt16(0);
			levelCompleted = reader.GetInt16(1) + 1;
			
			// levelCompleted goes from 0 to 1 on a first completion, which selects
			// CompleteFirstTime below.
			sql.ExecuteNonQuery("UPDATE Levels SET LevelCompleted = " + levelCompleted + " WHERE LevelID = '" + lastCompletedLevelID + "'");
			
			if (levelCompleted == 1) {
				PreviewLabs.PlayerPrefs.SetInt("toMenuFrom", (int) ExitFrom.CompleteFirstTime);
			} else {
				PreviewLabs.PlayerPrefs.SetInt("toMenuFrom", (int) ExitFrom.CompleteRepeat);
			}
		}
		
		// The connection is closed afterward. The sql field stays set, and OpenDB reopens it when
		// next needed.
		reader.Close();
		reader = null;
		
		sql.CloseSqlConnection();
	}
	
	/// <summary>
	/// Adds the run's stars and score to the totals and saves them.
	/// </summary>
	private void OnSurpriseEnded() {
		gameStats.stars += playStats.stars;
		gameStats.score += playStats.score;
		
		SavePlayerPrefs();
	}
	
	public void SavePlayerPrefs() {
		// Order matters: SaveLifetimeStats copies gameStats.score, so callers add the run's score
		// to gameStats before calling this.
		SetLastStats(playStats);
		SaveBestStats();
		SaveLifetimeStats();
		
		// store character info
		PreviewLabs.PlayerPrefs.SetString("selectedCharacter", selectedCharacter);
		
		// store level info
		PreviewLabs.PlayerPrefs.SetInt("levelCompleted", levelCompleted);
		
		PreviewLabs.PlayerPrefs.SetInt("lastCompletedLevelID", lastCompletedLevelID);
		
		// store stats
		PreviewLabs.PlayerPrefs.SetInt("score", gameStats.score);
		PreviewLabs.PlayerPrefs.SetInt("stars", gameStats.stars);
	}
	
	/// <summary>
	/// Reads the copy that SetLastStats wrote under lastPlayStats.
	/// </summary>
	public PlayStats GetLastStats() {
		return (PlayStats) PlayerPrefsSerializer.Load<PlayStats>("lastPlayStats");
	}
	
	public void SetLastStats(PlayStats stats) {
		PlayerPrefsSerializer.Save("lastPlayStats", (PlayStats) stats);
	}
	
	/// <summary>
	/// Merges the run into the saved best record field by field. Most fields keep the larger value.
	/// revives, struggleFailed and stung keep the smaller one.
	/// </summary>
	public void SaveBestStats() {
		PlayStats stats = GetBestStats();
		
		if (stats == null) {
			stats = new PlayStats();
		}
		
		// The level ID is copied only together with a new best score, so it names the level where
		// that score was set.
		if (stats.score < playStats.score) {
			stats.levelID = playStats.levelID;
			stats.score = playStats.score;
		}
		
		// Elapsed time and its start and end times are only kept for levels that are both endless
		// and timed.
		if (Singlet<LevelBuilder>.Instance.IsEndless && timedLevel && stats.elapsedTime < playStats.elapsedTime) {
			stats.elapsedTime = playStats.elapsedTime;
			stats.startTime = playStats.startTime;
			stats.endTime = playStats.endTime;
		}
		
		if (stats.stars < playStats.stars) {
			stats.stars = playStats.stars;
		}
		if (stats.giantStars < playStats.giantStars) {
			stats.giantStars = playStats.giantStars;
		}
		if (stats.surprises < playStats.surprises) {
			stats.surprises = playStats.surprises;
		}
		if (stats.collectableItems < playStats.collectableItems) {
			stats.collectableItems = playStats.collectableItems;
		}
		if (stats.collectors < playStats.collectors) {
			stats.collectors = playStats.collectors;
		}
		if (stats.guards < playStats.guards) {
			stats.guards = playStats.guards;
		}
		if (stats.flyers < playStats.flyers) {
			stats.flyers = playStats.flyers;
		}
		if (stats.syncedTakeDowns < playStats.syncedTakeDowns) {
			stats.syncedTakeDowns = playStats.syncedTakeDowns;
		}
		if (stats.goldenEnemies < playStats.goldenEnemies) {
			stats.goldenEnemies = playStats.goldenEnemies;
		}
		if (stats.stomps < playStats.stomps) {
			stats.stomps = playStats.stomps;
		}
		if (stats.pitStomps < playStats.pitStomps) {
			stats.pitStomps = playStats.pitStomps;
		}
		if (stats.wallRuns < playStats.wallRuns) {
			stats.wallRuns = playStats.wallRuns;
		}
		if (stats.flyerRides < playStats.flyerRides) {
			stats.flyerRides = playStats.flyerRides;
		}
		if (stats.rocketBoosts < playStats.rocketBoosts) {
			stats.rocketBoosts = playStats.rocketBoosts;
		}
		if (stats.starSpeed < playStats.starSpeed) {
			stats.starSpeed = playStats.starSpeed;
		}
		if (stats.magnets < playStats.magnets) {
			stats.magnets = playStats.magnets;
		}
		if (stats.multipliers < playStats.multipliers) {
			stats.multipliers = playStats.multipliers;
		}
		if (stats.shields < playStats.shields) {
			stats.shields = playStats.shields;
		}
		// Fewer revives count as better, so the best keeps the smallest count.
		if (stats.revives > playStats.revives) {
			stats.revives = playStats.revives;
		}
		if (stats.highestStreak < playStats.highestStreak) {
			stats.highestStreak = playStats.highestStreak;
		}
		if (stats.streakCount < playStats.streakCount) {
			stats.streakCount = playStats.streakCount;
		}
		if (stats.objectivesCompleted < playStats.objectivesCompleted) {
			stats.objectivesCompleted = playStats.objectivesCompleted;
		}
		if (stats.quickEvades < playStats.quickEvades) {
			stats.quickEvades = playStats.quickEvades;
		}
		if (stats.inAirMoves < playStats.inAirMoves) {
			stats.inAirMoves = playStats.inAirMoves;
		}
		if (stats.swipeUp < playStats.swipeUp) {
			stats.swipeUp = playStats.swipeUp;
		}
		if (stats.swipeDown < playStats.swipeDown) {
			stats.swipeDown = playStats.swipeDown;
		}
		if (stats.swipeLeft < playStats.swipeLeft) {
			stats.swipeLeft = playStats.swipeLeft;
		}
		if (stats.swipeRight < playStats.swipeRight) {
			stats.swipeRight = playStats.swipeRight;
		}
		if (stats.maxSpeed < playStats.maxSpeed) {
			stats.maxSpeed = playStats.maxSpeed;
		}
		if (stats.crystals < playStats.crystals) {
			stats.crystals = playStats.crystals;
		}
		if (stats.sinkHoles < playStats.sinkHoles) {
			stats.sinkHoles = playStats.sinkHoles;
		}
		// Fewer failed struggles count as better.
		if (stats.struggleFailed > playStats.struggleFailed) {
			stats.struggleFailed = playStats.struggleFailed;
		}
		if (stats.stingers < playStats.stingers) {
			stats.stingers = playStats.stingers;
		}
		// Fewer stings count as better.
		if (stats.stung > playStats.stung) {
			stats.stung = playStats.stung;
		}
		if (stats.distance < playStats.distance) {
			stats.distance = playStats.distance;
		}
		if (stats.levelDuration < playStats.levelDuration) {
			stats.levelDuration = playStats.levelDuration;
		}
		if (stats.paused < playStats.paused) {
			stats.paused = playStats.paused;
		}
		if (stats.musicMuted < playStats.musicMuted) {
			stats.musicMuted = playStats.musicMuted;
		}
		if (stats.soundMuted < playStats.soundMuted) {
			stats.soundMuted = playStats.soundMuted;
		}
		if (stats.starsGenerated < playStats.starsGenerated) {
			stats.starsGenerated = playStats.starsGenerated;
		}
		if (stats.obstacleGenerated < playStats.obstacleGenerated) {
			stats.obstacleGenerated = playStats.obstacleGenerated;
		}
		if (stats.powerupsGenerated < playStats.powerupsGenerated) {
			stats.powerupsGenerated = playStats.powerupsGenerated;
		}
		if (stats.modulesPlayed < playStats.modulesPlayed) {
			stats.modulesPlayed = playStats.modulesPlayed;
		}
		if (stats.portal < playStats.portal) {
			stats.portal = playStats.portal;
		}
		if (stats.portalTime < playStats.portalTime) {
			stats.portalTime = playStats.portalTime;
		}
		
		SetBestStats(stats);
	}
	
	public void SetBestStats(PlayStats stats) {
		PlayerPrefsSerializer.Save("bestPlayStats", (PlayStats) stats);
	}
	
	public PlayStats GetBestStats() {
		return (PlayStats) PlayerPrefsSerializer.Load<PlayStats>("bestPlayStats");
	}
	
	public void SetLifetimeStats(PlayerStats stats) {
		PlayerPrefsSerializer.Save("lifePlayStats", (PlayerStats) stats);
	}
	
	/// <summary>
	/// Adds the run's counters to the lifetime record. With no saved record, a new one is made and
	/// stamped with its first play date.
	/// </summary>
	public void SaveLifetimeStats() {
		PlayerStats stats = GetLifetimeStats();
		
		if (stats == null) {
			stats = new PlayerStats();
			stats.firstPlayDate = System.DateTime.Now;
		}
		
		stats.collectableItems += playStats.collectableItems;
		stats.collectors += playStats.collectors;
		stats.distance += playStats.distance;
		stats.flyerRides += playStats.flyerRides;
		stats.flyers += playStats.flyers;
		stats.giantStars += playStats.giantStars;
		stats.guards += playStats.guards;
		
		stats.lastLevelPlayed = playStats.levelID;
		stats.lastPlayDate = System.DateTime.Now;
		
		stats.modulesPlayed += playStats.modulesPlayed;
		stats.obstacleBreaks += playStats.obstacles;
		stats.pitsStomps += playStats.pitStomps;
		stats.revives += playStats.revives;
		stats.rocketBoosts += playStats.rocketBoosts;
		// The score is overwritten with the running total in gameStats, not added to.
		stats.score = gameStats.score;
		stats.stars += playStats.stars;
		stats.stomps += playStats.stomps;
		stats.surprises += playStats.surprises;
		
		stats.enemies += playStats.enemies;
		
		stats.totalPlayTime += playStats.elapsedTime;
		
		stats.wallRuns += playStats.wallRuns;
		
		stats.fails += playStats.fails;
		
		stats.failByLaser += playStats.failByLaser;
		
		stats.portals += playStats.portal;
		stats.portalTime += playStats.portalTime;
		
		stats.stung += playStats.stung;
		
		stats.quickEvades += playStats.quickEvades;
		
		// The highest streak keeps the maximum rather than a sum.
		if (stats.highestStreak < playStats.highestStreak) {
			stats.highestStreak = playStats.highestStreak;
		}
		
		SetLifetimeStats(stats);
	}
	
	/// <summary>
	/// SaveLifetimeStats treats a null result as no saved record.
	/// </summary>
	public PlayerStats GetLifetimeStats() {
		return (PlayerStats) PlayerPrefsSerializer.Load<PlayerStats>("lifePlayStats");
	}
	
	#endregion
	
	#region Level Management
	/// <summary>
	/// Bumps the lifetime replay count, folds the run into the totals and reloads the current
	/// scene.
	/// </summary>
	public void RestartLevel() {
		int oldCount = PreviewLabs.PlayerPrefs.GetInt("lifetimeReplayCount", 0);
		
		PreviewLabs.PlayerPrefs.SetInt("lifetimeReplayCount", oldCount + 1);
		
		gameStats.score += playStats.score;
		// && binds tighter than ||. Stars are added for endless levels, or when the level has
		// ended and was completed with this level as the last one completed.
		if (Singlet<LevelBuilder>.Instance.IsEndless || levelEnded && levelCompleted > 0 && lastCompletedLevelID == activeLevelID) {
			gameStats.stars += playStats.stars;
		}
		
		// Time is forced back to 1 before the scene reloads.
		ResetTimeScale(true);
		
		NotificationCenter.DefaultCenter.PostNotification(this, "ResetStarStreak");
		
		StopAllCoroutines();
		CancelInvoke();
		
		FlushAndClear();
		
		// The next Awake sees RestartLevel here and adds one to playStats.replays.
		PreviewLabs.PlayerPrefs.SetInt("lastGameFlowAction", (int) GameFlowAction.RestartLevel);
		
		Application.LoadLevel(Application.loadedLevel);
	} 
	
	/// <summary>
	/// Keyboard time control: Comma lowers the scale by 0.1 while it is above 0, Period raises it
	/// by 0.1, and Slash sets it to 1.
	/// </summary>
	public void ScaleTime() {
		if (Input.GetKeyDown(KeyCode.Comma)) {
			if (Time.timeScale > 0) {
				Time.timeScale -= 0.1f;
			}
		} else if (Input.GetKeyDown(KeyCode.Period)) {
			Time.timeScale += 0.1f;
		} else if (Input.GetKeyDown(KeyCode.Slash)) {
			Time.timeScale = 1;
		}
		// Runs on every call, even without a key, and keeps the physics step in proportion to the
		// scale. lastTimeScale is not updated.
		Time.fixedDeltaTime = fixedDeltaTime * Time.timeScale;
		Time.maximumDeltaTime = maximumDeltaTime * Time.timeScale;
	}
	
	/// <summary>
	/// Adds the motor's distance to the run and scores one point per whole unit. At 0.4 per step,
	/// the third step reaches 1.2, scores 1 (times the multiplier) and carries 0.2.
	/// </summary>
	private void UpdateGameDistance() {
		float dist = playerMotor.GetDistanceCrossed();
		
		playStats.distance += dist;
		distanceWholeUnits += dist;
		
		if (distanceWholeUnits >= 1f) {
			float whole = Mathf.Floor(distanceWholeUnits);
			AddScore((int) whole); //distance score counts at 1 unit
			distanceWholeUnits -= whole;
		}
	}
	
	/// <summary>
	/// Ends the boost and relocks the meter through StopUsingStarStreak, fails the tutorial if one
	/// is active, and pauses music.
	/// </summary>
	private void OnPlayerDead() {
		ResetTimeScale(true);
		
		if (tutorialActive && tutorial != null) {
			tutorial.Fail();
		}
		
		StopUsingStarStreak();
		
		if (MasterAudio.SoundsReady) {
			MasterAudio.PausePlaylist("MusicPlaylistController");
			MasterAudio.PlaySoundAndForget("die");
		}
	}
	
	/// <summary>
	/// Writes pending prefs and forces a garbage collection.
	/// </summary>
	private void FlushAndClear() {
		PreviewLabs.PlayerPrefs.Flush();
		System.GC.Collect();
	}
	
	public void SpawnPlayer () {
		// Loads the prefab from Resources at "Characters/" plus selectedCharacter and tags the
		// instance as Player.
		playerTransform = (Instantiate(Resources.Load("Characters/" + selectedCharacter)) as GameObject).transform;
		playerTransform.tag = "Player";
		playerMotor = playerTransform.GetComponent<CharacterMotor>();
		// cam must already be set, and the prefab needs a child named cameraTarget.
		cam.target = playerTransform.Find("cameraTarget");
	}
	
	/// <summary>
	/// Places the player back on a module free of obstacles, clears nearby obstacles, counts the
	/// revive and brings the music back.
	/// </summary>
	private void OnRespawn() {
		// Flush Memory
		FlushAndClear();
		
		// move player back and enable
		LevelBuilder lb = Singlet<LevelBuilder>.Instance;
		
		int activeIndex = playerMotor.currentModuleIndex;
		
		Transform trans = lb.activeModules[activeIndex];
		LevelModule lm = trans.GetComponent<LevelModule>();
		
		// flurry
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Level", activeLevel);
		parameters.Add("Revives Needed", GetRevivesNeeded().ToString());
		// The index logged counts modules already unloaded: modulesLoaded minus modulesOnScreen
		// plus the current index.
		parameters.Add("Module Index", ((lb.modulesLoaded - lb.modulesOnScreen) + playerMotor.currentModuleIndex).ToString());
		parameters.Add("Module Name", trans.name);
		NerdFlurry.Instance.LogEvent("Player_Revived", parameters, false);
		
		bool foundSafe = false;
		
		// Walks back from the current module while it holds obstacles and is not a set switch.
		// From index 3, with modules 3 and 2 blocked and 1 clear, it stops at 1.
		while (activeIndex > 0) {
			trans = lb.activeModules[activeIndex];
			lm = trans.GetComponent<LevelModule>();
			if (!lm.moduleSetSwitch && lb.IsActiveModuleObstacle(activeIndex)) {
				activeIndex--;
			} else {
				foundSafe = true;
				break;
			}
		}
		
		if (!foundSafe) {
			trans = lb.activeModules[activeIndex];
			lm = trans.GetComponent<LevelModule>();
		}
		
		// If even module 0 is blocked, a road module from the same set is inserted at the start
		// and used instead. modulesCrossed is lowered by one to match the new module.
		if (!foundSafe && !lm.moduleSetSwitch && lb.IsActiveModuleObstacle(activeIndex)) {
			lb.InsertModuleAtStart(lb.moduleSets[lm.moduleSetNumber].roadModules[0]);
			
			playerMotor.modulesCrossed--;
			
			trans = lb.GetActiveModule(0);
		}
		
		Vector3 forward = trans.forward;
		
		// player position fixed at 2.5
		Vector3 pos = trans.position + (2.5f * forward);
		
		// remove consecutive obstacles
		obstacleManager.RemoveConsecutiveByParent(trans);
		// Clears obstacles around the spawn point, 2.5 units along the module's forward from its
		// position.
		obstacleManager.Remove(pos, 10);
		
		playerMotor.Initialize(pos, forward);
		
		playStats.revives++;
		
		if (MasterAudio.SoundsReady) {
			PlaylistController r = PlaylistController.InstanceByName("MusicPlaylistController");
			// Volume is set to 0, so the fade below rises from silence to full over one second.
			r.PlaylistVolume = 0f;
			
			int index = -1;
			
			// Finds the current clip's position in the playlist. If it is not found, the index
			// stays -1 and clip 2 is queued.
			for (int i = 0; i < r.CurrentPlaylist.MusicSettings.Count; i++) {
				if (r.CurrentPlaylistClip == r.CurrentPlaylist.MusicSettings[i].clip) {
					index = i;
					break;
				}
			}
			
			// If music had already reached the third clip or later, it fades back in. Otherwise
			// clip 2 is queued.
			if (index >= 2) {
				MasterAudio.FadePlaylistToVolume("MusicPlaylistController", 1f, 1f);
				MasterAudio.ResumePlaylist("MusicPlaylistController");
			} else {
				MasterAudioExtensions.QueuePlaylistClip("MusicPlaylistController", 2);
			}
		}
	}
	
	/// <summary>
	/// Reuses an open connection and opens a new one when none exists or the old one is closed.
	/// Callers store the result in sql.
	/// </summary>
	public SQLite OpenDB() {
		if (sql == null || !sql.IsConnectionOpen()) {
			sql = new SQLite(GameParameters.Instance.dbName);
		}
		
		return sql;
	}
	
	/// <summary>
	/// Doubles single quotes for SQL string literals, so it's becomes it''s. null passes through as
	/// null.
	/// </summary>
	private static string SqlEscape(string value) {
		return value == null ? null : value.Replace("'", "''");
	}
	
	public void SetLevel(string levelName) {
		activeLevel = levelName;
		
		// In the menu only the name is stored, and no ID is looked up.
		if (mainMenuActive == false) {
			sql = OpenDB();
			
			activeLevelID = sql.ExecuteScalar("SELECT LevelID FROM Levels WHERE LevelFile = '" + SqlEscape(activeLevel) + "'");
			
			if (activeLevelID == 0 && Debug.isDebugBuild) {
				Debug.LogWarning("Couldn't get LevelID from Database for LevelFile '" + activeLevel + "'");
			}
		}
	}
	
	public void SetCharacter(string name, Transform trans = null) {
		selectedCharacter = name;
		
		if (trans != null) {
			playerTransform = trans;
		}
		
		// The choice is saved to prefs at once, not just in SavePlayerPrefs.
		PreviewLabs.PlayerPrefs.SetString("selectedCharacter", selectedCharacter);
	}

	#region Game Flow
	/// <summary>
	/// Starts the active level, as called by the StartLevel notification the menu registers.
	/// </summary>
	public void StartLevel() {
		StartLevel(activeLevel);
	}
	
	public void StartLevel(string levelName) {
		// Schedules a timed exit from the menu: music fades at 0.5 s, the screen transition plays
		// at 2.3 s and the level loads at 3.8 s. Invoke delays run in scaled time.
		if (startingLevel == false) {
			startingLevel = true;
			
			SetLevel(levelName);
			
			// Clears any pending Invoke calls, such as the delayed mute toggles, before scheduling
			// the exit steps.
			CancelInvoke();
			
			Invoke("PlayExitMenuMusic", 0.5f);
			
			Invoke("PlayScreenTransition", 2.3f);
			
			Invoke("ExitMenuWhenReady", 3.8f);
			
			PreviewLabs.PlayerPrefs.SetInt("lastGameFlowAction", (int) GameFlowAction.ToLevel);
			
			NerdFlurry.Instance.EndTimedEvent("Main_Menu");
		}
	}
	
	/// <summary>
	/// Fades every playlist to silence over one second and plays the exit sound.
	/// </summary>
	private void PlayExitMenuMusic () {
		MasterAudio.FadeAllPlaylistsToVolume(0f, 1f);
		MasterAudio.PlaySound("PlayerExit", 1f, null, 0.7f);
	}
	
	private IEnumerator LoadLevelAsync(string levelToLoad) {
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		
		asyncOp = Application.LoadLevelAsync(levelToLoad);
		// While allowSceneActivation is false, Unity holds progress at 0.9 and isDone stays false
		// until activation is allowed.
		asyncOp.allowSceneActivation = false;
		
		if (Debug.isDebugBuild) {
			Debug.Log("Loading Level - UNITY WILL CRASH IF YOU STOP EDITOR NOW");
		}
		
		yield return asyncOp;
	}
	
	/// <summary>
	/// Polls asyncOp once per frame and logs progress until it reports done.
	/// </summary>
	private IEnumerator CheckLevelLoadProgress() {
		bool doneLoadingScene = false;
		
		while(doneLoadingScene == false) {
			if (asyncOp != null) {
				if (Debug.isDebugBuild) {
					Debug.Log("Scene Load Progress: "+(asyncOp.progress * 100).ToString());
				}
				
				if (asyncOp.isDone) {
					doneLoadingScene = true;
					
					if (Debug.isDebugBuild) {
						Debug.Log("SCENE DONE LOADING!");
					}
					
					yield break;
				}
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Returns the UICameraMask on the first child of the object tagged UICamera, or null when no
	/// such object exists.
	/// </summary>
	public UICameraMask GetScreenTransition() {
		GameObject uiCamera = GameObject.FindGameObjectWithTag("UICamera");
		
		if (uiCamera != null) {
			Transform transition = uiCamera.transform.GetChild(0);
			if (transition != null) {
				return transition.GetComponent<UICameraMask>();
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Plays the mask transition in reverse by turning its object on.
	/// </summary>
	private void PlayScreenTransition() {
		UICameraMask transition = GetScreenTransition();
		
		if (transition != null) {
			transition.reverse = true;
			
			transition.gameObject.SetActive(true);
		}
	}
	
	private void ExitMenuWhenReady () {
		// Removes observers, coroutines, invokes and sounds, and closes the database before the
		// synchronous load.
		NotificationCenter.DefaultCenter.Clear();
		StopAllCoroutines();
		CancelInvoke();
		
		MasterAudio.StopEverything();
		
		if (sql != null && sql.IsConnectionOpen()) {
			sql.CloseSqlConnection();
		}
		
		if (Debug.isDebugBuild) {
			Debug.Log("Will now switch scenes");
		}
		
		Application.LoadLevel(activeLevel);
	}
	#endregion
	
	#endregion

	public float GetGameElapsedTime() {
		return playStats.elapsedTime;
	}
	
	/// <summary>
	/// True when at least one matching objective row exists.
	/// </summary>
	public bool HasLevelObjective(int levelID, string objective = null) {
		if (GetLevelObjectiveCount(levelID, objective) > 0) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Counts objective rows for the level. A non-null objective also filters by CompareFactor.
	/// </summary>
	public int GetLevelObjectiveCount(int levelID, string objective = null) {
		sql = OpenDB();
		
		string sqlQuery = "SELECT COUNT(LevelID) FROM ObjectiveCompareFactors WHERE LevelID = " + levelID;
		
		if (objective != null) {
			sqlQuery += " AND CompareFactor = '" + SqlEscape(objective) + "'";
		}
		
		return sql.ExecuteScalar(sqlQuery);
	}
	
	/// <summary>
	/// Reads only the first matching row. When no row matches, it returns true.
	/// </summary>
	public bool IsLevelObjectiveComplete(int levelID, string objective = null) {
		sql = OpenDB();
		
		string sqlQuery = "SELECT ObjectiveComplete FROM ObjectiveCompareFactors WHERE LevelID = " + levelID;
		
		if (objective != null) {
			sqlQuery += " AND CompareFactor = '" + SqlEscape(objective) + "'";
		}
		
		SqliteDataReader q = sql.ExecuteQuery(sqlQuery);
		
		if (q.Read()) {
			return q.GetBoolean(0);
		}
		
		return true;
	}
	
	public int GetLevelCompletedCount() {
		return GetLevelCompletedCount(activeLevelID);
	}
	
	/// <summary>
	/// Returns the LevelCompleted column for the level, as read through ExecuteScalar.
	/// </summary>
	public int GetLevelCompletedCount (int levelID) {
		sql = OpenDB();
		
		return sql.ExecuteScalar("SELECT LevelCompleted FROM Levels WHERE LevelID = " + levelID);
	}
	
	/// <summary>
	/// Reads the PlayStats member named by factor through reflection, checking fields before
	/// properties, turns its value into an int and compares it with value. For example, factor
	/// stars, operand GE, value 100 and 120 stars give true.
	/// </summary>
	public bool IsObjectiveNowComplete(string factor, string operand, int value) {
		int playValue = 0;
		
		PropertyInfo pInfo = playStats.GetType().GetProperty(factor);
		FieldInfo fInfo = playStats.GetType().GetField(factor);
		
		MemberInfo obj = fInfo;
		
		if (obj == null) {
			obj = playStats.GetType().GetProperty(factor);
		}
		
		if (obj.MemberType == MemberTypes.Field) {
			fInfo = (FieldInfo) obj;
			
			if (fInfo == null) {
				if (Debug.isDebugBuild) {
					Debug.LogWarning("PlayStats Field " + factor + " was not found. Objective Skipped.");
				}
				return false;
			}
			
			// bool members count as 1, float members are truncated (12.9 becomes 12), and other
			// non-int, non-byte members are unboxed as ushort, so they must be ushort.
			if (fInfo.FieldType == typeof(bool)) {
				playValue = 1;//bool
			} else if (fInfo.FieldType == typeof(float)) {
				playValue = (int) ((float) fInfo.GetValue(playStats));// float
			} else if (fInfo.FieldType == typeof(int)) {
				playValue = (int) fInfo.GetValue(playStats);//int
			} else if (fInfo.FieldType == typeof(byte)) {
				playValue = (byte) fInfo.GetValue(playStats);
			} else {
				playValue = (ushort) fInfo.GetValue(playStats);
			}
			
		} else if (obj.MemberType == MemberTypes.Property) {
			pInfo = (PropertyInfo) obj;
			
			if (pInfo == null) {
				if (Debug.isDebugBuild) {
					Debug.LogWarning("PlayStats Property " + factor + " was not found. Objective Skipped.");
				}
				return false;
			}
			
			// A property with no getter leaves playValue at 0.
			if (pInfo.CanRead) {
				if (pInfo.PropertyType == typeof(bool)) {
					playValue = 1;//bool
				} else if (pInfo.PropertyType == typeof(float)) {
					playValue = (int) ((float) pInfo.GetValue(playStats, null));// float
				} else if (pInfo.PropertyType == typeof(int)) {
					playValue = (int) pInfo.GetValue(playStats, null);//int
				} else if (pInfo.PropertyType == typeof(byte)) {
					playValue = (byte) pInfo.GetValue(playStats, null);
				} else {
					playValue = (ushort) pInfo.GetValue(playStats, null);
				}
			}
		}
		
		if (Debug.isDebugBuild) {
			Debug.Log(factor + " " + playValue.ToString() + " " + operand + " " + value.ToString());
		}
		// The member's value is the left side, so LT means it must be below value.
		return CompareValues (operand, playValue, value);
	}
	
	/// <summary>
	/// Operand codes are compared case-sensitively.
	/// </summary>
	public bool CompareValues (string operand, int firstValue, int secondValue) {
		// LE = less than or equal to
		// GE = greater than or equal to
		// EQ = equal to
		// NE = not equal to
		// LT = less than
		// GT = greater than
		
		if (operand == "LE") {
			if (firstValue <= secondValue) {
				return true;
			}
		} else if (operand == "GE") {
			if (firstValue >= secondValue) {
				return true;
			}
		} else if (operand == "EQ") {
			if (firstValue == secondValue) {
				return true;
			}
		} else if (operand == "NE") {
			if (firstValue != secondValue) {
				return true;
			}
		} else if (operand == "LT") {
			if (firstValue < secondValue) {
				return true;
			}
		} else if (operand == "GT") {
			if (firstValue > secondValue) {
				return true;
			}
		}
		
		// Any operand not listed above gives false.
		return false;
	}
	
	/// <summary>
	/// Sums completed objectives across all levels and levels completed at least once. Seven
	/// objectives and four levels give 11.
	/// </summary>
	public int GetCompletedObjectivesCount() {
		sql = OpenDB();
		
		int objectiveCount = sql.ExecuteScalar("SELECT COUNT(ObjectiveComplete) FROM LevelObjectives WHERE ObjectiveComplete = 1");
		
		int levelCount = sql.ExecuteScalar("SELECT COUNT(LevelCompleted) FROM Levels WHERE LevelCompleted > 0");
		
		return levelCount + objectiveCount;
	}
	
	/// <summary>
	/// The +1 makes the result at least 1 even when no row matches.
	/// </summary>
	public int GetCompletedObjectivesCount(int theLevelId) {
		sql = OpenDB();
		
		return sql.ExecuteScalar("SELECT COUNT(ObjectiveComplete) FROM LevelObjectives WHERE LevelID = " + theLevelId + " AND LevelCompleted = 1 AND ObjectiveComplete = 1") + 1;
	}
	
	/// <summary>
	/// Saves and disables the tutorial during a speed boost. SpeedInactive restores it, so the two
	/// are expected to alternate.
	/// </summary>
	private void SpeedActive() {
		reactivateTutorial = tutorialActive;
		
		tutorialActive = false;
	}
	
	private void SpeedInactive() {
		tutorialActive = reactivateTutorial;
	}
	
	/// <summary>
	/// Flips MasterAudio's playlist mute and the flag together, so both stay in step.
	/// </summary>
	public void ToggleMuteMusic () {
		MasterAudio.ToggleMuteAllPlaylists();
		
		musicMuted = !musicMuted;
		
		// Only mutes during a level are counted in the run's stats.
		if (musicMuted && mainMenuActive == false) {
			playStats.musicMuted++;
		}
		
		NotificationCenter.DefaultCenter.PostNotification(this, "ToggleMuteMusic");
	}
	
	/// <summary>
	/// Mutes or unmutes the three sound-effect buses together. Music is handled separately by
	/// ToggleMuteMusic.
	/// </summary>
	public void ToggleMuteSound () {
		if (soundMuted) {
			MasterAudio.UnmuteBus("EventSounds");
			MasterAudio.UnmuteBus("CharacterSounds");
			MasterAudio.UnmuteBus("PlayerSounds");
			
			soundMuted = false;
		} else {
			MasterAudio.MuteBus("EventSounds");
			MasterAudio.MuteBus("CharacterSounds");
			MasterAudio.MuteBus("PlayerSounds");
			
			soundMuted = true;
			
			// Only mutes during a level are counted. Unmutes are not counted.
			if (mainMenuActive == false) {
				playStats.soundMuted++;
			}
		}
		
		NotificationCenter.DefaultCenter.PostNotification(this, "ToggleMuteSound");
	}
	
	/// <summary>
	/// Restarts the analytics session after the app returns. In a level that was running with the
	/// player alive, it posts PauseGame so play resumes in the pause menu.
	/// </summary>
	void RecoverFromApplicationPause() {
		NerdFlurry.Instance.StartSession(FLURRY_API);
		
		if (Debug.isDebugBuild) {
			Debug.Log("gameStarted: " + gameStarted + " gamePaused: " + gamePaused);
		}
		
		// In the menu, UnPauseGame is posted instead.
		if (mainMenuActive) {
			NotificationCenter.DefaultCenter.PostNotification(this, "UnPauseGame");
		} else if (gameStarted && !playerMotor.state.dead && !gamePaused) {
			NotificationCenter.DefaultCenter.PostNotification(this, "PauseGame");
		}
		
		if (Debug.isDebugBuild) {
			Debug.Log("RESUMING...");
		}
		
		// Registers for push notifications once, then stores false so later resumes skip it.
		if (PreviewLabs.PlayerPrefs.GetBool("registerPushNotification", true)) {
			OneSignal.RegisterForPushNotifications();

			
			PreviewLabs.PlayerPrefs.SetBool("registerPushNotification", false);
		}
	}
	
	private void OnApplicationPause(bool paused) {
		if (gamePaused) { //do not interrupt pause when in pause menu
			return;
		}
		
		// Recovery is delayed 0.02 s through Invoke.
		if (paused == false) { 
			Invoke("RecoverFromApplicationPause", 0.02f);
		} else {
			if (mainMenuActive) {
				NotificationCenter.DefaultCenter.PostNotification(this, "PauseGame");
			}
			
			// Saved prefs and the analytics session are closed out when the app goes to the
			// background.
			PreviewLabs.PlayerPrefs.Flush();
			
			NerdFlurry.Instance.EndSession();
			
			if (Debug.isDebugBuild) {
				Debug.Log("PAUSING...");
			}
		}
	}
	
	/// <summary>
	/// Ends the analytics session, closes and clears the database connection, and writes prefs
	/// before exit.
	/// </summary>
	private void OnApplicationQuit() {
		NerdFlurry.Instance.EndSession();
		
		if (sql != null && sql.IsConnectionOpen()) {
			sql.CloseSqlConnection();
			
			sql = null;
		}
		
		PreviewLabs.PlayerPrefs.Flush();
		
		if (Debug.isDebugBuild) {
			Debug.Log("QUITING...");
		}
	}
	
	/// <summary>
	/// Returns the LevelID of the completed level with the highest LevelOrder, which need not be
	/// the largest ID.
	/// </summary>
	public int GetHighestLevelCompletedID() {
		sql = OpenDB();
		
		return sql.ExecuteScalar("SELECT LevelID FROM Levels WHERE LevelCompleted > 0 ORDER BY LevelOrder DESC LIMIT 1");
	}
	
	private void OnLevelEnd () {
		levelEnded = true;
	}
	
	private void OnReviveExpire() {
		gameStarted = false;
	}
	
	/// <summary>
	/// The cost grows with each revive. Revives 0, 1, 2, 3 give 1, 2, 5, 10; from the third on, it
	/// is 5 × (n - 2). skipsFirstRevive lowers n by one first, so 3 revives then need 5.
	/// </summary>
	public int GetRevivesNeeded() {
		int revivesNeeded = playStats.revives + 1;
		
		if (playerMotor.skipsFirstRevive) {
			revivesNeeded--;
		}
		
		if (revivesNeeded >= 3) {
			revivesNeeded = 5 * (revivesNeeded - 2);
		}
		
		return revivesNeeded;
	}
	
	#region Character Level Management
	/// <summary>
	/// Counts the leading thresholds reached, then adds the saved score multiplier minus one. A
	/// highest ID of 10 reaches 1, 2, 4, 7 and 10, giving 6, and a multiplier of 2 makes it 7.
	/// </summary>
	private void SetCharacterLevel() {
		characterLevel = 1;
		
		for (int i = 0; i < m_levelUpAfter.Length; i++) {
			if (highestCompletedLevelID >= m_levelUpAfter[i]) {
				characterLevel++;
			} else {
				break;
			}
		}
		
		characterLevel += (PreviewLabs.PlayerPrefs.GetInt("scoreMultiplier", 1) - 1);
		
		// Only a saved multiplier of 0 with no threshold reached can give 0 here, and the level is
		// then raised to 1.
		if (characterLevel == 0) {
			characterLevel = 1;
		}
		
		PreviewLabs.PlayerPrefs.SetInt("characterLevel", characterLevel);
	}
	
	/// <summary>
	/// Finishes a pending level-up. It raises the level, saves it as both characterLevel and
	/// lastLevelUpPlayed, and may raise the saved score multiplier.
	/// </summary>
	public void LevelUpCharacter() {
		levelingUp = false;
		
		characterLevel++;
		
		PreviewLabs.PlayerPrefs.SetInt("characterLevel", characterLevel);
		PreviewLabs.PlayerPrefs.SetInt("lastLevelUpPlayed", characterLevel);
		
		// Levels beyond the number of thresholds feed the multiplier. Going from 10 to 11 with 9
		// thresholds gives 2, which replaces a saved 1. The scoreMultiplier field itself only
		// picks this up on the next Awake or ResetScoreMultiplier.
		int score = characterLevel - levelUpAfter.Length;
		
		if (score > PreviewLabs.PlayerPrefs.GetInt("scoreMultiplier")) {
			PreviewLabs.PlayerPrefs.SetInt("scoreMultiplier", score);
		}
		
		NotificationCenter.DefaultCenter.PostNotification(this, "LevelUpCharacterComplete");
	}
	
	/// <summary>
	/// Returns the array itself, so changes to its elements affect SetCharacterLevel and the menu's
	/// level-up check.
	/// </summary>
	public int[] levelUpAfter {
		get {return m_levelUpAfter;}
	}
	#endregion
}
