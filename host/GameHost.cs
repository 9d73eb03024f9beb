/*
 * Plays the engine host for one game run. Start clears all static engine-side state, points paths
 * and social settings at this machine, starts the local game server when online, builds the
 * content file, registers GameParameters and the scenes, and loads scene 0. Run then takes one
 * text command at a time. Input commands drive the input feeds, then advance a fixed number of
 * frames through Wait at 60 frames per second. The quit flag is set by the quit command or by
 * Application.quitRequested. It stops Wait early and ends the caller's read loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// Does Unity's part as host: builds the scenes that the game loads, registers the assets it loads by name,
/// creates GameParameters with settings that point at this machine, runs frames and feeds input.
/// </summary>
public class GameHost
{
	public readonly HostSettings settings;
	public bool quit;
	/// <summary>
	/// Kept across Start calls and reused while its folder still matches the update folder.
	/// </summary>
	GameServer server;

	public GameHost(HostSettings settings)
	{
		this.settings = settings;
	}

	public void Start()
	{
		// Start can run again on the same host, so every static registry is emptied first and each
		// run begins from nothing.
		Engine.Reset();
		Assets.Clear();
		AnimationEvents.Clear();
		InputFeed.Clear();
		Sounds.Clear();
		Billing.Clear();
		SocialAchievements.Reset();
		Application.quitRequested = false;
		Directory.CreateDirectory(settings.dataDir);
		Application.persistentDataPath = settings.dataDir;
		PrefsStore.Reset();
		Application.streamingAssetsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets");
		Application.internetReachability = settings.online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		SocialSettings.Reset();
		SocialSettings.online = settings.online;
		SocialSettings.playerId = settings.playerId;
		SocialSettings.playerName = settings.playerName;
		foreach (HostSettings.Friend friend in settings.friends)
			SocialSettings.AddFriend(friend.id, friend.name, friend.score);
		Analytics.lines.Clear();
		Push.registered = false;
		WebSettings.hostMap.Clear();
		if (settings.online)
		{
			// Compares against the full path of updateDir, so "updates" and its absolute form
			// count as the same folder. A change of saveDir alone keeps the existing server.
			if (server == null || server.folder != Path.GetFullPath(settings.updateDir))
				server = new GameServer(settings.updateDir, settings.saveDir);
			server.Start();
			// Both server host names resolve to the one local server URL.
			WebSettings.hostMap[HostSettings.gameServerHost] = server.baseUrl;
			WebSettings.hostMap[HostSettings.saveServerHost] = server.baseUrl;
		}
		// Built in StreamingAssets before GameParameters and the scenes are registered and scene 0
		// loads.
		ContentDatabase.Build(Application.streamingAssetsPath, "data.sql", "data.dat");
		Assets.Register("GameParameters", CreateGameParameters());
		Scenes.Register(this);
		Engine.LoadScene(Engine.SceneName(0));
	}

	/// <summary>The settings asset, as the game's Resources/GameParameters would hold it, pointed at this machine.</summary>
	GameParameters CreateGameParameters()
	{
		GameParameters p = ScriptableObject.CreateInstance<GameParameters>();
		p.name = "GameParameters";
		// These defaults are set before settings.parameters are applied, so a --param for the same
		// field overrides them.
		Set(p, "m_internetCheckHost", "localhost");
		Set(p, "m_updateListUrlRoot", "https://" + HostSettings.gameServerHost + "/sc/");
		Set(p, "m_googleLocalizationActive", true);
		foreach (string on in new[] { "m_googleMenuStoreActive", "m_googleMenuFriendsActive", "m_googlePromoCodeActive", "m_googleAdjustResolution",
			"m_googleUseStamina", "m_googleAdMobActive", "m_googleKochavaActive", "m_googleShowFriendProgress" })
			Set(p, on, true);
		Set(p, "m_rateGameAfterLevel", new[] { 1, 3, 5 });
		foreach (KeyValuePair<string, string> param in settings.parameters)
		{
			// Parameter names must be non-public instance fields of GameParameters. An unknown
			// name throws MissingFieldException.
			FieldInfo f = typeof(GameParameters).GetField(param.Key, BindingFlags.Instance | BindingFlags.NonPublic);
			if (f == null)
				throw new MissingFieldException("GameParameters", param.Key);
			if (!f.FieldType.IsArray)
			{
				// Converts with the invariant culture, so "true" becomes a bool and "2.5" a float
				// whatever the machine's locale.
				Set(p, param.Key, Convert.ChangeType(param.Value, f.FieldType, CultureInfo.InvariantCulture));
				continue;
			}
			// An array field takes comma-separated values, e.g. "1,3,5" for an int[] gives { 1, 3,
			// 5 }.
			string[] parts = param.Value.Split(',');
			Array values = Array.CreateInstance(f.FieldType.GetElementType(), parts.Length);
			for (int i = 0; i < parts.Length; i++)
				values.SetValue(Convert.ChangeType(parts[i], f.FieldType.GetElementType(), CultureInfo.InvariantCulture), i);
			Set(p, param.Key, values);
		}
		return p;
	}

	/// <summary>
	/// Looks up public and non-public instance fields. A name not found throws
	/// MissingFieldException rather than being skipped.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		if (f == null)
			throw new MissingFieldException(target.GetType().Name, field);
		f.SetValue(target, value);
	}

	public void Stop()
	{
		Engine.Broadcast("OnApplicationQuit", null);
	}

	/// <summary>Runs S seconds of frames, or until the game quits.</summary>
	public void Wait(float seconds)
	{
		// Sixty frames per simulated second: Wait(0.5) runs 30 frames. The quit request is checked
		// after each frame, so the frame that requests quitting still completes.
		int frames = (int)Math.Round(seconds * 60f);
		for (int i = 0; i < frames && !quit; i++)
		{
			Engine.Frame();
			if (Application.quitRequested)
				quit = true;
		}
	}

	public void Run(string line)
	{
		// Splits at the first space only, so "type hello world" keeps "hello world" as the
		// argument. A bare command gets "".
		string[] parts = line.Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "wait":
				Wait(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "tap":
				Tap(arg);
				break;
			case "swipe":
				Swipe(arg);
				break;
			case "level":
				if (!Engine.HasScene(arg))
					throw new ArgumentException("no scene " + arg);
				Application.LoadLevel(arg);
				Wait(Time.frameLength);
				break;
			case "pinch":
				Pinch(arg);
				break;
			case "focus":
				if (arg != "lost" && arg != "back")
					throw new ArgumentException("focus lost|back");
				// "lost" broadcasts OnApplicationPause(true) and "back" broadcasts false.
				Engine.Broadcast("OnApplicationPause", arg == "lost");
				Wait(Time.frameLength * 2);
				break;
			case "key":
				// Matching is case-insensitive. An unknown key name makes Enum.Parse throw
				// ArgumentException, which Program reports like the other command errors.
				InputFeed.Key((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
				Wait(Time.frameLength * 2);
				break;
			case "type":
				if (!KeyboardFeed.Type(arg))
					throw new ArgumentException("no on-screen keyboard is open");
				Wait(Time.frameLength * 2);
				break;
			case "screen":
				// Reports the current state without advancing any frames.
				Console.Out.Write(Screen());
				break;
			case "quit":
				quit = true;
				break;
			default:
				throw new ArgumentException("unknown command " + parts[0] + " (wait S, tap NAME[#N], swipe left|right|up|down, pinch in|out, focus lost|back, key NAME, type TEXT, level NAME, screen, quit)");
		}
	}

	/// <summary>Clicks the active object of that name (NAME#N: the Nth of that name in scene order) the way the event
	/// system would: a uGUI Button or Toggle, else the TouchScript gestures (press, release, tap) of the object and its parents.</summary>
	public void Tap(string arg)
	{
		string name = arg;
		int n;
		// "Play#2" selects the second object named Play. A '#' at index 0, a non-number or a value
		// below 1 keeps the whole argument as the name with n = 1.
		int hash = arg.LastIndexOf('#');
		if (hash > 0 && int.TryParse(arg.Substring(hash + 1), out n) && n > 0)
			name = arg.Substring(0, hash);
		else
			n = 1;
		GameObject target = null;
		foreach (GameObject go in Engine.RootObjects())
		{
			// Without includeInactive only active objects are listed, depth-first from each root.
			// The count carries over from one root to the next, so the Nth match is counted across
			// the whole scene.
			foreach (Transform t in go.GetComponentsInChildren<Transform>())
			{
				if (t.name == name && --n == 0)
				{
					target = t.gameObject;
					break;
				}
			}
			if (target != null)
				break;
		}
		if (target == null)
			throw new ArgumentException("no active object named " + arg);
		// The uGUI click is tried first, and gestures only when it reports nothing clicked.
		if (!UIInput.Click(target) && !Gestures.Tap(target))
			throw new ArgumentException(name + " takes no click or tap");
		Wait(Time.frameLength * 2);
	}

	/// <summary>A quick swipe across the middle of the screen, then the frames it takes.</summary>
	public void Swipe(string direction)
	{
		// The swipe starts at the screen centre and ends 200 pixels away in the chosen direction.
		// Screen y grows upward, so "up" moves towards the top.
		Vector2 centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
		Vector2 d;
		switch (direction)
		{
			case "left": d = Vector2.left; break;
			case "right": d = Vector2.right; break;
			case "up": d = Vector2.up; break;
			case "down": d = Vector2.down; break;
			default: throw new ArgumentException("swipe left|right|up|down");
		}
		InputFeed.Swipe(centre, centre + d * 200f, 3);
		Wait(Time.frameLength * 6);
	}

	/// <summary>Two fingers spreading apart (out: zoom in on the content) or closing in, about the screen's centre.</summary>
	public void Pinch(string direction)
	{
		if (direction != "in" && direction != "out")
			throw new ArgumentException("pinch in|out");
		Vector2 centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
		bool spread = direction == "out";
		// "out" spreads the fingers from 200 to 500 apart, and "in" closes them from 500 to 200.
		InputFeed.Pinch(centre, spread ? 200f : 500f, spread ? 500f : 200f, 6);
		Wait(Time.frameLength * 9);
	}

	/// <summary>The loaded scene and the text of every active Text and TextMesh.</summary>
	public string Screen()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("scene: " + Application.loadedLevelName);
		// Only enabled Text components with text are listed, and line breaks are flattened so each
		// entry stays on one output line.
		foreach (UnityEngine.UI.Text text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
		{
			if (text.enabled && !string.IsNullOrEmpty(text.text))
				sb.AppendLine("  " + text.name + ": " + text.text.Replace("\n", " "));
		}
		foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>())
		{
			if (!string.IsNullOrEmpty(mesh.text))
				sb.AppendLine("  " + mesh.name + ": " + mesh.text.Replace("\n", " "));
		}
		return sb.ToString();
	}
}
