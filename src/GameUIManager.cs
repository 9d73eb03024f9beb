/*
 * Drives the in-game menus from NotificationCenter events, switching panels on and off as a run
 * moves through start, play, pause, death, revive, completion and exit. A level start shows the
 * start menu only the first time, and later starts go straight to game start. A death disables the
 * game menu's colliders and opens the revive menu a second later. An expired revive leads to the
 * replay menu, the completion flow or a quit. Quit, replay and exit first play the camera mask
 * transition in reverse, and their follow-up runs from the mask's OnEnd event. While any mask
 * transition plays, the input manager and EventSystem are switched off.
 */
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using System;

public class GameUIManager : MonoBehaviour {
	public GameObject startMenu;
	public GameObject hideOnDead; //hide pause buttons & star meter if user are dead
	public GameObject powerUps;
	public GameObject reviveMenu;
	public GameObject replayMenu;
	public GameObject pauseMenu;
	public GameObject shopMenu;
	public GameObject gameMenu;
	public GameObject endMenu;
	public GameObject endlessMenu;
	public GameObject speedMeter;
	public GameObject surpriseScreen;
	public SwipeSensitivityGauge sensitivityGauge;
	public Camera mainCam;
	public Camera uiCam;
	public GameObject cameraTransition;
	public UICameraMask cameraMask;
	public GameObject inputManager;
	public GameObject eventSystem;
	/// <summary>
	/// Cached in Start; every handler reads it, so none of them can run before Start has completed.
	/// </summary>
	GameState gameState;
	/// <summary>
	/// Only the first OnLevelStart shows the start menu; each later one posts OnGameStart directly,
	/// so replays skip the menu.
	/// </summary>
	bool firstSpawn = true;
	/// <summary>
	/// Filled in OnPlayerDead and emptied in OnRespawn, so only the colliders this class switched
	/// off are switched back on.
	/// </summary>
	List<Collider> disabledColliders = new List<Collider>();

