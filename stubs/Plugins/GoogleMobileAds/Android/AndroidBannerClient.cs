// Stand-in for the Google Mobile Ads Unity plugin's Android banner client: the game shows no banner, so it does nothing.
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Android
{
	internal class AndroidBannerClient : IGoogleMobileAdsBannerClient
	{
		public AndroidBannerClient(IAdListener listener)
		{
		}
	}
}
