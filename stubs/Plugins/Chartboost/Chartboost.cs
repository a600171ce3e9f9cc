// Stand-in for the Chartboost SDK (init, showInterstitial, cacheInterstitial): logs what it is asked; an interstitial is
// always cached and shows at once. No network.
using UnityEngine;

public static class Chartboost
{
	public static void init(string androidAppId, string androidAppSignature, string iosAppId, string iosAppSignature, bool shouldRequestInterstitialsInFirstSession)
	{
		Debug.Log("[Chartboost] init " + androidAppId);
	}

	public static void showInterstitial(string location)
	{
		Debug.Log("[Chartboost] showInterstitial " + location);
	}

	public static void cacheInterstitial(string location)
	{
		Debug.Log("[Chartboost] cacheInterstitial " + location);
	}
}
