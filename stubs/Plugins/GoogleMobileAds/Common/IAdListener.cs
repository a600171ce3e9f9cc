// Stand-in for the Google Mobile Ads Unity plugin's IAdListener: what a platform client reports back to an ad.
namespace GoogleMobileAds.Common
{
	public interface IAdListener
	{
		void FireAdLoaded();
		void FireAdFailedToLoad(string message);
		void FireAdOpened();
		void FireAdClosed();
	}
}
