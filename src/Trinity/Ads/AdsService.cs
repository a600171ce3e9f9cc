namespace Trinity.Ads
{
	/// <summary>
	/// The ads service a GoogleAdsServiceMessageProxy reports to.
	/// </summary>
	public class AdsService
	{
	}
}