	/// <summary>
	/// Falls back to a tagged object and the scene's EventSystem, so DisableControls and
	/// EnableControls have targets even when the inspector fields are empty.
	/// </summary>
	void Awake () {
		if (inputManager == null) {
			inputManager = GameObject.FindGameObjectWithTag("UserInputManager");
		}

		if (eventSystem == null) {
			eventSystem = GameObject.FindObjectOfType<EventSystem>().gameObject;
		}
	}
	// Use this for initialization
	void Start () {
		// Each name registered here matches a handler method of the same name in this class.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelStart");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameStart");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRespawn");
		NotificationCenter.DefaultCenter.AddObserver(this, "StartUnPauseCountdown");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerDead");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelEnd");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlaySurprise");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnSurpriseEnded");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnQuitLevel");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnReviveExpire");
		NotificationCenter.DefaultCenter.AddObserver(this, "PauseGame");
		NotificationCenter.DefaultCenter.AddObserver(this, "CompletedAd");
		
		gameState = Singlet<GameState>.Instance;

		if (gameState.speedMeterActive) {
			speedMeter.SetActive(true);
		} else {
			speedMeter.SetActive(false);
		}

		if (mainCam == null) {
			mainCam = Camera.main;
		}

		if (uiCam == null) {
			uiCam = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		}

		if (cameraTransition == null) {
			// With no transition assigned, the UI camera's first child is used, and its
			// UICameraMask is then looked up below.
			cameraTransition = uiCam.transform.GetChild(0).gameObject;
		}

		if (cameraTransition != null) {
			cameraMask = cameraTransition.GetComponent<UICameraMask>();
		}

		// All panels start hidden, and OnLevelStart decides which one appears first.
		HideMenus();

		if (cameraMask != null) {
			// Input and UI events stay off for the whole mask transition, so taps cannot start
			// another action halfway through.
			cameraMask.OnStart += DisableControls;
			cameraMask.OnEnd += EnableControls;
		}

		if (sensitivityGauge == null) {
			sensitivityGauge = GetComponent<SwipeSensitivityGauge>();
		}
	}

	void OnDisable() {
		// Drops a ShowReviveMenu still pending from OnPlayerDead if the object is disabled within
		// that second.
		CancelInvoke();
	}

	//trigger gpu to update text mesh texture
	void HandleTextureRebuilt(Font font) {
		// Finds every Text in the scene that uses the given font and has it refresh against the
		// font's changed texture.
		foreach (Text t in FindObjectsOfType<Text>()) {
			if(t.font == font) {
				t.FontTextureChanged();
			}
		}
	}
	
	void HideMenus() {
		if(Debug.isDebugBuild) Debug.Log("Hiding Menus");
		startMenu.SetActive(false);
		replayMenu.SetActive(false);
		reviveMenu.SetActive(false);
		pauseMenu.SetActive(false);
		gameMenu.SetActive(false);
		endMenu.SetActive(false);
		endlessMenu.SetActive(false);

		// The shop and surprise panels are optional and null-checked; every other panel must be
		// assigned or this throws.
		if (shopMenu != null) {
			shopMenu.SetActive(false);
		}

		if (surpriseScreen != null) {
			surpriseScreen.SetActive(false);
		}
	}

	void DisableControls() {
		inputManager.SetActive(false);
		eventSystem.SetActive(false);
	}

	void EnableControls() {
		inputManager.SetActive(true);
		eventSystem.SetActive(true);
	}

	void OnLevelStart() {
		if (firstSpawn) {
			startMenu.SetActive(true);
			firstSpawn = false;

			if (inputManager != null) {
				// Input stays off while the start menu is up; OnGameStart switches it back on.
				inputManager.SetActive(false);
			}

			//show sensitivity gauge in tutorial
			if (GameParameters.Instance.gaugeSensitivity && sensitivityGauge != null) {
				GaugeSensitivity();
			}

		} else {
			NotificationCenter.DefaultCenter.PostNotification(this, "OnGameStart");
		}
	}
	
	public void PauseGameButton () {
		// Goes through the notification instead of calling PauseGame, so every PauseGame observer
		// reacts, this class included.
		NotificationCenter.DefaultCenter.PostNotification(this, "PauseGame");
	}

	public void PauseGame() {
		// Acts only mid-run while the game menu is visible, so a second press while already paused
		// does nothing.
		if (gameState.gameStarted && gameMenu.activeSelf) {
			gameMenu.SetActive(false);
			pauseMenu.SetActive(true);
			Singlet<ScreenCapture>.Instance.ShowCapture(pauseMenu);
			
			if (inputManager != null) {
				inputManager.SetActive(false);
			}
		}
	}

	void StartUnPauseCountdown() {
		// The mirror of PauseGame: it only resumes when the pause menu is the one showing.
		if (gameState.gameStarted && pauseMenu.activeSelf) {
			pauseMenu.SetActive(false);
			gameMenu.SetActive(true);
			Singlet<ScreenCapture>.Instance.HideCapture(pauseMenu);
			
			if (inputManager != null) {
				inputManager.SetActive(true);
			}
		}
	}

	void OnGameStart () {
		// A run of an unplayed level started from the start menu, not a revive, spends a point of stamina.
		if (startMenu.activeSelf && GameParameters.Instance.useStamina && gameState.activeLevelID > gameState.highestCompletedLevelID) {
			Singlet<StaminaManager>.Instance.UseStamina();
		}
		// Hidden only after the stamina check, which needs startMenu.activeSelf to tell a fresh
		// start from other paths.
		startMenu.SetActive (false);
		gameMenu.SetActive (true);

		if (inputManager != null) {
			inputManager.SetActive(true);
		}

		//stop showing sensitivity gauge on start after tutorial
		if (GameParameters.Instance.gaugeSensitivity && sensitivityGauge != null) {
			sensitivityGauge.StopGauging();
		}

		gameState.playerMotor.StartRunning ();
	}

	void OnRespawn(){
		//re-enable UI on revive
		for (int i = 0; i < disabledColliders.Count; i++) {
			disabledColliders[i].enabled = true;
		}
		disabledColliders.Clear();
		NotificationCenter.DefaultCenter.PostNotification(this, "StopReviveProgressBar");
		reviveMenu.SetActive (false);
		if (hideOnDead != null) {
			hideOnDead.SetActive (true);
		}

		if (cameraTransition != null) {
			cameraTransition.SetActive(true);
		}
	}

	void OnPlayerDead() {
		if (hideOnDead != null) {
			hideOnDead.SetActive (false);
		}
		// GetComponentsInChildren skips inactive objects by default, so only colliders active at
		// death are collected and later restored.
		disabledColliders.AddRange(gameMenu.GetComponentsInChildren<Collider>());
		for (int i = 0; i < disabledColliders.Count; i++) {
			disabledColliders[i].enabled = false;
		}

		// Invoke runs on scaled time, so the one-second delay stretches or stops with
		// Time.timeScale.
		Invoke("ShowReviveMenu", 1f);
	}

	void ShowReviveMenu() {

		if (Debug.isDebugBuild) {
			Debug.Log("ShowReviveMenu invoked");
		}

		reviveMenu.SetActive (true);
		CancelInvoke("ShowReviveMenu");
	}

	void OnReviveExpire() {
		reviveMenu.SetActive(false);
		gameMenu.SetActive (false);

		if (inputManager != null) {
			inputManager.SetActive(false);
		}

		MasterAudio.StopPlaylist("MusicPlaylistController");
		MasterAudio.StopMixer();

		// A normal level with a replay menu freezes time at 0 behind that menu. An endless run
		// goes on to the completion flow, and a normal level without a replay menu quits.
		if (!Singlet<LevelBuilder>.Instance.IsEndless && replayMenu != null) {
			Singlet<ScreenCapture>.Instance.ShowCapture(replayMenu);
			replayMenu.SetActive (true);
			Singlet<AdsManager>.Instance.ShowBannerAd();

			gameState.SetTimeScale(0f);
		} else {
			if (Singlet<LevelBuilder>.Instance.IsEndless) {
				OnLevelComplete();
			} else {
				OnQuitLevel();
			}
		}			
	}

	void OnLevelEnd() {
		gameMenu.SetActive (false);
	}

	public void OnLevelComplete() {
		// A nonzero surprise count shows the surprise screen first; otherwise the flow goes
		// straight to the end menus.
		if (gameState.playStats.surprises != 0) {
			NotificationCenter.DefaultCenter.PostNotification(this, "OnPlaySurprise");
		} else {
			NotificationCenter.DefaultCenter.PostNotification(this, "OnSurpriseEnded");
		}
	}

	void OnPlaySurprise() {
		if (surpriseScreen != null) {
			if(Debug.isDebugBuild) Debug.Log("Play Surprise");
			surpriseScreen.SetActive(true);
			SurpriseItemManager surpriseManager = surpriseScreen.GetComponent<SurpriseItemManager>();
			// The character level is passed in before PlaySurprise so the surprise can use it.
			surpriseManager.characterLevel = gameState.characterLevel;
			surpriseManager.PlaySurprise();

			if (inputManager != null) {
				inputManager.SetActive(true);
			}
		}
	}

	void OnSurpriseEnded() {
		if (surpriseScreen != null && surpriseScreen.activeSelf) {
			surpriseScreen.SetActive(false);
		}

		// Endless runs get their own result menu with a screen capture behind it; other levels
		// show endMenu.
		if (Singlet<LevelBuilder>.Instance.IsEndless) {
			Singlet<ScreenCapture>.Instance.ShowCapture(endlessMenu);
			endlessMenu.SetActive(true);
		} else {
			endMenu.SetActive(true);
		}

		if (inputManager != null) {
			inputManager.SetActive(false);
		}
	}

	void OnQuitLevel() {
		Singlet<AdsManager>.Instance.HideBannerAd();
		if (cameraTransition != null) {
			cameraTransition.SetActive(true);
			if (cameraMask != null) {
				// The mask plays in reverse and stays visible afterwards. The handler is removed
				// before it is added, so repeated quits attach it only once.
				cameraMask.reverse = true;
				cameraMask.hideWhenDone = false;
				cameraMask.OnEnd -= HandleOnEnd;
				cameraMask.OnEnd += HandleOnEnd;
			}
		} else {
			// With no transition object, the quit happens at once.
			HandleOnEnd();
		}
	}

	void HandleOnEnd() {
		if (cameraMask != null) {
			cameraMask.OnEnd -= HandleOnEnd;
		}
		// Restores normal time, since OnReviveExpire may have frozen it at 0 before this point.
		Time.timeScale = 1f;
		gameState.QuitLevel();
		Singlet<AdsManager>.Instance.ShowInterstitialAd(AdPlacement.Home);
	}

	public void StartGame() {
		NotificationCenter.DefaultCenter.PostNotification(this, "OnGameStart");
	}

	void CompletedAd() {
		// Acts only when the replay menu is open. It resumes time, hides that menu and reopens the
		// revive menu.
		if (replayMenu.activeSelf) {
			gameState.ResetTimeScale(true);
			
			if (inputManager != null) {
				inputManager.SetActive(true);
			}

			Singlet<ScreenCapture>.Instance.HideCapture(replayMenu);
			replayMenu.SetActive(false);
			
			reviveMenu.SetActive(true);
		}

		if (Debug.isDebugBuild) {
			Debug.Log("Watch Ad Finished");
		}
	}

	public void QuitGame() {
		NotificationCenter.DefaultCenter.PostNotification(this, "OnQuitLevel");
	}

	public void Replay() {
		Singlet<AdsManager>.Instance.HideBannerAd();
		if (inputManager != null) {
			inputManager.SetActive(true);
		}

		reviveMenu.SetActive(false);
		replayMenu.SetActive(false);
		pauseMenu.SetActive(false);
		endMenu.SetActive(false);
		endlessMenu.SetActive(false);

		GameState gameState = Singlet<GameState>.Instance;
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		
		eventParams.Add("Level", gameState.activeLevel);
		// Shows the value exactly as computed: a levelCompleted of 0 gives "True".
		eventParams.Add("Level Completed", (gameState.levelCompleted == 0) ? "True" : "False");
		eventParams.Add("Time Played", gameState.GetGameElapsedTime().ToString());
		eventParams.Add("Revives Used", gameState.playStats.revives.ToString());
		eventParams.Add("Stars", gameState.playStats.stars.ToString());
		eventParams.Add("Score", gameState.playStats.score.ToString());
		eventParams.Add("Enemy Takedowns", gameState.playStats.enemies.ToString());
		// Looks up the module the player is on in LevelBuilder's active list by the motor's
		// current index.
		eventParams.Add("Module Name", Singlet<LevelBuilder>.Instance.activeModules[gameState.playerMotor.currentModuleIndex].name);
		eventParams.Add("Module Index", (gameState.playerMotor.modulesCrossed - 1).ToString());
		NerdFlurry.Instance.LogEvent("Replay_Level", eventParams, false);

		if (cameraTransition != null) {
			cameraTransition.SetActive(true);
			if (cameraMask != null) {
				cameraMask.reverse = true;
				cameraMask.hideWhenDone = false;
				cameraMask.OnEnd -= RestartLevel;
				cameraMask.OnEnd += RestartLevel;
			}
		} else {
			// With no transition, the level restarts at once, without the interstitial ad that
			// RestartLevel shows.
			gameState.RestartLevel ();
		}
	}

	public void RestartLevel() {
		if (cameraMask != null) {
			// Unhooks itself first, so a later mask transition will not restart the level again.
			cameraMask.OnEnd -= RestartLevel;
		}

		Time.timeScale = 1f;
		Singlet<AdsManager>.Instance.ShowInterstitialAd(AdPlacement.Replay);
		gameState.RestartLevel ();		
	}

	public void Resume() {
		NotificationCenter.DefaultCenter.PostNotification(this, "StartUnPauseCountdown");
	}
	
	//continue button on surprise screen
	public void EndLevelContinue () {
		// The level exits only once the reversed mask fires OnEnd, which calls ExitLevel.
		if (cameraTransition != null) {
			cameraTransition.SetActive(true);
			if (cameraMask != null) {
				cameraMask.reverse = true;
				cameraMask.hideWhenDone = false;
				cameraMask.OnEnd -= ExitLevel;
				cameraMask.OnEnd += ExitLevel;
			}
		}
	}

	//continue button on chest menu
	public void EndSurpriseContinue() {
		// Mirrors OnLevelComplete, so each press plays another surprise until the count is 0.
		if (gameState.playStats.surprises == 0) {
			NotificationCenter.DefaultCenter.PostNotification(this, "OnSurpriseEnded");
		} else {
			NotificationCenter.DefaultCenter.PostNotification(this, "OnPlaySurprise");
		}
	}

	public void ExitLevel () {
		if (cameraMask != null) {
			cameraMask.OnEnd -= ExitLevel;
		}

		Time.timeScale = 1f;
		Singlet<AdsManager>.Instance.ShowInterstitialAd(AdPlacement.Home);
		gameState.ExitLevel ();
	}

	//these are in pause menu only
	public void PauseMusic () {
		gameState.ToggleMuteMusic();
	}
	
	public void PauseSound () {
		gameState.ToggleMuteSound();
	}

	//testing gauge for sensitivity
	public void GaugeSensitivity() {
		// Started from OnLevelStart on the first spawn, and stopped by OnGameStart.
		if (sensitivityGauge != null) {
			sensitivityGauge.StartGauging();
		}
	}
}
