using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ThemeAudio
{
	public AudioClip audioFile;
	public bool loop;
	public float startTime;
	public float volume = 1f;
}

[System.Serializable]
public class Theme
{
	public string themeName;
	public MusicClipInfo[] music;
	/// <summary>
	/// A null clip leaves the ambient playlist as it is.
	/// </summary>
	public MusicClipInfo ambient;//default playlist will be used if audio file is not set.
	public bool lightningEnabled;
	public Vector2 frequencyMinMax;
	public bool strikeObjects;
	public bool windAllowed;
	public bool tunnelAllowed;
	/// <summary>
	/// A negative value lets the sky manager pick at random.
	/// </summary>
	public int skyIndex = -1;
	public float fogDensity = 0.03f;
	
	public int fallingStarCount;
	public int fallingStingerCount;
	public Transform[] allowedProps;
	
	//propEveryNthModuleMinMax
	public int propEveryNthModuleMin = 1;
	public int propEveryNthModuleMax = 2;
}

/// <summary>
/// Picks a theme in Awake and pushes its settings into the other managers before their Start runs.
/// </summary>
public class ThemeManager : MonoBehaviour
{
	public Theme[] themes;
	
	//for adjusting parameters of each theme based on
	public CharacterMotor playerMotor;//speed parameter
	public ObstacleManager obstacleManager;
	public PickupItemManager pickupItemManager;
	public PropManager propManager;
	public PowerUpManager powerUpManager;
	public RareItemManager rareItemManager;//wind objects and tunnels if present in a theme
	public GameManager gameManager;//event triggers
	//direct reference, DarkTonic.MasterAudio.MasterAudio.PlaylistControllerForceStop doesn't stop both music and ambient playlists
	public DarkTonic.MasterAudio.PlaylistController musicController, ambientController;
	public LightningAnimator lightningManager;
	public SkyAndFogManager skyAndFogManager;
	public LightRayManager lightRayManager;
	public ParticleSystem fallingStars;
	public ParticleSystem fallingStingers;//the dangerous ones
	
	//not exposed
	private Theme theme;
	//exposed
	//-1 means random is true, otherwise random is false and theme manager loads the selected theme
	//Used for pre-determining the theme from main menu
	public int themeIndex = -1;

