// Stand-in for DarkTonic.MasterAudio.PlaylistController (Dark Tonic's Master Audio): a music player that steps through a playlist's songs in real time, with queue, trigger, pause, fades and mute; nothing is heard.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class PlaylistController : MonoBehaviour
	{
		public enum PlaylistStates
		{
			Stopped,
			Playing,
			Paused,
			Crossfading
		}

		public string startPlaylistName = "";
		public bool startPlaylistOnAwake;

		static readonly List<PlaylistController> instances = new List<PlaylistController>();

		MasterAudio.Playlist currentPlaylist;
		MusicSetting currentSong;
		int songIndex = -1;
		readonly List<MusicSetting> queue = new List<MusicSetting>();
		PlaylistStates state = PlaylistStates.Stopped;
		AudioSource source;
		float crossfadeLeft;
		float volume = 1f;
		float fadeFrom;
		float fadeTo;
		float fadeTime;
		float fadePassed = -1f;
		bool muted;

		/// <summary>The playlist controllers of the scene, in the order they woke up.</summary>
		public static List<PlaylistController> Instances
		{
			get
			{
				instances.RemoveAll(c => c == null);
				return instances;
			}
		}

		public static PlaylistController InstanceByName(string playlistControllerName, bool errorIfNotFound = true)
		{
			foreach (PlaylistController c in Instances)
			{
				if (c.name == playlistControllerName)
					return c;
			}
			if (errorIfNotFound)
				Debug.LogError("Could not find Playlist Controller '" + playlistControllerName + "'.");
			return null;
		}

		void Awake()
		{
			if (!instances.Contains(this))
				instances.Add(this);
			source = GetComponent<AudioSource>();
			if (source == null)
				source = gameObject.AddComponent<AudioSource>();
		}

		void Start()
		{
			if (startPlaylistOnAwake && !string.IsNullOrEmpty(startPlaylistName) && state == PlaylistStates.Stopped)
				StartPlaylist(startPlaylistName);
		}

		void OnDestroy()
		{
			instances.Remove(this);
		}

		public MasterAudio.Playlist CurrentPlaylist
		{
			get
			{
				if (currentPlaylist == null && !string.IsNullOrEmpty(startPlaylistName))
					currentPlaylist = MasterAudio.GrabPlaylist(startPlaylistName);
				return currentPlaylist;
			}
		}

		public AudioClip CurrentPlaylistClip
		{
			get { return currentSong == null ? null : currentSong.clip; }
		}

		public AudioSource ActiveAudioSource
		{
			get { return source; }
		}

		public AudioSource CurrentPlaylistSource
		{
			get { return source; }
		}

		public PlaylistStates PlaylistState
		{
			get { return state; }
		}

		public float PlaylistVolume
		{
			get { return volume; }
			set
			{
				volume = value;
				fadePassed = -1f;
				ApplyVolume();
			}
		}

		public void FadeToVolume(float targetVolume, float fadeTime)
		{
			if (fadeTime <= 0f)
			{
				PlaylistVolume = targetVolume;
				return;
			}
			fadeFrom = volume;
			fadeTo = targetVolume;
			this.fadeTime = fadeTime;
			fadePassed = 0f;
		}

		public void RestartPlaylist()
		{
			MasterAudio.Playlist p = CurrentPlaylist;
			if (p == null || p.MusicSettings.Count == 0)
				return;
			queue.Clear();
			Play(0, false);
		}

		public void StopPlaylist(bool onlyFadingClip = false)
		{
			if (onlyFadingClip)
			{
				if (state == PlaylistStates.Crossfading)
					state = PlaylistStates.Playing;
				return;
			}
			if (state == PlaylistStates.Stopped)
				return;
			state = PlaylistStates.Stopped;
			queue.Clear();
			source.Stop();
			Debug.Log("[audio] playlist " + name + " stop");
		}

		public bool TriggerPlaylistClip(string clipName)
		{
			int index = Find(clipName);
			if (index < 0)
			{
				Debug.LogWarning("Could not find clip '" + clipName + "' in current Playlist of '" + name + "'.");
				return false;
			}
			Play(index, true);
			return true;
		}

		public void ResumePlaylist()
		{
			if (state != PlaylistStates.Paused)
				return;
			state = PlaylistStates.Playing;
			source.Play();
			Debug.Log("[audio] playlist " + name + " resume");
		}

		internal void PausePlaylist()
		{
			if (state != PlaylistStates.Playing && state != PlaylistStates.Crossfading)
				return;
			state = PlaylistStates.Paused;
			source.Pause();
			Debug.Log("[audio] playlist " + name + " pause");
		}

		internal void StartPlaylist(string playlistName)
		{
			MasterAudio.Playlist p = MasterAudio.GrabPlaylist(playlistName);
			if (p == null)
				return;
			currentPlaylist = p;
			queue.Clear();
			if (p.MusicSettings.Count == 0)
			{
				state = PlaylistStates.Stopped;
				return;
			}
			Play(0, false);
		}

		/// <summary>Plays the song after this one now, or the first when none has played.</summary>
		internal void PlayNextSong()
		{
			MasterAudio.Playlist p = CurrentPlaylist;
			if (p == null || p.MusicSettings.Count == 0)
				return;
			if (queue.Count > 0)
			{
				MusicSetting next = queue[0];
				queue.RemoveAt(0);
				Play(p.MusicSettings.IndexOf(next), true);
				return;
			}
			Play(songIndex < 0 ? 0 : (songIndex + 1) % p.MusicSettings.Count, true);
		}

		/// <summary>Plays the song when the current one ends; at once when nothing is playing.</summary>
		internal void QueuePlaylistClip(string clipName)
		{
			int index = Find(clipName);
			if (index < 0)
			{
				Debug.LogWarning("Could not find clip '" + clipName + "' in current Playlist of '" + name + "'.");
				return;
			}
			if (state == PlaylistStates.Stopped || currentSong == null)
			{
				Play(index, false);
				return;
			}
			queue.Add(currentPlaylist.MusicSettings[index]);
			source.loop = false;
			Debug.Log("[audio] playlist " + name + " queue " + SongName(currentPlaylist.MusicSettings[index]));
		}

		internal void ToggleMute()
		{
			muted = !muted;
			ApplyVolume();
			Debug.Log("[audio] playlist " + name + (muted ? " muted" : " unmuted"));
		}

		int Find(string clipName)
		{
			MasterAudio.Playlist p = CurrentPlaylist;
			if (p == null)
				return -1;
			for (int i = 0; i < p.MusicSettings.Count; i++)
			{
				MusicSetting s = p.MusicSettings[i];
				if (s != null && (s.songName == clipName || s.clip != null && s.clip.name == clipName))
					return i;
			}
			return -1;
		}

		static string SongName(MusicSetting s)
		{
			if (s.clip != null)
				return s.clip.name;
			return s.songName;
		}

		void Play(int index, bool crossfade)
		{
			MasterAudio.Playlist p = CurrentPlaylist;
			if (p == null || index < 0 || index >= p.MusicSettings.Count)
				return;
			bool wasPlaying = state == PlaylistStates.Playing || state == PlaylistStates.Crossfading;
			songIndex = index;
			currentSong = p.MusicSettings[index];
			source.Stop();
			source.clip = currentSong.clip;
			source.loop = currentSong.isLoop && queue.Count == 0;
			source.Play();
			source.time = currentSong.customStartTime;
			crossfadeLeft = crossfade && wasPlaying ? p.crossFadeTime : 0f;
			state = crossfadeLeft > 0f ? PlaylistStates.Crossfading : PlaylistStates.Playing;
			ApplyVolume();
			Debug.Log("[audio] playlist " + name + " play " + SongName(currentSong));
		}

		void ApplyVolume()
		{
			source.volume = volume * (currentSong == null ? 1f : currentSong.volume);
			source.mute = muted;
		}

		void Update()
		{
			float dt = Time.unscaledDeltaTime;
			if (fadePassed >= 0f)
			{
				fadePassed += dt;
				float t = Mathf.Clamp01(fadePassed / fadeTime);
				volume = fadeFrom + (fadeTo - fadeFrom) * t;
				if (t >= 1f)
					fadePassed = -1f;
				ApplyVolume();
			}
			if (state == PlaylistStates.Crossfading)
			{
				crossfadeLeft -= dt;
				if (crossfadeLeft <= 0f)
					state = PlaylistStates.Playing;
			}
			if ((state == PlaylistStates.Playing || state == PlaylistStates.Crossfading) && !source.isPlaying)
				SongEnded();
		}

		/// <summary>The song played to its end: the queued one follows, else the next of the playlist (after the last, the first).</summary>
		void SongEnded()
		{
			MasterAudio.Playlist p = CurrentPlaylist;
			while (queue.Count > 0)
			{
				int index = p.MusicSettings.IndexOf(queue[0]);
				queue.RemoveAt(0);
				if (index >= 0)
				{
					Play(index, false);
					return;
				}
			}
			if (p == null || p.MusicSettings.Count == 0)
			{
				state = PlaylistStates.Stopped;
				return;
			}
			Play((songIndex + 1) % p.MusicSettings.Count, false);
		}
	}
}
