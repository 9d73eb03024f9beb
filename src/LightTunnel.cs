/*
 * Runs the timed tunnel bonus sequence. Start takes over the player and switches from the main
 * camera to this sequence's camera. It suspends input, saves and stops the playing music, starts
 * the bonus playlist, and schedules EndMinigame after 66.5 seconds. Both that timer and any other
 * OnMinigameEnd sender lead into OnMinigameEnd. That method records the portal time, plays the
 * exit effect, and after 0.75 s calls ReturnToGame, which restores the saved state and destroys
 * this object. sequenceEnded makes the ending run only once. OnDisable forces an immediate return
 * if the object is turned off before the ending began.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class LightTunnel : MonoBehaviour {
    public Transform playerStartPoint;
    public GameObject screenCover;
    public CameraController camController;

    private float laneWidth;
    private bool speedMeterState;
    private bool sequenceEnded;

    /// <summary>
    /// Holds the clip name and the sample position, so a stopped playlist can resume at the same
    /// point.
    /// </summary>
    private class PlaylistInfo {
        public string clip;
        public int timeSample;
    }

    private Dictionary<PlaylistController, PlaylistInfo> playlistInfo = new Dictionary<PlaylistController, PlaylistInfo>();

    private CharacterMotor playerMotor;
    private Camera mainCam;
    private CameraController mainCamController;
    private GameUIManager uiManager;
    private PlaylistController bonusPlaylist;
    private PlaylistController musicPlaylist;
    private PlaylistController ambientPlaylist;
    private GameState gameState;
    private float startTime, endTime;

    private LevelBuilder levelBuilder;

    private void Start() {
        gameState = GameState.Instance;
        levelBuilder = LevelBuilder.Instance;
        playerMotor = gameState.playerMotor;
        
        // sequenceEnded is set before the destroy so that OnDisable skips ReturnToGame, because
        // none of its references have been set yet.
        if(playerMotor.state.dead) {
            sequenceEnded = true;
            Destroy(gameObject);
            return;
        }

        // turn off main camera and effects
        mainCam = Camera.main;
        mainCamController = mainCam.transform.root.GetComponent<CameraController>();
        // The main camera and its controller stay off until ReturnToGame turns them back on.
        mainCamController.enabled = false;
        mainCam.enabled = false;

        if(uiManager == null) {
            uiManager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<GameUIManager>();
        }

        // ready the player
        playerMotor.StopCoroutine("CheckForEndOfModule");
        playerMotor.swipeDownSuspended = true;
        playerMotor.swipeUpSuspended = true;
        playerMotor.tapSuspended = true;
        playerMotor.state.running = false;
        playerMotor.state.runningInPlace = true;
        playerMotor.state.miniGameActive = true;
        playerMotor.transform.localPosition = playerStartPoint.position;
        playerMotor.transform.localRotation = playerStartPoint.rotation;
        playerMotor.currentLane = 0;
        playerMotor.currentOffset = 0.0f;
        // The normal lane width is kept here and put back in ReturnToGame. The tunnel uses 4.8
        // while it runs.
        laneWidth = playerMotor.laneWidth;
        playerMotor.laneWidth = 4.8f;
        
        if(Debug.isDebugBuild) { Debug.Log("LightTunnel is starting Hover Anim"); }
        
        playerMotor.SetAnimBool(HashIDs.hover, true, false);
        playerMotor.SetAnimBool(HashIDs.jumping, false, false);
        playerMotor.SetAnimBool(HashIDs.isFalling, false, false);
        playerMotor.animator.speed = 1.0f;
        playerMotor.animator.Play(HashIDs.navHover);
        
        playerMotor.SetShadowActive(false);

        // The speed meter's state is saved so ReturnToGame can show it again only if it was
        // showing before.
        speedMeterState = gameState.speedMeterActive;
        if(speedMeterState) {
            gameState.speedMeterActive = false;
            uiManager.speedMeter.SetActive(false);
        }

        if(gameState.tutorialActive && gameState.tutorial.playing) {
            gameState.tutorial.Stop();
        }

        ScreenCapture screenUtilities = ScreenCapture.Instance;
        screenUtilities.SetCamera(camController.GetComponentInChildren<Camera>());
        uiManager.powerUps.SetActive(false);

        // The same effect index is stopped in ReturnToGame.
        playerMotor.fxHandler.PlayFX(3,false,Vector3.zero,Vector3.zero, playerMotor.transform);

        // ready the camera
        camController.target = playerMotor.cameraTarget;
        camController.SetDistance(4.0f, 1.0f);
        camController.SetHeight(1.5f);

        // turn the music down a bit and start gameplay ding dings
        bonusPlaylist = PlaylistController.InstanceByName("BonusPlaylistController", false);
        musicPlaylist = PlaylistController.InstanceByName("MusicPlaylistController", false);
        ambientPlaylist = PlaylistController.InstanceByName("AmbientPlaylistController", false);
        PlaylistInfo info;
        // The ambient playlist is saved and stopped in every case. The music is only paused when a
        // bonus playlist exists to replace it.
        if(ambientPlaylist != null && ambientPlaylist.PlaylistState == PlaylistController.PlaylistStates.Playing) {
            info = new PlaylistInfo();
            info.clip = ambientPlaylist.CurrentPlaylistClip.name;
            info.timeSample = ambientPlaylist.CurrentPlaylistSource.timeSamples;
            playlistInfo.Add(ambientPlaylist, info);
            ambientPlaylist.StopPlaylist(false);
        }
        if(bonusPlaylist != null) {
            if(musicPlaylist != null && musicPlaylist.PlaylistState == PlaylistController.PlaylistStates.Playing) {
                info = new PlaylistInfo();
                info.clip = musicPlaylist.CurrentPlaylistClip.name;
                info.timeSample = musicPlaylist.CurrentPlaylistSource.timeSamples;
                playlistInfo.Add(musicPlaylist, info);
                musicPlaylist.StopPlaylist(false);
            }
            bonusPlaylist.RestartPlaylist();
        }
        
        startTime = gameState.GetGameElapsedTime();

        // listen for end of minigame
        NotificationCenter.DefaultCenter.AddObserver(this, "OnMinigameEnd");
        // This is the default end time. An OnMinigameEnd notification from elsewhere can end the
        // sequence sooner.
        Invoke("EndMinigame", 66.5f);
    }

    /// <summary>
    /// This covers the object being disabled mid-sequence. It cancels the pending timers and
    /// restores the game at once.
    /// </summary>
    private void OnDisable() {
        if(!sequenceEnded) {
            CancelInvoke();
            sequenceEnded = true;
            ReturnToGame();
        }
    }

    private void EndMinigame() {
        NotificationCenter.DefaultCenter.PostNotification(this, "OnMinigameEnd");
    }

    private void OnMinigameEnd() {
        if(!sequenceEnded) {
            // Cancels the timer so an early notification is not followed by a second end.
            CancelInvoke("EndMinigame");
            sequenceEnded = true;

            if(screenCover!=null) {
                ParticleSystem ps = screenCover.particleSystem;
                ps.startLifetime=1.2f;
                ps.Emit(5);
            }

            MasterAudio.PlaySoundAndForget("PercSusroll3");

            if(bonusPlaylist != null) bonusPlaylist.StopPlaylist(false);
            
            endTime = gameState.GetGameElapsedTime();
            // portalTime keeps the longest run. For example, a start at 10 and an end at 70 gives
            // 60, which replaces a stored 45 but not a stored 65.
            if(gameState.playStats.portalTime<(endTime-startTime)) {
                gameState.playStats.portalTime = (endTime-startTime);
            }

            // The 0.75 s pause lets the screen-cover particles play before the cameras switch.
            Invoke("ReturnToGame", 0.75f);
        }
    }

    private void ReturnToGame() {
        // enable main camera and effects
        mainCamController.enabled = true;
        mainCam.enabled = true;
        mainCamController.GetComponent<SkyAndFogManager>().ResetFog();

        // reenable input
        ScreenCapture screenUtilities = ScreenCapture.Instance;
        screenUtilities.SetCamera(mainCam);
        playerMotor.swipeDownSuspended = false;
        playerMotor.swipeUpSuspended = false;
        playerMotor.tapSuspended = false;
        uiManager.powerUps.SetActive(true);

        // ensure that player is onto future road module
        int playerModuleIndex = playerMotor.currentModuleIndex;
        // The loop ends only once the module at the player's index is not an obstacle, which
        // depends on InsertRoadModuleAtStart changing what sits there.
        while(levelBuilder.IsActiveModuleObstacle(playerModuleIndex)) {
            levelBuilder.InsertRoadModuleAtStart();
        }

        // take player to end of module to maintain obstacle logic
		Transform module = levelBuilder.activeModules[playerModuleIndex];
        if(gameState.obstacleManager!= null) {
            gameState.obstacleManager.RemoveConsecutiveByParent(module);
            gameState.obstacleManager.RemoveBroken();
        }
        // The player is placed 2 units along the module's forward axis from its origin, facing
        // forward.
        Vector3 moduleEnd = module.forward;
        Vector3 playerPosition = module.position + (moduleEnd * 2.0f);

        // restore player state
        playerMotor.laneWidth = laneWidth;
        playerMotor.state.runningInPlace = false;
        playerMotor.state.miniGameActive = false;
        
        playerMotor.Initialize(playerPosition, moduleEnd);
        playerMotor.SetShadowActive(true);

        gameState.speedMeterActive = speedMeterState;
        if(speedMeterState) {
            uiManager.speedMeter.SetActive(true);
        }

        playerMotor.fxHandler.StopFX(3);
        // The star streak is forced to 100 and locked on return.
        gameState.starStreak = 100;
        gameState.LockStarStreak();

        mainCamController.Reset(playerPosition+playerMotor.cameraTarget.localPosition, true);

        // Restore music
        if(musicPlaylist != null && musicPlaylist.PlaylistState == PlaylistController.PlaylistStates.Stopped && playlistInfo.ContainsKey(musicPlaylist)) {
            // The music restarts silently at the saved clip and sample, then fades up to its
            // former volume over 3 seconds. This happens only if it is stopped and was saved in
            // Start.
            float endVol = musicPlaylist.PlaylistVolume;
            musicPlaylist.PlaylistVolume = 0f;
            musicPlaylist.TriggerPlaylistClip(playlistInfo[musicPlaylist].clip);
            musicPlaylist.ActiveAudioSource.timeSamples = playlistInfo[musicPlaylist].timeSample;
            musicPlaylist.FadeToVolume(endVol, 3f);
        }
        // The ambient playlist resumes at its saved sample, with no fade.
        if(ambientPlaylist != null && ambientPlaylist.PlaylistState == PlaylistController.PlaylistStates.Stopped && playlistInfo.ContainsKey(ambientPlaylist)) {
            ambientPlaylist.TriggerPlaylistClip(playlistInfo[ambientPlaylist].clip);
            ambientPlaylist.ActiveAudioSource.timeSamples = playlistInfo[ambientPlaylist].timeSample;
        }

        // My work here is done
        Destroy(gameObject);

        System.GC.Collect();
    }
}