	private void Awake () {
		if(themeIndex < 0) {
			// A negative themeIndex picks a random theme; a value past the end of the array
			// throws.
			theme = themes[Random.Range(0, themes.Length)];
		}
		else {
			theme = themes[themeIndex];
		}

		// Music loads in a coroutine and may wait on a download, while everything below happens
		// this frame.
		StartCoroutine(SetMusic());
		
		if(theme.ambient.audioFile != null) {
			DarkTonic.MasterAudio.MasterAudio.Playlist ambiencePlaylist
				= DarkTonic.MasterAudio.MasterAudio.GrabPlaylist(ambientController.startPlaylistName);
			// Only the first entry of the ambient playlist is replaced; an empty playlist gets one
			// added.
			if(ambiencePlaylist.MusicSettings.Count == 0) {
				ambiencePlaylist.MusicSettings.Add(new DarkTonic.MasterAudio.MusicSetting());
			}
			ambiencePlaylist.MusicSettings[0].clip = theme.ambient.audioFile;
			ambiencePlaylist.MusicSettings[0].isLoop = theme.ambient.loop;
			ambiencePlaylist.MusicSettings[0].customStartTime = theme.ambient.startTime;
			ambiencePlaylist.MusicSettings[0].volume = theme.ambient.volume;
			ambiencePlaylist.MusicSettings[0].songName = theme.ambient.audioFile.name;
			ambiencePlaylist.MusicSettings[0].songIndex = 0;
			// Set here in Awake so the controller starts the playlist once its own start-up runs.
			ambientController.startPlaylistOnAwake = true;
		}

		if(skyAndFogManager != null) {
			// The sky manager reads these in its own Awake, so this must run first for them to
			// take effect.
			skyAndFogManager.selectedIndex = theme.skyIndex;
			skyAndFogManager.fogDensity = theme.fogDensity;
			if(lightRayManager != null && theme.skyIndex >= 0) {
				// Indexes the list with skyIndex directly, so it is skipped when the theme uses -1 for
				// random.
				lightRayManager.tint = skyAndFogManager.skyAndFog[theme.skyIndex].fogColor + new Color(0.2f, 0.2f, 0.2f, -0.45f);
			}
		}
		
		//enable and disable parameters here
		if(theme.lightningEnabled && lightningManager != null) {
			lightningManager.enabled = true;
			lightningManager.lightningActive = true;
			lightningManager.frequencyMinMax = theme.frequencyMinMax;
			lightningManager.strikeObjects = theme.strikeObjects;
		}
		//load rare items as needed from resources
		if(theme.tunnelAllowed && rareItemManager != null) {
			// A new object for each theme, so the settings are not shared with any other list
			// entry.
			RareItem rareItem = new RareItem();//this way the rareItem variable in each field can get replaced
			rareItem.item = Resources.Load<Transform>("Items/tunnelTrigger");//simply mark top tunnel trigger as a rare item.
			// Tunnels appear at most twice, with 1-in-70 to 1-in-89 odds, at least 800 to 1199
			// apart, in any lane starting from the centre.
			rareItem.maximumAppearances = 2;
			rareItem.oddsOfAppearing = Random.Range(70, 90);
			rareItem.minimumDistanceAppart = Random.Range(800, 1200);
			rareItem.preferedLane = Lane.Center;
			rareItem.spawnOnPreferedLaneOnly = false;
			rareItemManager.rareItems.Add(rareItem);
		}
		if(theme.windAllowed && rareItemManager != null) {
			RareItem rareItem = new RareItem();//this way the rareItem variable in each field can get replaced
			rareItem.item = Resources.Load<Transform>("Obstacles/wind");
			// Wind has no cap, center lane only, 1-in-1 to 1-in-49 odds, at least 300 to 999
			// apart.
			rareItem.maximumAppearances = -1;
			rareItem.oddsOfAppearing = Random.Range(1, 50);
			rareItem.minimumDistanceAppart = Random.Range(300, 1000);
			rareItem.preferedLane = Lane.Center;
			rareItem.spawnOnPreferedLaneOnly = true;
			rareItemManager.rareItems.Add(rareItem);
		}

		if(fallingStars != null && theme.fallingStarCount > 0) {
			fallingStars.emissionRate = (float)theme.fallingStarCount;
			
			//add bouncing star coins alongside the falling stars
			GameEventTrigger fallingStarTrigger = new GameEventTrigger();
			fallingStarTrigger.trigger = GameTriggerType.ModuleIndex;
			// Fires on section index 2; the value divides another value, so zero must not be used.
			fallingStarTrigger.triggerValue = 2f;//0 gives division error
			fallingStarTrigger.value = "2";//for printing debug
			fallingStarTrigger.gameEvents = new GameEvent[1];
			fallingStarTrigger.gameEvents[0] = new GameEvent();
			fallingStarTrigger.gameEvents[0].type = GameEventType.AddPickupItem;
			fallingStarTrigger.gameEvents[0].inputValue = "starCoinBounce";
			gameManager.gameEventTriggers.Add(fallingStarTrigger);
		}
		else if(fallingStars != null) {
			fallingStars.enableEmission = false;
		}

		if(fallingStingers != null && theme.fallingStingerCount > 0) {
			fallingStingers.emissionRate = (float)theme.fallingStingerCount;

			GameEventTrigger fallingStingerTrigger = new GameEventTrigger();
			fallingStingerTrigger.trigger = GameTriggerType.ModuleIndex;
			// Fires on section index 1 and adds a damaging falling obstacle.
			fallingStingerTrigger.triggerValue = 1f;//0 gives division error
			fallingStingerTrigger.value = "1";//for printing debug
			fallingStingerTrigger.gameEvents = new GameEvent[1];
			fallingStingerTrigger.gameEvents[0] = new GameEvent();
			fallingStingerTrigger.gameEvents[0].type = GameEventType.AddObstacle;
			fallingStingerTrigger.gameEvents[0].inputValue = "damageStar";
			gameManager.gameEventTriggers.Add(fallingStingerTrigger);
		}
		else if(fallingStingers != null) {
			fallingStingers.enableEmission = false;
		}
		
		if(propManager != null && theme.allowedProps.Length > 0) {
			// Theme props are added to what the bank already holds.
			propManager.itemBank.AddRange(theme.allowedProps);
			//add prop frequency
			propManager.everyNthModuleMin = theme.propEveryNthModuleMin;
			propManager.everyNthModuleMax = theme.propEveryNthModuleMax;
		}
	}

