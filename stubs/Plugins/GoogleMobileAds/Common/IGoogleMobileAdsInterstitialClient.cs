// Stand-in for the Google Mobile Ads Unity plugin's IGoogleMobileAdsInterstitialClient: the platform side of an interstitial.
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
	public interface IGoogleMobileAdsInterstitialClient
	{
		void CreateInterstitialAd(string adUnitId);
		void LoadAd(AdRequest request);
		bool IsLoaded();
		void ShowInterstitial();
		void DestroyInterstitial();
	}
}
