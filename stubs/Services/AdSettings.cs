// Stand-in for the ad networks' fill (host side of GoogleMobileAds, Chartboost and Unity Ads): with no network no ad is available.
namespace UnityEngine.StandIn
{
	public static class AdSettings
	{
		/// <summary>Whether no ad loads: the device has no network.</summary>
		internal static bool NoAd
		{
			get { return Application.internetReachability == NetworkReachability.NotReachable; }
		}
	}
}
