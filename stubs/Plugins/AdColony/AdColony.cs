// Stand-in for the AdColony SDK (Configure, IsVideoAvailable, ShowVideoAd, events): once configured a video is always
// available; shown, it starts now and finishes after a second of game time. No network.
using System;
using UnityEngine;

public static class AdColony
{
	const float AD_SECONDS = 1f;

	static bool s_Configured;

	public static event Action OnVideoStarted;
	public static event Action<bool> OnVideoFinished;
	public static event Action<bool, string> OnAdAvailabilityChange;

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		Debug.Log("[AdColony] Configure version:" + appVersion + " app:" + appId + " zones:" + string.Join(",", zoneIds));
		s_Configured = true;
		if (OnAdAvailabilityChange != null)
			OnAdAvailabilityChange(true, zoneIds.Length > 0 ? zoneIds[0] : string.Empty);
	}

	public static bool IsVideoAvailable()
	{
		return s_Configured;
	}

	public static void ShowVideoAd()
	{
		Debug.Log("[AdColony] ShowVideoAd");
		if (!IsVideoAvailable())
			return;
		if (OnVideoStarted != null)
			OnVideoStarted();
		SdkRunner.After(AD_SECONDS, () =>
		{
			if (OnVideoFinished != null)
				OnVideoFinished(true);
		});
	}
}
