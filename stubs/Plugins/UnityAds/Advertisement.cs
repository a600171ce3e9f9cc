// Stand-in for Unity Ads (UnityEngine.Advertisements: Advertisement, ShowOptions, ShowResult): once initialised an ad is
// always ready; shown, it plays for a second of game time and reports Finished. No network.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public bool pause { get; set; }
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		const float AD_SECONDS = 1f;


		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }
		public static bool allowPrecache { get; set; }

		public static void Initialize(string appId, bool testMode)
		{
			Debug.Log("[UnityAds] Initialize " + appId + " testMode:" + testMode);
			isInitialized = true;
		}

		public static bool isReady(string zoneId)
		{
			return isInitialized;
		}

		/// <summary>Not ready: the result is Failed at once.</summary>
		public static void Show(string zoneId, ShowOptions options)
		{
			Debug.Log("[UnityAds] Show zone:" + zoneId);
			Action<ShowResult> callback = options != null ? options.resultCallback : null;
			if (!isReady(zoneId))
			{
				if (callback != null)
					callback(ShowResult.Failed);
				return;
			}
			SdkRunner.After(AD_SECONDS, () =>
			{
				if (callback != null)
					callback(ShowResult.Finished);
			});
		}
	}
}
