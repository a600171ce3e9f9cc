// Stand-in for the Google Mobile Ads Unity plugin's Android interstitial client: an ad loads at once; shown, it closes after a
// second of game time and reports that to its listener. No network.
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Android
{
	internal class AndroidInterstitialClient : IGoogleMobileAdsInterstitialClient
	{
		const float AD_SECONDS = 1f;

		readonly IAdListener m_Listener;
		string m_AdUnitId;
		bool m_Loaded;
		bool m_Destroyed;

		public AndroidInterstitialClient(IAdListener listener)
		{
			m_Listener = listener;
		}

		public void CreateInterstitialAd(string adUnitId)
		{
			m_AdUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			Debug.Log("[GoogleMobileAds] LoadAd " + m_AdUnitId + " extras: " + string.Join(", ", request.Extras));
			m_Loaded = true;
		}

		public bool IsLoaded()
		{
			return m_Loaded && !m_Destroyed;
		}

		public void ShowInterstitial()
		{
			if (!m_Loaded || m_Destroyed)
			{
				Debug.Log("[GoogleMobileAds] ShowInterstitial: no ad loaded");
				return;
			}
			Debug.Log("[GoogleMobileAds] ShowInterstitial " + m_AdUnitId);
			m_Loaded = false;
			SdkRunner.After(AD_SECONDS, () =>
			{
				Debug.Log("[GoogleMobileAds] interstitial closed " + m_AdUnitId);
				m_Listener.FireAdClosed();
			});
		}

		public void DestroyInterstitial()
		{
			m_Destroyed = true;
		}
	}
}
