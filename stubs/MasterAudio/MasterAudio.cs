// Stand-in for DarkTonic.MasterAudio.MasterAudio (Dark Tonic's Master Audio): sound groups played, paused, stopped and muted by bus for real, with every play recorded and printed; nothing is heard.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		public enum AudioLocation
		{
			Clip
		}

		[Serializable]
		public class Playlist
		{
			public string playlistName = "new playlist";
			public List<MusicSetting> MusicSettings = new List<MusicSetting>();
			public float crossFadeTime = 1f;
		}

		public List<Playlist> musicPlaylists = new List<Playlist>();

		static MasterAudio instance;
		static bool mixerMuted;
		bool initialized;

		void Awake()
		{
			if (instance == null)
				instance = this;
			// Awake only marks the object ready and builds no sound groups, buses or audio sources
			// as the real object does, so SoundsReady is true from its first Awake.
			initialized = true;
		}

		void Update()
		{
			Sounds.Advance(Time.unscaledDeltaTime);
		}

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
				Sounds.StopAll();
			}
		}

		public static MasterAudio Instance
		{
			get
			{
				if (instance == null)
					instance = FindObjectOfType<MasterAudio>();
				return instance;
			}
		}

		/// <summary>True once the MasterAudio object of the scene has woken up.</summary>
		public static bool SoundsReady
		{
			get { return Instance != null && Instance.initialized; }
		}

		/// <summary>Mutes every sound group (not the playlists) while set.</summary>
		public static bool MixerMuted
		{
			get { return mixerMuted; }
			set
			{
				mixerMuted = value;
				foreach (Sounds.Sound s in Sounds.Playing)
					s.muted = Sounds.IsMuted(s.group);
				Debug.Log("[audio] mixer " + (value ? "muted" : "unmuted"));
			}
		}

		// ---- sounds ----

		static bool Play(string sType, float volumePercentage, float? pitch, float delaySoundTime, string variationName, Transform sourceTrans, Vector3? position, bool follow)
		{
			if (Instance == null)
			{
				Debug.LogWarning("[audio] no MasterAudio in the scene: " + sType + " not played");
				return false;
			}
			// Any non-empty group name plays and gives true, since there are no groups to look up;
			// Master Audio reports a group it cannot find and does not play it.
			if (string.IsNullOrEmpty(sType))
				return false;
			Sounds.Sound s = new Sounds.Sound();
			s.group = sType;
			s.variation = variationName;
			s.volume = volumePercentage;
			s.pitch = pitch ?? 1f;
			s.delay = delaySoundTime;
			s.transform = sourceTrans;
			s.follow = follow;
			s.position = position ?? (sourceTrans != null ? sourceTrans.position : Vector3.zero);
			s.time = Time.time;
			// Every sound lasts the same Sounds.Length seconds after its delay, whatever its
			// group, whereas Master Audio plays a real clip of its own length; nothing is heard
			// here.
			s.remaining = delaySoundTime + Sounds.Length;
			s.muted = Sounds.IsMuted(sType);
			Sounds.Start(s);
			return true;
		}

		public static bool PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, null, null, false);
		}

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, null, null, false);
		}

		public static bool PlaySound3DAndForget(string sType, Transform sourceTrans, bool attachToSource = false, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, sourceTrans, null, attachToSource);
		}

		public static bool PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, sourceTrans, null, false);
		}

		public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, sourceTrans, null, false);
		}

		public static bool PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, sourceTrans, null, true);
		}

		public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, sourceTrans, null, true);
		}

		public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, null, sourcePosition, false);
		}

		public static void StopAllOfSound(string sType)
		{
			Sounds.Stop(s => s.group == sType);
		}

		public static void StopAllSoundsOfTransform(Transform sourceTrans)
		{
			Sounds.Stop(s => s.transform == sourceTrans);
		}

		public static void StopSoundGroupOfTransform(Transform sourceTrans, string sType)
		{
			Sounds.Stop(s => s.transform == sourceTrans && s.group == sType);
		}

		/// <summary>Stops every sound; the playlists go on.</summary>
		public static void StopMixer()
		{
			Debug.Log("[audio] stop mixer");
			Sounds.Stop(s => true);
		}

		/// <summary>Resumes the sounds that PauseEverything paused; the playlists stay as they are.</summary>
		public static void UnpauseMixer()
		{
			Debug.Log("[audio] unpause mixer");
			foreach (Sounds.Sound s in Sounds.Playing)
				s.paused = false;
		}

		public static void PauseEverything()
		{
			Debug.Log("[audio] pause everything");
			foreach (Sounds.Sound s in Sounds.Playing)
				s.paused = true;
			foreach (PlaylistController c in PlaylistController.Instances.ToArray())
				c.PausePlaylist();
		}

		public static void StopEverything()
		{
			Debug.Log("[audio] stop everything");
			Sounds.Stop(s => true);
			foreach (PlaylistController c in PlaylistController.Instances.ToArray())
				c.StopPlaylist();
		}

		public static void MuteBus(string busName)
		{
			// Which groups a bus mutes comes only from Sounds.BusOfGroup, which the host fills;
			// any name is accepted as a bus, while the real object reads buses from its own group
			// settings.
			Sounds.MutedBuses.Add(busName);
			foreach (Sounds.Sound s in Sounds.Playing)
				s.muted = Sounds.IsMuted(s.group);
			Debug.Log("[audio] mute bus " + busName);
		}

		public static void UnmuteBus(string busName)
		{
			Sounds.MutedBuses.Remove(busName);
			foreach (Sounds.Sound s in Sounds.Playing)
				s.muted = Sounds.IsMuted(s.group);
			Debug.Log("[audio] unmute bus " + busName);
		}

		// ---- playlists ----

		public static PlaylistController OnlyPlaylistController
		{
			get
			{
				List<PlaylistController> all = PlaylistController.Instances;
				if (all.Count == 0)
				{
					Debug.LogError("There are no Playlist Controllers in the scene.");
					return null;
				}
				if (all.Count > 1)
					Debug.LogWarning("There is more than one Playlist Controller in the scene; using " + all[0].name + ".");
				return all[0];
			}
		}

		static PlaylistController Controller(string playlistControllerName)
		{
			return PlaylistController.InstanceByName(playlistControllerName);
		}

		/// <summary>The playlist of that name among the MasterAudio object's playlists, or null.</summary>
		public static Playlist GrabPlaylist(string playlistName)
		{
			MasterAudio ma = Instance;
			if (ma != null)
			{
				foreach (Playlist p in ma.musicPlaylists)
				{
					if (p != null && p.playlistName == playlistName)
						return p;
				}
			}
			Debug.LogError("Could not find Playlist '" + playlistName + "'.");
			return null;
		}

		public static void StartPlaylist(string playlistControllerName, string playlistName)
		{
			PlaylistController c = Controller(playlistControllerName);
			if (c != null)
				c.StartPlaylist(playlistName);
		}

		public static void StopPlaylist(string playlistControllerName)
		{
			PlaylistController c = Controller(playlistControllerName);
			if (c != null)
				c.StopPlaylist();
		}

		public static void PausePlaylist(string playlistControllerName)
		{
			PlaylistController c = Controller(playlistControllerName);
			if (c != null)
				c.PausePlaylist();
		}

		public static void ResumePlaylist(string playlistControllerName)
		{
			PlaylistController c = Controller(playlistControllerName);
			if (c != null)
				c.ResumePlaylist();
		}

		public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
		{
			PlaylistController c = OnlyPlaylistController;
			if (c != null)
				c.FadeToVolume(targetVolume, fadeTime);
		}

		public static void FadePlaylistToVolume(string playlistControllerName, float targetVolume, float fadeTime)
		{
			PlaylistController c = Controller(playlistControllerName);
			if (c != null)
				c.FadeToVolume(targetVolume, fadeTime);
		}

		public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
		{
			foreach (PlaylistController c in PlaylistController.Instances.ToArray())
				c.FadeToVolume(targetVolume, fadeTime);
		}

		public static void QueuePlaylistClip(string clipName)
		{
			PlaylistController c = OnlyPlaylistController;
			if (c != null)
				c.QueuePlaylistClip(clipName);
		}

		public static void QueuePlaylistClip(string playlistControllerName, string clipName)
		{
			PlaylistController c = Controller(playlistControllerName);
			if (c != null)
				c.QueuePlaylistClip(clipName);
		}

		public static bool TriggerPlaylistClip(string clipName)
		{
			PlaylistController c = OnlyPlaylistController;
			return c != null && c.TriggerPlaylistClip(clipName);
		}

		public static bool TriggerPlaylistClip(string playlistControllerName, string clipName)
		{
			PlaylistController c = Controller(playlistControllerName);
			return c != null && c.TriggerPlaylistClip(clipName);
		}

		public static void TriggerNextPlaylistClip(string playlistControllerName)
		{
			PlaylistController c = Controller(playlistControllerName);
			if (c != null)
				c.PlayNextSong();
		}

		public static void ToggleMuteAllPlaylists()
		{
			foreach (PlaylistController c in PlaylistController.Instances.ToArray())
				c.ToggleMute();
		}
	}

	[Serializable]
	public class MusicSetting
	{
		public AudioClip clip;
		public string songName = "";
		public int songIndex;
		public MasterAudio.AudioLocation audLocation = MasterAudio.AudioLocation.Clip;
		public float customStartTime;
		public bool isLoop;
		public float volume = 1f;
	}

	/// <summary>Plays the game's UI event sounds in Master Audio; here it only exists to be enabled and disabled.</summary>
	public class EventSounds : MonoBehaviour
	{
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The host-facing side of the Master Audio stand-in: what was played, what is playing, and the buses.</summary>
	public static class Sounds
	{
		public class Sound
		{
			public string group;
			public string variation;
			public float volume;
			public float pitch;
			public float delay;
			public Transform transform;
			public bool follow;
			public Vector3 position;
			public float time;
			public float remaining;
			public bool paused;
			public bool muted;
		}

		/// <summary>The name of every sound group played, oldest first.</summary>
		public static readonly List<string> Played = new List<string>();

		/// <summary>Every sound played, with its settings, oldest first.</summary>
		public static readonly List<Sound> Log = new List<Sound>();

		/// <summary>The sounds still playing (each lasts Length seconds after its delay, unless stopped).</summary>
		public static readonly List<Sound> Playing = new List<Sound>();

		/// <summary>Which bus each sound group is on, as the MasterAudio prefab would say; set by the host.</summary>
		public static readonly Dictionary<string, string> BusOfGroup = new Dictionary<string, string>();

		public static readonly HashSet<string> MutedBuses = new HashSet<string>();

		/// <summary>How long a played sound lasts, in seconds of real time.</summary>
		public static float Length = 1f;

		public static void Clear()
		{
			Played.Clear();
			Log.Clear();
			Playing.Clear();
			MutedBuses.Clear();
		}

		internal static bool IsMuted(string group)
		{
			if (DarkTonic.MasterAudio.MasterAudio.MixerMuted)
				return true;
			string bus;
			return BusOfGroup.TryGetValue(group, out bus) && MutedBuses.Contains(bus);
		}

		internal static void Start(Sound s)
		{
			Played.Add(s.group);
			Log.Add(s);
			Playing.Add(s);
			string line = "[audio] play " + s.group;
			if (!string.IsNullOrEmpty(s.variation))
				line += " variation " + s.variation;
			if (s.muted)
				line += " (muted)";
			Debug.Log(line);
		}

		internal static void Stop(Predicate<Sound> which)
		{
			foreach (Sound s in Playing.ToArray())
			{
				if (!which(s))
					continue;
				Playing.Remove(s);
				Debug.Log("[audio] stop " + s.group);
			}
		}

		internal static void StopAll()
		{
			Playing.Clear();
		}

		internal static void Advance(float dt)
		{
			foreach (Sound s in Playing.ToArray())
			{
				if (s.paused)
					continue;
				if (s.follow && s.transform != null)
					s.position = s.transform.position;
				s.remaining -= dt;
				if (s.remaining <= 0f)
					Playing.Remove(s);
			}
		}
	}
}
