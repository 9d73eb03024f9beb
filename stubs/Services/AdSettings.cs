// Stand-in for the ad networks' fill (host side of GoogleMobileAds, Chartboost and Unity Ads): the host's switch that makes every ad unavailable; with no network none is available either.
namespace UnityEngine.StandIn
{
	public static class AdSettings
	{
		/// <summary>When true, ad loads fail and no ad is ready, so the game takes its no-ad branch.</summary>
		public static bool noAdAvailable;

		/// <summary>Whether no ad loads: "no ad available" is set, or the device has no network.</summary>
		internal static bool NoAd
		{
			get { return noAdAvailable || Application.internetReachability == NetworkReachability.NotReachable; }
		}
	}
}
