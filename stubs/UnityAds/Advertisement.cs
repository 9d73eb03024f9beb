// Stand-in for Unity Ads 1.x (UnityEngine.Advertisements): ready once initialized unless there is no network; a shown video is watched to its end and reports Finished on the next frame.
using System;
using UnityEngine.StandIn;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		static bool initialized;

		public enum DebugLevel
		{
			ERROR = 1
		}

		public static DebugLevel debugLevel { get; set; }

		public static bool isSupported
		{
			get { return true; }
		}

		public static bool isInitialized
		{
			get { return initialized; }
		}

		public static void Initialize(string appId, bool testMode)
		{
			initialized = true;
			Debug.Log("[ads] unity ads initialized (game " + appId + (testMode ? ", test mode" : "") + ")");
		}

		public static bool IsReady()
		{
			return initialized && !AdSettings.NoAd;
		}

		/// <summary>Shows the zone's video (the default zone for null); with none ready the result is Failed.</summary>
		public static void Show(string zoneId, ShowOptions options)
		{
			string zone = zoneId ?? "default zone";
			ShowResult result = IsReady() ? ShowResult.Finished : ShowResult.Failed;
			Debug.Log(result == ShowResult.Finished ? "[ads] unity ads video shown (" + zone + ")" : "[ads] unity ads video not shown (" + zone + "): none ready");
			ServiceQueue.Later(() =>
			{
				if (result == ShowResult.Finished)
					Debug.Log("[ads] unity ads video finished (" + zone + ")");
				if (options != null && options.resultCallback != null)
					options.resultCallback(result);
			});
		}
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}
}
