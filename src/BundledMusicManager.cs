/*
 * Rebuilds the MasterAudio playlist named "music" from audioClips at scene start, then starts it
 * once a "PreloadComplete" notification arrives. Awake registers the observer and launches
 * SetBundledMusic, which reuses clips already in that playlist and loads the rest from cached
 * asset bundles. The loadingMusic flag is shared with PlayMusic, which polls it so playback begins
 * only after the rebuild finishes or stops early.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

[Serializable]
public class MusicClipInfo {
	/// <summary>
	/// Matched against clip names in the "music" playlist, and used as the asset bundle name when
	/// no match is found.
	/// </summary>
	public string clipName;
	public AudioClip audioFile;
	/// <summary>
	/// loop, startTime and volume apply only to clips loaded from a bundle; clips already in the
	/// playlist keep the playlist's own settings.
	/// </summary>
	public bool loop;
	public float startTime;
	public float volume = 1f;
}

public class BundledMusicManager : MonoBehaviour {
	
	public MusicClipInfo[] audioClips;
	private MasterAudio masterAudio;
	private bool loadingMusic = false;
		
	void Awake () {
		NotificationCenter.DefaultCenter.AddObserver(this, "PreloadComplete");
		
		// No music in this scene
		if ((audioClips == null) || (audioClips.Length == 0)) return;
		
		masterAudio = MasterAudio.Instance;
		StartCoroutine(SetBundledMusic());
	}

	/// <summary>
	/// Entries are added in audioClips order; a clip with no bundle URL is skipped, so songIndex
	/// values can have gaps, e.g. skipping index 1 gives 0 and 2.
	/// </summary>
	IEnumerator SetBundledMusic () {
		var audioCount = audioClips.Length;
		if (audioCount == 0) yield break;

		var newMusicList = new List<MusicSetting>();
		bool cached = false;
		
		// Get established Playlist named "music"
		List<MusicSetting> thePlaylist = null;
		for (int i = 0; i < masterAudio.musicPlaylists.Count; i++) {
			if (masterAudio.musicPlaylists[i].playlistName != "music") continue;
			thePlaylist = masterAudio.musicPlaylists[i].MusicSettings;
			break;
		}
		// Without a "music" playlist, loadingMusic never becomes true, so PlayMusic does not wait.
		if (thePlaylist == null) yield break;

		loadingMusic = true;
		// Check MasterAudio to see if this clip exists in its playlist
		for (int i = 0; i < audioCount; i++) {
			cached = false;
			for (int j = 0; j < thePlaylist.Count; j++) {
				if (Debug.isDebugBuild) {
					Debug.Log("new audio Clip: "+audioClips[i].clipName+" checked against: "+thePlaylist[j].clip.name );
				}
				if (audioClips[i].clipName == thePlaylist[j].clip.name) {
					// Cached, add with correct settings
					if (Debug.isDebugBuild) { Debug.Log("found a matching audio clip"); }
					var ms = new MusicSetting();
					ms.audLocation = MasterAudio.AudioLocation.Clip;
					ms.clip = thePlaylist[j].clip;
					ms.isLoop = thePlaylist[j].isLoop;
					ms.customStartTime = thePlaylist[j].customStartTime;
					ms.volume = thePlaylist[j].volume;
					ms.songName = thePlaylist[j].clip.name;
					ms.songIndex = i;				
					newMusicList.Add(ms);

					cached = true;
					break;
				}
			}

			if (cached) continue;

			// Not cached, check bundled assets for the clip and load it (with the setting we want!)
			var clipUrl = UpdateManager.GetAssetBundleUrl(audioClips[i].clipName, GameParameters.Instance.musicVersion);
			var clipVersion = UpdateManager.GetAssetBundleVersion(audioClips[i].clipName);
			
			if (clipUrl == null) continue;
			
			// A version of 0 leaves cached false, which ends the rebuild below.
			if (clipVersion != 0) {
				cached = Caching.IsVersionCached(clipUrl, clipVersion);
				
				if (cached) {
					if (Debug.isDebugBuild) { Debug.Log(clipUrl + " version " + clipVersion + " is cached."); }
					var www = WWW.LoadFromCacheOrDownload(clipUrl, clipVersion);
					yield return www;

					if (!string.IsNullOrEmpty(www.error)) {
						if (Debug.isDebugBuild) { Debug.Log(www.error); }
						www.Dispose();
						// Leaves the clip loop, so the list built so far is still applied.
						break;
					}
					
					var bundleContent = www.assetBundle;
					www.Dispose();

					// have the asset here, assign it to the music list
					var ms = new MusicSetting();
					ms.audLocation = MasterAudio.AudioLocation.Clip;
					ms.clip = (AudioClip)bundleContent.mainAsset;
					ms.isLoop = audioClips[i].loop;
					ms.customStartTime = audioClips[i].startTime;
					ms.volume = audioClips[i].volume;
					ms.songName = ms.clip.name;
					ms.songIndex = i;
						
					// Unloading with false frees the bundle but keeps the loaded clip usable.
					bundleContent.Unload(false);
					if (Debug.isDebugBuild) { Debug.Log("Assigning new music: "+ms.clip.name); }
					newMusicList.Add(ms);
				}
			}
			
			if (!cached) { 
				if (Debug.isDebugBuild) { Debug.LogWarning(clipUrl + " is NOT cached."); }
				// Ends with the playlist unchanged, which PlayMusic then starts.
				loadingMusic = false;
				yield break;
			}
		}

		// Update MasterAudio playlist and apply
		for (int i = 0; i < MasterAudio.Instance.musicPlaylists.Count; i++) {
			if (MasterAudio.Instance.musicPlaylists[i].playlistName != "music") continue;
			if (Debug.isDebugBuild) { Debug.Log("Assigning new music clips to MasterAudio."); }
			MasterAudio.Instance.musicPlaylists[i].MusicSettings = newMusicList;
			break;
		}
		
		loadingMusic = false;
	}

	/// <summary>
	/// Called by NotificationCenter when "PreloadComplete" is posted.
	/// </summary>
	private void PreloadComplete () {
		StartCoroutine (PlayMusic ());
	}

	IEnumerator PlayMusic () {
		// Outside the main menu, waits for the level to finish loading; if GameState is not ready,
		// it does not wait.
		if (Singlet<GameState>.IsReady() && !Singlet<GameState>.Instance.mainMenuActive) {
			while (!Singlet<GameState>.Instance.levelLoaded) {
				yield return null;
			}
		}
		
		if (PlaylistController.InstanceByName("AmbientPlaylistController", false) != null) {
			MasterAudioExtensions.QueuePlaylistClip("AmbientPlaylistController", 0);
		}
		
		// Waits for SetBundledMusic so that the rebuilt playlist is the one started.
		while (loadingMusic) {
			yield return null;
		}
		
		MasterAudio.StartPlaylist("MusicPlaylistController", "music");
	}
}
