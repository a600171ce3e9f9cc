// Stand-in for the Google Mobile Ads Unity plugin's InterstitialAd: forwards to the platform client from src's factory and
// raises the plugin's AdClosed event when the client reports it.
using System;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd : GoogleMobileAds.Common.IAdListener
	{
		readonly GoogleMobileAds.Common.IGoogleMobileAdsInterstitialClient m_Client;

		public event EventHandler<EventArgs> AdClosed;

		public InterstitialAd(string adUnitId)
		{
			m_Client = GoogleMobileAdsClientFactory.GetGoogleMobileAdsInterstitialClient(this);
			m_Client.CreateInterstitialAd(adUnitId);
		}

		public void LoadAd(AdRequest request)
		{
			m_Client.LoadAd(request);
		}

		public bool IsLoaded()
		{
			return m_Client.IsLoaded();
		}

		public void Show()
		{
			m_Client.ShowInterstitial();
		}

		public void Destroy()
		{
			m_Client.DestroyInterstitial();
		}

		void GoogleMobileAds.Common.IAdListener.FireAdClosed()
		{
			if (AdClosed != null)
				AdClosed(this, EventArgs.Empty);
		}
	}
}
