// Stand-in for InterstitialAd (Google Mobile Ads): loads unless there is no network; a shown ad is watched to its end and reports closed on the next frame.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;

		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			loaded = !AdSettings.NoAd;
			Debug.Log("[ads] admob interstitial " + adUnitId + (loaded ? " loaded" : " failed to load: no fill") + request.Describe());
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		/// <summary>An interstitial is shown once; it must be loaded again for the next showing.</summary>
		public void Show()
		{
			if (!loaded)
			{
				Debug.Log("[ads] admob interstitial " + adUnitId + " not shown: not loaded");
				return;
			}
			loaded = false;
			Debug.Log("[ads] admob interstitial " + adUnitId + " shown");
			ServiceQueue.Later(() =>
			{
				Debug.Log("[ads] admob interstitial " + adUnitId + " closed");
				if (OnAdClosed != null)
					OnAdClosed(this, EventArgs.Empty);
			});
		}

		public void Destroy()
		{
			loaded = false;
			Debug.Log("[ads] admob interstitial " + adUnitId + " destroyed");
		}
	}
}
