namespace Trinity.Ads
{
	/// <summary>
	/// An app the ads targeting checks for, as cached in XML.
	/// </summary>
	public class InstalledApp
	{
		public string appCode;
		public bool isInstalled;
	}
}
