// Stand-in for the ad networks' fill (host side of GoogleMobileAds, Chartboost and Unity Ads): the host's switch that makes every ad unavailable.
namespace UnityEngine.StandIn
{
	public static class AdSettings
	{
		/// <summary>When true, ad loads fail and no ad is ready, so the game takes its no-ad branch.</summary>
		public static bool noAdAvailable;
	}
}
