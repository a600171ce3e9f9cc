// Stand-in for the Vungle SDK (init, isAdvertAvailable, playAd, events): once initialised an ad is always cached; played, it
// starts now and after a second of game time reports a full view and its end. No network.
using System;
using UnityEngine;

public static class Vungle
{
	const double AD_SECONDS = 1.0;

	static bool s_Initialized;

	public static event Action onAdStartedEvent;
	public static event Action onAdEndedEvent;
	public static event Action<double, double> onAdViewedEvent;
	public static event Action onCachedAdAvailableEvent;

	public static void init(string androidAppId, string iosAppId)
	{
		Debug.Log("[Vungle] init android:" + androidAppId + " ios:" + iosAppId);
		s_Initialized = true;
		if (onCachedAdAvailableEvent != null)
			onCachedAdAvailableEvent();
	}

	public static bool isAdvertAvailable()
	{
		return s_Initialized;
	}

	public static void playAd(bool incentivized, string user)
	{
		Debug.Log("[Vungle] playAd incentivized:" + incentivized + " user:" + user);
		if (!isAdvertAvailable())
			return;
		if (onAdStartedEvent != null)
			onAdStartedEvent();
		SdkRunner.After((float)AD_SECONDS, () =>
		{
			if (onAdViewedEvent != null)
				onAdViewedEvent(AD_SECONDS, AD_SECONDS);
			if (onAdEndedEvent != null)
				onAdEndedEvent();
		});
	}
}
