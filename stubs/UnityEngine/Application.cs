// Stand-in for UnityEngine.Application (Unity engine): level loading by name or build index, paths, platform and
// settings that the host sets (internet reachability, system language).
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
		public static string streamingAssetsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets");
		public static NetworkReachability internetReachability = NetworkReachability.NotReachable;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static int targetFrameRate { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		/// <summary>Set by Quit; the host stops when it sees it.</summary>
		public static bool quitRequested;

		/// <summary>Every URL that OpenURL was given, for the host and tests to read.</summary>
		public static readonly System.Collections.Generic.List<string> openedUrls = new System.Collections.Generic.List<string>();

		public static int loadedLevel
		{
			get { return Engine.loadedSceneIndex; }
		}

		public static string loadedLevelName
		{
			get { return Engine.loadedSceneName; }
		}

		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(name);
		}

		public static void LoadLevel(int index)
		{
			Engine.RequestLoad(Engine.SceneName(index));
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Engine.RequestLoad(name);
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return Engine.RequestLoad(Engine.SceneName(index));
		}

		public static void OpenURL(string url)
		{
			Debug.Log("[engine] OpenURL " + url);
			openedUrls.Add(url);
		}

		public static void Quit()
		{
			Debug.Log("[engine] Application.Quit");
			quitRequested = true;
		}
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WebGLPlayer = 17
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = 18
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 320f;
		public static int sleepTimeout { get; set; }
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier = "local-device";
	}
}
