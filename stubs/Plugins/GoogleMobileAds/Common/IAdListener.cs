// Stand-in for the Google Mobile Ads Unity plugin's IAdListener: what a platform client reports back to an ad.
namespace GoogleMobileAds.Common
{
	public interface IAdListener
	{
		void FireAdClosed();
	}
}
