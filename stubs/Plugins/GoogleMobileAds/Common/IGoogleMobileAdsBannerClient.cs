// Stand-in for the Google Mobile Ads Unity plugin's IGoogleMobileAdsBannerClient: the game shows no banner, so it has no members here.
namespace GoogleMobileAds.Common
{
	public interface IGoogleMobileAdsBannerClient
	{
	}
}
