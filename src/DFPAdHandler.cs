/*
 * Loads and shows Google Mobile Ads interstitials on Android through one static component instance
 * that holds at most one InterstitialAd at a time. CreateAndroidAdService picks a start or game ad
 * unit from the tag and a tablet check, sends a targeted request and hooks the close event.
 * ShowStartInterstitial and ShowGameInterstitial create or reuse that ad and then show it. When an
 * ad closes, it is destroyed, a game interstitial is preloaded in its place, and a stored game
 * callback or the creator's callback resumes play. Awake must run first so that Instance exists
 * and the conversion is reported.
 */
using Trinity;
using Trinity.Ads;
using GoogleMobileAds.Api;
using UnityEngine;
using System;

public class DFPAdHandler : MonoBehaviour {
    /// <summary>
    /// Set in Awake and again in Start. Every static method reaches the ad service through it, so
    /// they need this component to have woken up first.
    /// </summary>
    public static DFPAdHandler Instance;

    public const string STORE = "play";
    public const string START_INTERSTITIAL = "start_interstitial";
    public const string GAME_INTERSTITIAL = "game_interstitial";
    public const string CONVERSION_TRACKING_ID = "YOUR_CONVERSION_ID";
    private const int LEVEL_TO_SHOW_START_INTERSTITIAL = 7;
    public const string AD_UNIT_ID_START_INTERSTITIAL_TABLET = "YOUR_AD_UNIT_ID_START_INTERSTITIAL_TABLET";
    public const string AD_UNIT_ID_GAME_INTERSTITIAL_TABLET =  "YOUR_AD_UNIT_ID_GAME_INTERSTITIAL_TABLET";
    public const string AD_UNIT_ID_START_INTERSTITIAL_PHONE =  "YOUR_AD_UNIT_ID_START_INTERSTITIAL_PHONE";
    public const string AD_UNIT_ID_GAME_INTERSTITIAL_PHONE = "YOUR_AD_UNIT_ID_GAME_INTERSTITIAL_PHONE";

    float next_interstital_window;

    /// <summary>
    /// Set by ShowGameInterstitial only when a game ad is actually shown. The close handler reads
    /// and clears it, so each stored callback runs at most once.
    /// </summary>
    private static Action gameCloseCallback;

    /// <summary>
    /// Null means no ad has been created yet, or the last one was closed and its replacement has
    /// not yet been assigned.
    /// </summary>
    public InterstitialAd AndroidAdsService {
        get;
        private set;
    }

    // Use this for initialization
    void Awake() {
        Instance = this;
        TrackConversionId(CONVERSION_TRACKING_ID);
    }

    void Start() {
        // Start runs after Awake, so the service is cleared here and the next creation call starts
        // from none.
        AndroidAdsService = null;
        Instance = this;
    }

    public static void ShowStartInterstitial() {
        // This is true both when a service already existed and when a new one was built, and false
        // only after an exception.
        bool isNewService = CreateAndroidAdService(START_INTERSTITIAL);
        Util.Log("Showing start interstitial");
        if (isNewService) {
            // Unlike the game path, there is no IsLoaded check here, so Show is called even if the
            // ad is still loading.
            Instance.ShowInterstitial(START_INTERSTITIAL, 5.0f, ShowInterstitialCallBack);
        }
    }

    public static void ShowGameInterstitial(Action callback) {
        Util.Log("dfp instance " + Instance);
        // The caller's callback, which may still be null, is captured by the close handler only if
        // a new service is built on this call.
        bool isNewService = CreateAndroidAdService(GAME_INTERSTITIAL, callback);

        // A null callback becomes the empty default, so the else branch below can call it without
        // a check.
        if (null == callback)
            callback = ShowInterstitialCallBack;

        // False after an exception, or while the ad is not loaded yet; play then resumes at once
        // without an ad.
        if (isNewService && Instance.AndroidAdsService.IsLoaded()) {
            // Stored before showing, so the close handler resumes play through this callback even
            // when the service was built by an earlier call with a different one.
            gameCloseCallback = callback;
            Instance.ShowInterstitial(GAME_INTERSTITIAL, 5.0f, callback);
        } else {
            callback();
        }
    }

    public static void CreateStartAdService ()
    {
        CreateAndroidAdService(START_INTERSTITIAL, ShowInterstitialCallBack);
    }
    // Service for playing game interstitial
    public static void CreateAndroidAdService() {
        CreateAndroidAdService(GAME_INTERSTITIAL, ShowInterstitialCallBack);
    }

    public static bool CreateAndroidAdService(string adServiceTag)
    {
        return CreateAndroidAdService(adServiceTag, ShowInterstitialCallBack);
    }

