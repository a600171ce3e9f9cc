// Stand-in for the Google Mobile Ads Unity plugin's AdRequest and AdRequest.Builder: keeps the targeting extras.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public Dictionary<string, string> Extras { get; private set; }

		AdRequest(Builder builder)
		{
			Extras = new Dictionary<string, string>(builder.m_Extras);
		}

		public class Builder
		{
			internal readonly Dictionary<string, string> m_Extras = new Dictionary<string, string>();

			public Builder AddExtra(string key, string value)
			{
				m_Extras[key] = value;
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest(this);
			}
		}
	}
}
