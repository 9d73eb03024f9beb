// Stand-in for AdRequest and its Builder (Google Mobile Ads): keeps the extras and the child-directed tag the game asks for.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		readonly Dictionary<string, string> extras;
		readonly bool? childDirected;

		AdRequest(Dictionary<string, string> extras, bool? childDirected)
		{
			this.extras = extras;
			this.childDirected = childDirected;
		}

		internal string Describe()
		{
			string text = "";
			foreach (KeyValuePair<string, string> e in extras)
				text += " " + e.Key + "=" + e.Value;
			if (childDirected.HasValue)
				text += " child-directed=" + childDirected.Value;
			return text;
		}

		public class Builder
		{
			readonly Dictionary<string, string> extras = new Dictionary<string, string>();
			bool? childDirected;

			public Builder AddExtra(string key, string value)
			{
				extras[key] = value;
				return this;
			}

			public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
			{
				childDirected = tagForChildDirectedTreatment;
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest(new Dictionary<string, string>(extras), childDirected);
			}
		}
	}
}