    /// <summary>
    /// Builds, requests and wires one interstitial unless one already exists. In that case it
    /// returns true at once, and neither the tag nor the callback has any effect. Any exception is
    /// logged and yields false.
    /// </summary>
    public static bool CreateAndroidAdService(string adServiceTag, Action callback)
    {
        bool isServiceAdded = false;
        try {
        if (null == Instance) {
                Debug.Log("[DFPAdHandler] Instance is null");
        }

		// return if service is already present
		if (Instance.AndroidAdsService != null)
			return true;
        
            bool isTablet = Instance.IsTablet;
            // Defaults to the start unit, so a tag that matches neither constant still loads the
            // start interstitial for the device class.
            string unitId = isTablet ? AD_UNIT_ID_START_INTERSTITIAL_TABLET : AD_UNIT_ID_START_INTERSTITIAL_PHONE;

            if (START_INTERSTITIAL == adServiceTag) {
                Debug.Log("[DFPAdManager] about to show StartInterstitial");
                if (isTablet) {
                    unitId = AD_UNIT_ID_START_INTERSTITIAL_TABLET;
                } else {
                    unitId = AD_UNIT_ID_START_INTERSTITIAL_PHONE;
                }
            } else if (GAME_INTERSTITIAL == adServiceTag) {
                Debug.Log("[DFPAdManager] about to show GameInterstitial");
                if (isTablet) {
                    unitId = AD_UNIT_ID_GAME_INTERSTITIAL_TABLET;
                } else {
                    Debug.Log("[DFPAdManager][GameInterstitial] Not a tablet");
                    unitId = AD_UNIT_ID_GAME_INTERSTITIAL_PHONE;
                }
            }

		Instance.AndroidAdsService = new InterstitialAd(unitId);
        AdRequest.Builder adRequestBuilder = new AdRequest.Builder();
        // Targeting extras are all sent as strings: time since the last launch, app version,
        // store, language, screen size in pixels, and a user segment derived from the device's
        // unique identifier.
        adRequestBuilder.AddExtra("lastplay", TrinityPlatform.Instance.ElapsedTimeSinceLastLaunch.ToString());
        adRequestBuilder.AddExtra("version", NinjumpAPI.APP_VERSION.ToString());
        adRequestBuilder.AddExtra("store", STORE);
        adRequestBuilder.AddExtra("lang", Etcetera.GetDefaultLanguage());
        adRequestBuilder.AddExtra("screen_w", Screen.width.ToString());
        adRequestBuilder.AddExtra("screen_h", Screen.height.ToString());
        adRequestBuilder.AddExtra("segment", AdsTargetingParams.GenerateUserSegment(SystemInfo.deviceUniqueIdentifier).ToString());
		AdRequest request = adRequestBuilder.Build();
			
		Instance.AndroidAdsService.LoadAd(request);
			
		// The handler captures this call's callback. The replacement ad built inside it gets the
		// empty default, so later closes depend on gameCloseCallback.
		Instance.AndroidAdsService.AdClosed += (object sender, System.EventArgs e) => {
				Instance.AndroidAdsService.Destroy();
				Instance.AndroidAdsService = null;
				// Always preloads a game interstitial. For example, after a start ad closes, a
				// game ad is requested so the next ShowGameInterstitial can find one loaded.
				CreateAndroidAdService();

                // Play resumes through the callback of the latest shown game ad, else through this
                // caller callback.
                Action pending = gameCloseCallback;
                gameCloseCallback = null;
                if (null != pending)
                    pending();
                else if (null != callback)
                    callback();
                else
				    ShowInterstitialCallBack();
			};

            // Reached only when nothing threw, so the service was just assigned and this evaluates
            // to true.
            isServiceAdded = (null != Instance.AndroidAdsService);
        }
        catch (Exception e) {
            isServiceAdded = false;
            Debug.Log("[DFPHandler] CreateAndroidAdService ERROR: " + e.Message);
        }
        return isServiceAdded;
	}

	public void AdDisplayed() {
		Util.Log("DFP Ad displayed callback called");
	}

	/// <summary>
	/// Shows whatever service the static instance holds, and does nothing if none has been created.
	/// Completion is reported by the close handler, not here.
	/// </summary>
	public void ShowInterstitial(string ad_type, float timeout, Action callback) {
        Debug.Log("Showing Ad");
		if(Instance.AndroidAdsService == null) {
            Debug.Log("AndroidAdsService instance is null.");
			return;
		}

        Debug.Log("Calling Ad Show");
        Instance.AndroidAdsService.Show();
    }

	/// <summary>
	/// Empty default used when no caller callback is given, so the game path and the close handler
	/// always have something to call.
	/// </summary>
	private static void ShowInterstitialCallBack() {
	}

    bool IsTablet {
        get {
            return CheckIfTab();
        }
    }

	/// <summary>
	/// Reads a boolean resource named isTablet from the app's own package through the current
	/// Android activity. If no such resource exists, getIdentifier returns 0 and getBoolean throws.
	/// That, like any other failure, yields false, so the phone ad units are used.
	/// </summary>
	bool CheckIfTab() {
        bool isTab = false;
        try {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                if (jc != null) {
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                        if (jo != null) {
                            using (AndroidJavaObject resources = jo.Call<AndroidJavaObject>("getResources")) {
                                String pkgName = jo.Call<String>("getPackageName");
                                int keyId = resources.Call<int>("getIdentifier", new object[] { "isTablet", "bool", pkgName });
                                isTab = resources.Call<bool>("getBoolean", new object[] { keyId });
                                Util.Log("keyId " + keyId);
                                Util.Log("isTablet " + isTab);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e) {
            isTab = false;
            Debug.Log("[DFPHandler] CheckIfTab ERROR: " + e.Message);
        }
		return isTab;
	}

    /// <summary>
    /// Reports the conversion ID to DoubleClickConversionReporter through JNI on Android only, and
    /// other platforms skip the call. Failures are only logged, so Awake still finishes.
    /// </summary>
    void  TrackConversionId(string conversionId) {
        if (Application.platform == RuntimePlatform.Android) {
            try {
                using (AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                    if (javaClass != null) {
                        using (AndroidJavaObject activity = javaClass.GetStatic<AndroidJavaObject>("currentActivity")) {
                            if (activity != null) {
                                using (AndroidJavaClass reporter = new AndroidJavaClass("com.google.ads.conversiontracking.DoubleClickConversionReporter")) {
                                    if (reporter != null) {
                                        reporter.CallStatic("reportWithConversionId", activity, conversionId, null, null, false);
                                        Util.Log("[GoogleMobileAds] CheckIfAndroidAppIsInstalled, reportWithConversionId: " + conversionId);
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception e) {
                Debug.Log("[GoogleMobileAds] CheckIfAndroidAppIsInstalled: " + e.Message);
            }
        }
    }
}
