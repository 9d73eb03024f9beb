// Stand-in for BannerView (Google Mobile Ads): a banner that loads unless there is no network, and shows, hides and goes away as told; it draws nothing.
using UnityEngine;
using UnityEngine.StandIn;

namespace GoogleMobileAds.Api
{
	public class BannerView
	{
		readonly string adUnitId;
		readonly AdSize size;
		readonly AdPosition position;
		bool loaded;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			this.adUnitId = adUnitId;
			size = adSize;
			this.position = position;
		}

		public void LoadAd(AdRequest request)
		{
			loaded = !AdSettings.NoAd;
			Debug.Log("[ads] admob banner " + adUnitId + " " + size + " at " + position + (loaded ? " loaded" : " failed to load: no fill") + request.Describe());
		}

		public void Show()
		{
			Debug.Log(loaded ? "[ads] admob banner shown" : "[ads] admob banner not shown: nothing loaded");
		}

		public void Hide()
		{
			Debug.Log("[ads] admob banner hidden");
		}

		public void Destroy()
		{
			loaded = false;
			Debug.Log("[ads] admob banner destroyed");
		}
	}
}
