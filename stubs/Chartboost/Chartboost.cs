// Stand-in for the Chartboost SDK (ChartboostSDK): caches interstitials and rewarded videos unless there is no network; a shown ad is watched to its end and reports on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace ChartboostSDK
{
	public static class Chartboost
	{
		static readonly List<CBLocation> interstitials = new List<CBLocation>();
		static readonly List<CBLocation> rewardedVideos = new List<CBLocation>();

		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		public static void cacheInterstitial(CBLocation location)
		{
			if (AdSettings.NoAd)
			{
				Debug.Log("[ads] chartboost interstitial " + location + " failed to load: no ad found");
				ServiceQueue.Later(() =>
				{
					if (didFailToLoadInterstitial != null)
						didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
				});
				return;
			}
			if (!interstitials.Contains(location))
				interstitials.Add(location);
			Debug.Log("[ads] chartboost interstitial " + location + " cached");
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return !AdSettings.NoAd && interstitials.Contains(location);
		}

		/// <summary>Shows the cached interstitial, which is used up; it is dismissed on the next frame.</summary>
		public static void showInterstitial(CBLocation location)
		{
			if (!hasInterstitial(location))
			{
				Debug.Log("[ads] chartboost interstitial " + location + " not shown: none cached");
				ServiceQueue.Later(() =>
				{
					if (didFailToLoadInterstitial != null)
						didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
				});
				return;
			}
			interstitials.Remove(location);
			Debug.Log("[ads] chartboost interstitial " + location + " shown");
			ServiceQueue.Later(() =>
			{
				Debug.Log("[ads] chartboost interstitial " + location + " dismissed");
				if (didDismissInterstitial != null)
					didDismissInterstitial(location);
			});
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			if (AdSettings.NoAd)
			{
				Debug.Log("[ads] chartboost rewarded video " + location + " failed to load: no ad found");
				return;
			}
			if (!rewardedVideos.Contains(location))
				rewardedVideos.Add(location);
			Debug.Log("[ads] chartboost rewarded video " + location + " cached");
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return !AdSettings.NoAd && rewardedVideos.Contains(location);
		}

		/// <summary>Shows the cached video, which is used up; it is watched to its end and completes on the next frame with a reward of 1.</summary>
		public static void showRewardedVideo(CBLocation location)
		{
			if (!hasRewardedVideo(location))
			{
				Debug.Log("[ads] chartboost rewarded video " + location + " not shown: none cached");
				return;
			}
			rewardedVideos.Remove(location);
			Debug.Log("[ads] chartboost rewarded video " + location + " shown");
			ServiceQueue.Later(() =>
			{
				Debug.Log("[ads] chartboost rewarded video " + location + " completed");
				if (didCompleteRewardedVideo != null)
					didCompleteRewardedVideo(location, 1);
			});
		}
	}

	/// <summary>A named place in the game where an ad may show.</summary>
	public class CBLocation
	{
		readonly string name;

		CBLocation(string name)
		{
			this.name = name;
		}

		public static readonly CBLocation Default = new CBLocation("Default");
		public static readonly CBLocation MainMenu = new CBLocation("Main Menu");
		public static readonly CBLocation LevelStart = new CBLocation("Level Start");

		public override string ToString()
		{
			return name;
		}
	}

	public enum CBImpressionError
	{
		NoAdFound
	}
}
