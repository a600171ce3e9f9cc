/*
 * A component kept across scene loads that stores one-shot interstitial callbacks by string handle
 * and runs the matching one when completion is reported.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Trinity.Ads;
using Trinity.Ads.Google;

namespace Trinity.Ads.Google
{
public class GoogleAdsServiceMessageProxy : MonoBehaviour {
		
	public AdsService adsService;
		
	Dictionary<string, Action> interstitialCallbacks = new Dictionary<string, Action> ();

	void Awake()
	{
			DontDestroyOnLoad (gameObject);
	}

	public void AddInterstitialCallback(string key, Action callback)
	{
		// Dictionary.Add throws on a handle that is already pending.
		interstitialCallbacks.Add (key, callback);
	}

	public void OnBannerShown(string tag)
	{
	}

	public void OnInterstitialShown(string tag)
	{
	}

	public void OnShowInterstitialComplete(string callbackHandle)
	{
		Action action;
		if (interstitialCallbacks.TryGetValue (callbackHandle, out action))
		{
			// Removing before invoking makes each callback run once and lets it re-register the
			// same handle; unknown handles are ignored.
			interstitialCallbacks.Remove (callbackHandle);
			action ();
		}
	}
}
}
