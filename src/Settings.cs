using System;
using UnityEngine;

public class Settings{

	// Settings Disabling
	public static bool m_DisableGoogleAnalytics = false;

	static private string _BundleIdentifier = string.Empty;
	static private string _InAppIdentifier = string.Empty;

	public static string DeviceFullName = string.Empty;

	/// <summary>
	/// returns whether the game should automatically search for games on start up - it will turn matchmaking off by itself if the player's lag
	/// is too high (a ping above 1 second).
	/// </summary>
	public static bool IsMatchmakingEnabled
	{
		get {
			bool result = NinjumpAPI.DeviceSettings.MatchMakingEnabled;

			if (PhotonNetwork.connected) {
				if(PhotonNetwork.GetPing() >= 1000){
					result = false;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// returns whether the background music should be on.
	/// </summary>
	public static bool IsBackgroundMusicOn {get{return LocalStorage.Instance.GetBoolOrDefault("IS_BG_MUSIC_ON");} set{ LocalStorage.Instance.SetBool("IS_BG_MUSIC_ON", value);} }

	/// <summary>
	/// returns whether sound fx should be on.
	/// </summary>
	public static bool IsSoundFxOn {get{return LocalStorage.Instance.GetBoolOrDefault("IS_SOUND_FX_ON");} set{ LocalStorage.Instance.SetBool("IS_SOUND_FX_ON", value); }}

	/// <summary>
	/// returns whether detailed stats tracking is enabled - this sends in-depth information about the player and the game to Analytics.
	/// </summary>
	public static bool IsDetailedStatsEnabled {get {return LocalStorage.Instance.GetBoolOrDefault("detailed_stats");} set {LocalStorage.Instance.SetBool("detailed_stats", value); } }

	/// <summary>
	/// returns whether ads are disabled by the player through in-app purchase. 
	/// </summary>
	public static bool IsAdDisabled{ get{ 
		// if there is no player object at the time this is checked, we fall back on the regularly saved flag.
		if( NinjumpAPI.Player != null){
			bool hasAdsDisabled = NinjumpAPI.Player.GameFeaturesUnlocked.Contains("GFA-001");
			LocalStorage.Instance.SetBool("ads_disabled", hasAdsDisabled);
			return hasAdsDisabled;
		} else {
			return LocalStorage.Instance.GetBoolOrDefault("ads_disabled");
		}
	}	set {LocalStorage.Instance.SetBool("ads_disabled", value); }}

	/// <summary>
	/// returns the ad provider for the current ad that will be shown in game.
	/// </summary>
	public static string AdProvider{ get { 
			string result = LocalStorage.Instance.GetStringOrDefault("ad_provider");
			return result; 
		} set {LocalStorage.Instance.SetString("ad_provider", value); }}

	/// <summary>
	/// returns the interval between ads in games.
	/// </summary>
	public static int AdFrequency{ get { 
			return LocalStorage.Instance.GetIntOrDefault("ad_frequency"); 
		} set {LocalStorage.Instance.SetInt("ad_frequency", value); }}

	/// <summary>
	/// returns the id of the last ad played in-game.
	/// </summary>
	public static int AdId{ get { return (LocalStorage.Instance.HasKey("last_ad_id")) ? LocalStorage.Instance.GetIntOrDefault("last_ad_id") : 0; } set {LocalStorage.Instance.SetInt("last_ad_id", value); }}

	/// <summary>
	/// returns whether the player has already rated the game. Useful to keep track of the rate us prompt.
	/// </summary>
	public static bool IsRated {get {return LocalStorage.Instance.GetBoolOrDefault("is_rated");} set {LocalStorage.Instance.SetBool("is_rated", value); } }

	/// <summary>
	/// returns the frequency of Rate Us prompts (shows every x games)
	/// </summary>
	public static int RateUsFrequency {get {return LocalStorage.Instance.GetIntOrDefault("rate_us_frequency");} set {LocalStorage.Instance.SetInt("rate_us_frequency", value); } }

	/// <summary>
	/// returns the current server time.
	/// </summary>
	public static int ServerTimestamp{ get { return (LocalStorage.Instance.HasKey("server_utc_time")) ? LocalStorage.Instance.GetInt("server_utc_time") : -1; } }
	
	/// <summary>
	/// returns the server DateTime object, for creating local device times. 
	/// </summary>
	public static DateTime ServerDateTime{ get { return (ServerTimestamp != -1) ? Util.FromUnixTimestamp(ServerTimestamp) : DateTime.MinValue; } }

	/// <summary>
	/// returns the bundle identifier from the plist configuration file, indicating the specific App to run. 
	/// </summary>
	public static string BundleIdentifier {
		get {
			if( string.IsNullOrEmpty(_BundleIdentifier)){
				_BundleIdentifier = Etcetera.getInfoPlistValue("CFBundleIdentifier");
			}
			return _BundleIdentifier;
		}
	}

	public static string InAppIdentifier{
		get {return "velvevan";}
	}

	/// <summary>
	/// returns whether this device has little system memory - this enables us to reduce graphical assets and particle count for smoother performance. 
	/// </summary>
	public static bool IsLowEndDevice {
		get {
			if( SystemInfo.systemMemorySize < 900){
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// returns the PrivacyPolicy URL. shown when we are asking the player for parental consent.
	/// </summary>
	public static string PrivacyPolicyURL{
		get {
			return "http://www.velvevan.com/help/privacy-policy-3/";
		}
	}
	
	
	/// <summary>
	/// shows the player an in-app purchase notice.
	/// </summary>
	public static void ShowFirstTimeInAppPurchasesPopup(){
		string message = "Ninjump Dash is a free game, but some optional items can be purchased and will charge your account.";
#if UNITY_IOS
		Etcetera.ShowAlert( "In-App Purchases", message, "OK");
#endif
	}
	
	
	/// <summary>
	/// Determines if the current device is supported.
	/// </summary>
	/// <returns><c>true</c> if is current device supported.</returns>
	public static bool IsCurrentDeviceSupported(){
		bool isSupported = true;
		return isSupported;
	}
	
	public static float iOSVersion {
		get {
			
			float version = -1;
			//Version: "iPhone OS 3.1.3"
			string v = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			float.TryParse(v.Split('.')[0], out version);
			return version;
		}
	}
}
