using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TouchScript;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>Shapes that the Intro and Menu scenes repeat: texts, buttons wired as the inspector wires them, the UI
/// camera with its mask transition, the MasterAudio object with its playlists.</summary>
public static class MenuParts
{
	/// <summary>A uGUI element: an object with a RectTransform and the component.</summary>
	public static T UI<T>(string name, Transform parent) where T : Component
	{
		GameObject go = Scenes.Add(name, parent);
		go.AddComponent<RectTransform>();
		return go.AddComponent<T>();
	}

	/// <summary>A uGUI Text with a starting text.</summary>
	public static Text Text(string name, Transform parent, string text = "")
	{
		Text t = UI<Text>(name, parent);
		t.text = text;
		return t;
	}

	/// <summary>A uGUI Button whose onClick calls target.method (a persistent listener, as the scene wires it).</summary>
	public static Button Button(string name, Transform parent, Object target, string method, object argument = null)
	{
		Button b = UI<Button>(name, parent);
		if (target != null)
			EventWiring.AddPersistentListener(b.onClick, target, method, argument);
		return b;
	}

	/// <summary>A button that TouchScript presses (the game's UIButton family): a collider to be hit and the press,
	/// release and pan gestures that UIButton requires.</summary>
	public static T TouchButton<T>(string name, Transform parent) where T : UIButton
	{
		GameObject go = Scenes.Add(name, parent);
		go.AddComponent<BoxCollider>();
		go.AddComponent<TouchScript.Gestures.PressGesture>();
		go.AddComponent<TouchScript.Gestures.ReleaseGesture>();
		go.AddComponent<TouchScript.Gestures.Simple.SimplePanGesture>();
		return go.AddComponent<T>();
	}

	/// <summary>A music clip of that name and length in seconds (the clip is blank; its length is what the game's
	/// music code reads).</summary>
	public static AudioClip Clip(string name, float length)
	{
		return AudioClip.Create(name, Mathf.RoundToInt(length * 44100), 1, 44100, false);
	}

	/// <summary>The camera tagged "UICamera" whose child 0 is the mask transition (UICameraMask) with its cover and
	/// mask; the transition waits to be played.</summary>
	public static UICameraMask UICamera()
	{
		Camera cam = Scenes.Add<Camera>("UICamera");
		cam.tag = "UICamera";
		cam.orthographic = true;
		cam.depth = 10f;
		UICameraMask mask = Scenes.Add<UICameraMask>("CameraMask", cam.transform);
		mask.uiCam = cam;
		mask.triggerOnEnable = false;
		mask.hideWhenDone = false;
		mask.duration = 1f;
		mask.start = Vector3.one * 20f;
		mask.end = Vector3.zero;
		mask.cover = Scenes.Add("Cover", mask.transform);
		mask.mask = Scenes.Add("Mask", mask.transform);
		return mask;
	}

	/// <summary>The MasterAudio object with one playlist of the named songs and its playlist controller.</summary>
	public static MasterAudio Audio(string playlist, params string[] songs)
	{
		MasterAudio audio = Scenes.Add<MasterAudio>("MasterAudio");
		MasterAudio.Playlist list = new MasterAudio.Playlist();
		list.playlistName = playlist;
		foreach (string song in songs)
		{
			MusicSetting setting = new MusicSetting();
			setting.songName = song;
			setting.clip = Clip(song, 120f);
			list.MusicSettings.Add(setting);
		}
		audio.musicPlaylists.Add(list);
		PlaylistController controller = Scenes.Add<PlaylistController>("PlaylistController");
		controller.startPlaylistName = playlist;
		return audio;
	}
}

/// <summary>The glass of the phone's screen: a tap on it (`tap Screen`) is a touch in Input.touches for one frame,
/// for the code that polls Input.touchCount rather than listening to a gesture (the intro's tap to skip).</summary>
public class ScreenGlass : TouchScript.Gestures.Gesture
{
	protected override void touchesBegan(IList<ITouch> touches)
	{
		InputFeed.Tap(touches[0].Position);
	}
}
