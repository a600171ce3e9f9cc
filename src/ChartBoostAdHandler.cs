/*
 * Shows a Chartboost interstitial at one fixed location, then caches the next one there, and runs
 * the optional callback at once rather than after the ad closes.
 */
using System;
using UnityEngine;

public class ChartBoostAdHandler : MonoBehaviour {
   
    void Start() {
    }

    void Update() {

    }

    public static void ShowAd(Action callback)
    {
        string location = "ReplayAfterSinglePlayerRace";
        Chartboost.showInterstitial(location);
        Chartboost.cacheInterstitial(location);

        if (null != callback)
            callback();
    }
}
