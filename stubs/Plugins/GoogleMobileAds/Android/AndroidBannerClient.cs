// Stand-in for the Google Mobile Ads Unity plugin's Android banner client: the game shows no banner; it only keeps its listener.
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Android
{
	internal class AndroidBannerClient : IGoogleMobileAdsBannerClient
	{
		readonly IAdListener m_Listener;

		public AndroidBannerClient(IAdListener listener)
		{
			m_Listener = listener;
		}
	}
}