	private IEnumerator SetMusic() {
		DarkTonic.MasterAudio.MasterAudio.Playlist musicPlaylist
			= DarkTonic.MasterAudio.MasterAudio.GrabPlaylist(musicController.startPlaylistName);
		
		// Grows the playlist to the number of theme songs; extra existing entries are left
		// untouched.
		int count = theme.music.Length - musicPlaylist.MusicSettings.Count;
		for(int i = 0; i < count; i++) {
			musicPlaylist.MusicSettings.Add(new DarkTonic.MasterAudio.MusicSetting());
		}
		
		for(int i = 0; i < theme.music.Length; i++) {
			//crucial line that handles variable audio updating
			if(theme.music[i].audioFile == null) {
				if(Debug.isDebugBuild)	Debug.Log (theme.themeName + " [" + i + "] audio file is null.");
				string clipUrl = UpdateManager.GetAssetBundleUrl(theme.music[i].clipName, 
				                                                 GameParameters.Instance.musicVersion);
				int clipVersion = UpdateManager.GetAssetBundleVersion(theme.music[i].clipName);
				if(Debug.isDebugBuild) Debug.Log("clipUrl: " + clipUrl + " clipVersion: " + clipVersion 
				          + " cached: " + Caching.IsVersionCached(clipUrl, clipVersion));
				// Only versions already in the cache are loaded; nothing new is downloaded here.
				if(clipVersion != 0 && Caching.IsVersionCached(clipUrl, clipVersion)) {
					WWW www = WWW.LoadFromCacheOrDownload(clipUrl, clipVersion);
					yield return www;
					if(!string.IsNullOrEmpty(www.error)) {//cease loading attempt
						if(Debug.isDebugBuild)	Debug.Log (www.error);
						www.Dispose();
						// A failed load skips the rest of this entry, so the playlist slot keeps
						// its old values.
						continue;
					}
					AssetBundle bundleContent = www.assetBundle;
					theme.music[i].audioFile = (AudioClip)bundleContent.mainAsset;
					www.Dispose();
					// Unloading with false keeps the clip that was just taken from the bundle.
					bundleContent.Unload(false);
				}
			}

			// A clip that is still null, because it is not cached or the version is 0, leaves the
			// playlist slot as it is.
			if(theme.music[i].audioFile == null) {
				continue;
			}

			musicPlaylist.MusicSettings[i].clip = theme.music[i].audioFile;
			musicPlaylist.MusicSettings[i].isLoop = theme.music[i].loop;
			musicPlaylist.MusicSettings[i].customStartTime = theme.music[i].startTime;
			musicPlaylist.MusicSettings[i].volume = theme.music[i].volume;
			// The clip is known to be set here, so its name can be read.
			musicPlaylist.MusicSettings[i].songName = theme.music[i].audioFile.name;
			musicPlaylist.MusicSettings[i].songIndex = i;
		}
	}
}
