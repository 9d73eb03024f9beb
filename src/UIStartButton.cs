/*
 * Starts the game on release. When music is enabled and sounds are ready, it also starts the music
 * and rings a bell. With a PlayMasterAudioClip present, its first track is triggered by clip name
 * and then moved to its start time; otherwise a clip is queued on the named playlist controller.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

public class UIStartButton : UIMenuButton 
{
	private PlayMasterAudioClip masterAudioClip;
	
	void Start ()
	{
		masterAudioClip = GetComponent<PlayMasterAudioClip>();
	}
	
	protected override void OnRelease()
	{
		base.OnRelease();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnGameStart");
		
		if (Singlet<GameState>.Instance.playMusic && MasterAudio.SoundsReady)
		{
			// Play the configured track and jump to its start time
			if (masterAudioClip != null)
			{
				MusicItem track = masterAudioClip.tracks[0];
				PlaylistController controller = PlaylistController.InstanceByName(track.playlistName);
				List<MusicSetting> playlist = controller.CurrentPlaylist.MusicSettings;
				string clipName = playlist[track.clipIndex].songName;
				
				MasterAudio.TriggerPlaylistClip(track.playlistName, clipName);
				// timeSamples counts samples, so seconds are multiplied by the clip's sample rate.
				// For example, 2.5 s at 44100 Hz seeks to sample 110250.
				controller.ActiveAudioSource.timeSamples = (int)(playlist[track.clipIndex].clip.frequency * track.startTime);
			}
			// Otherwise play regular playlist
			else
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("Play Music");
				}
				
				MasterAudioExtensions.QueuePlaylistClip("MusicPlaylistController", 2);
			}
			
			MasterAudio.PlaySoundAndForget("BellTree");
		}
	}
}
