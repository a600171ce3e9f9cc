/*
 * Static entry points for ads. Initialize starts the ad SDKs. The show methods first check
 * Settings.IsAdDisabled and, when ads are enabled, hand off to DFPAdHandler.
 */
using UnityEngine;

public class AdHandler : MonoBehaviour {
	private const string AndroidAppId = "YOUR_ANDROID_APP_ID";
	private const string AndroidAppSignature = "YOUR_ANDROID_APP_SIGNATURE";

	private const string IOSAppId = "YOUR_IOS_APP_ID";
	private const string IOSAppSignature = "YOUR_IOS_APP_SIGNATURE";

	public static bool m_InitialAdShown = false;
	
	public static void Initialize()
	{
		Chartboost.init(AndroidAppId, AndroidAppSignature, IOSAppId, IOSAppSignature, m_InitialAdShown);
		June.VideoAds.VideoAdManager.Initialize ();

	}

	public static void ShowStartInterstitial()
	{
		if (Settings.IsAdDisabled)
			return;

		DFPAdHandler.ShowStartInterstitial ();
	}

	public static void ShowGameInterstitial(System.Action callback)
	{
		// With ads disabled the callback still runs, synchronously, so callers that continue in it
		// are not left waiting; a null callback is skipped.
		if (Settings.IsAdDisabled) {
			if (callback != null)
				callback ();
			return;
		}

		DFPAdHandler.ShowGameInterstitial (callback);
	}

	public static void ShowGameInterstitial()
	{
		ShowGameInterstitial (null);
	}
}
