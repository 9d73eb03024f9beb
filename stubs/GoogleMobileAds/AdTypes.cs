// Stand-in for the Google Mobile Ads value types (AdSize, AdPosition, AdFailedToLoadEventArgs, Reward): plain holders.
using System;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		readonly int width;
		readonly int height;

		AdSize(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public static readonly AdSize Banner = new AdSize(320, 50);

		public override string ToString()
		{
			return width + "x" + height;
		}
	}

	public enum AdPosition
	{
		Top,
		Bottom
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}
}
