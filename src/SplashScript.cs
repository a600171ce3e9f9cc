/*
 * Runs the splash screen: it prepares services, then loads the MainMenu scene asynchronously while
 * filling a progress bar. Start schedules StartLoadingProject after a 10 second timeout. For
 * registered players it also initialises the API, whose callback reads device settings and may
 * download newer data files; that pushes the timeout to 30 seconds, and loading starts early once
 * all files arrive. Update fills the first half of the bar over the timeout and the second half
 * from the scene load's progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class SplashScript : MonoBehaviour
{
	/// <summary>
	/// Seconds before loading starts even if the API has not reported ready.
	/// </summary>
	private const float m_API_INIT_TIMEOUT = 10.0f;	
	/// <summary>
	/// Replaces the 10 second timeout while data updates download.
	/// </summary>
	private const float m_UPDATE_TIMEOUT = 30.0f;	

	public UITexture m_BackgroundTexture;
	public BackgroundTextureScript m_Background;
	
	private AsyncOperation m_AsyncOperation;
	public UISprite m_ProgressBar;
	public GameObject m_WhitePlane;
	
	private float m_APIFetchProgress;
	public UILabel m_LoadingText;
	
	private bool IsAPIInitialized;
	private bool IsGameCenterInitialized;
	
	private float m_InitialTime = 0.0f;

	
	void Awake()
	{
		Dispatcher.Initialize();

		// The flag is stored before the popup is shown, so the popup only appears while the flag
		// is unset.
		if (!LocalStorage.Instance.GetBool ("has_shown_inapp")) {
			LocalStorage.Instance.SetBool ("has_shown_inapp", true);
			Settings.ShowFirstTimeInAppPurchasesPopup ();
		}
	}
	
	
	void Start () 
	{
		CheckAndClearFBCache();
		PushNotificationManager.Init();
		DFPAdHandler.CreateStartAdService ();

		// Removes an active object named GameManager, if one exists, before the splash continues.
		GameObject obj = GameObject.Find("GameManager");			
	 	if(obj != null) 
		{
			Util.LogError("Splash] Destroying GameManager **************************");                      
			Destroy(obj);
		}
		
		m_InitialTime = Time.time;
		
		m_APIFetchProgress = 0.0f;
		m_AsyncOperation = null;
		m_ProgressBar.fillAmount = 0.0f;
		
		IsAPIInitialized = false;
		IsGameCenterInitialized = false;
		
		if (!LocalStorage.Instance.HasKey("current_character")) {
		    PlayerProfile.Initialize();
		}
		
		if (!PlayerProfile.IsRegistered)
		{
			Settings.IsBackgroundMusicOn = true;
			Settings.IsSoundFxOn = true;
			
		 	bool isLoggedIn = GameHubManager.Facebook.IsLoggedIn;
		}
		
		m_LoadingText.text = "CONNECTING...";
		m_Background.ShowLoading();
		
		System.GC.Collect();
		
		// Set up front, so the API and device-settings paths need only IsAPIInitialized to start
		// loading early.
		IsGameCenterInitialized = true;
		// Fallback: loading starts after 10 seconds even if no callback arrives.
		Invoke("StartLoadingProject", m_API_INIT_TIMEOUT);
		
		if (PlayerProfile.IsRegistered)
		{
			PhotonChatManager.Init ();
			
			if (PhotonChatManager.IsConnected)
			{
				PhotonChatManager.UpdateStatus (true);
			}
			else
			{
				PhotonChatManager.Connect ();
			}


			PhotonChatManager.ConnectCalledFromSplash = true;
			NinjumpAPI.Init(APIInitCallback);
			
			PushNotificationManager.CheckIfLaunchedViaNotification();
			
			// connect photon for multiplayer
			JuneNetworking.ConnectToPhotonsBestRegion();
		}
		else
		{
			// Unregistered players skip the API handshake, so only the timeout starts loading.
			IsAPIInitialized = true;
			NinjumpAPI.GetRandomUsername(null);
		}
	}
	
	private void StartLoadingProject()
	{
		// Cancels any pending timed call, so when a callback runs this first, the timer does not
		// run it a second time.
		CancelInvoke("StartLoadingProject");
		m_LoadingText.text = "LOADING...";
		
		
		// Records the screen size from the background texture before the scene changes.
		SceneManager.m_ScreenSize = new Vector2(m_BackgroundTexture.width, m_BackgroundTexture.height);
		
		// load the main menu scene
		if(m_AsyncOperation != null) 
			return;
		
		// Marks the first half of the bar done; once m_AsyncOperation exists, Update switches to
		// scene-load progress.
		m_APIFetchProgress = 0.5f;
		if(!Settings.IsCurrentDeviceSupported())
		{
			ShowDeviceNotSupportedPopup();
		}
		else
		{
			StartCoroutine(LoadMainMenu());
		}
	}
	
	private IEnumerator LoadMainMenu()
	{
		m_AsyncOperation = Application.LoadLevelAsync("MainMenu");
		yield return m_AsyncOperation;
	}
	
	private void RemoveWhitePlane()
	{
		m_WhitePlane.SetActive(false);
	}
	
	private void APIInitCallback(bool status)
	{
		Util.Log("[SplashScript] APIInitCallback: " + status);

		// Callbacks can arrive after the scene has changed, and they do nothing then.
		if (Application.loadedLevelName != "SplashScene")
			return;
		
		if (status == true)
		{
			NinjumpAPI.GetDeviceSettings(DeviceSettingsCallback);
			NinjumpAPI.GetActiveLeague(null);
		}
	}
	
	private void DeviceSettingsCallback(Dictionary<string, DeviceSetting> settings)
	{
		if (Application.loadedLevelName != "SplashScene")
			return;
		
        /*
			A device needs to update its data if server has a later version
		*/
        bool needUpdateGameElements = false,
			 needUpdatePlayerLevels = false;
		
 		// Counts files still to download; each saved file decrements it, and the callback that
 		// brings it to zero starts loading.
 		int filesToUpdate = 0;
		if (settings != null)
		{
			// A missing key is read as version 0.
			int serverGameElementsVersion = (settings.ContainsKey(Schema.DeviceSetting.SettingKeys.GameElementVersion))? 
				settings[Schema.DeviceSetting.SettingKeys.GameElementVersion].ValueAsInt : 0;
			int serverPlayerLevelsVersion = (settings.ContainsKey(Schema.DeviceSetting.SettingKeys.PlayerLevelVersion))?
				settings[Schema.DeviceSetting.SettingKeys.PlayerLevelVersion].ValueAsInt : 0;
			
			// For example, server version 5 against a local 4 schedules a game elements download.
			if (serverGameElementsVersion > NinjumpAPI.CURRENT_DATA_VERSION_GAME_ELEMENTS) {
				needUpdateGameElements = true;
				++filesToUpdate;
			}

			if (serverPlayerLevelsVersion > NinjumpAPI.CURRENT_DATA_VERSION_PLAYER_LEVELS) {
				needUpdatePlayerLevels = true;
				++filesToUpdate;
			}
		}
		
		if (filesToUpdate > 0) {
			CancelInvoke( "StartLoadingProject" );
			// Swaps the 10 second timer for a 30 second one counted from now, to give the
			// downloads time.
			Invoke("StartLoadingProject", m_UPDATE_TIMEOUT);
			
			m_Background.m_ImportantBottomMessage = "Downloading updates, please wait ...";
			System.Func<string, System.Action<Data>> fetchCallback = (dataType) => {
				return (data) => {
					Util.Log("[SplashScript] DeviceSettingsCallback Downloaded " + dataType);
					// A null result leaves the counter above zero, so loading then waits for the
					// 30 second timeout.
					if (data != null) {
						bool status = data.Save();
						Util.Log("[SplashScript] DeviceSettingsCallback Peristsing " + dataType  + " : " + status);
						// The lambda captures filesToUpdate, so both download callbacks share one
						// counter.
						System.Threading.Interlocked.Decrement(ref filesToUpdate);
					}
					
					if (filesToUpdate == 0) {
						IsAPIInitialized = true;
						
						// this callback is async. When its called we should verify the application has not moved on (Fb popup etc)
						if (Application.loadedLevelName != "SplashScene")
							return;
						
						Util.Log("[SplashScript] DeviceSettingsCallback, All Files Updated");
						if (null != gameObject && IsGameCenterInitialized)
						{
							Util.Log("[SplashScript] DeviceSettingsCallback - Calling StartLoadingProject");
							StartLoadingProject();
						}					
					}
				};
			};
			
			if (needUpdateGameElements) {
				NinjumpAPI.CheckGameElementsDataUpdates( fetchCallback("GameElements") );
			}
			
			if (needUpdatePlayerLevels) {
				NinjumpAPI.CheckPlayerLevelDataUpdates( fetchCallback("PlayerLevels") );
			}
		}
		else
		{
			IsAPIInitialized = true;
			Util.Log("[SplashScript] DeviceSettingsCallback, All Files Updated");
			
			if (null != gameObject && IsGameCenterInitialized)
			{
				Util.Log("[SplashScript] DeviceSettingsCallback - Calling StartLoadingProject");
				StartLoadingProject();
			}
		}
	}
	
	private void GCInitCallback(GameHubState state)
	{
		if (Application.loadedLevelName != "SplashScene")
			return;

		Util.Log("[Splash] - GC LoginCallback: " + GameHubManager.GameCenter.ToString());
		Util.Log("[SplashScript] GCInitCallback: " + state.ToString());
		
		IsGameCenterInitialized = true;
		
		Util.Log("[SplashScript] - GCInitCallback - IsAPIInitialized: " + IsAPIInitialized);
		if(null != gameObject && IsAPIInitialized)
		{
			Util.Log("[SplashScript] - GCInitCallback - Calling StartLoadingProject");
			StartLoadingProject();
		}
	}
	
	
	
	void Update()
	{
		// Second phase: half the bar plus half the load progress; for example, progress 0.6 gives
		// 0.5 + 0.3 = 0.8.
		if(m_APIFetchProgress >= 0.5f && m_AsyncOperation != null)
		{
			// update progress bar with async loading information.	
			m_ProgressBar.fillAmount = m_APIFetchProgress + (m_AsyncOperation.progress/ 2.0f);
		}
		else if(Time.time - m_InitialTime <= m_API_INIT_TIMEOUT)
		{
			// Grows linearly from 0 at start to 0.5 at the 10 second timeout; for example, at 4
			// seconds 0.5 - 6/20 = 0.2.
			m_APIFetchProgress = 0.5f - ((m_API_INIT_TIMEOUT - (Time.time - m_InitialTime)) / 20.0f);
			m_ProgressBar.fillAmount = m_APIFetchProgress >= 0.5f ? 0.5f:  m_APIFetchProgress;
		}
	}
	
	private void ShowDeviceNotSupportedPopup()
	{
		string message = string.Format("This app does not support {0}.\nWe can not guarantee a satisfying game experience on this device.", Settings.DeviceFullName);
		
		// Loading continues whichever button is pressed.
		Etcetera.ShowAlert("WARNING", message, "OK", DeviceNotSupportedCallback);
	}
	
	private void DeviceNotSupportedCallback(string buttonText)
	{
		StartCoroutine(LoadMainMenu());
	}
	
	private void CheckAndClearFBCache()
	{
		// Any exception ends the cleanup silently, and Start carries on.
		try
		{
			int lastCheckTimeStamp = LocalStorage.Instance.GetIntOrDefault("fb_cache_cleared_timestamp");
			
			int timeSinceLastCheck = Util.CurrentUTCTimestamp - lastCheckTimeStamp;
			
			// Runs when more than 86400 seconds have passed; the timestamp is saved before
			// deleting, so if deletion throws, the next attempt still waits a day.
			if (timeSinceLastCheck > 24 * 60 * 60) //24 Hours
			{
				LocalStorage.Instance.SetInt("fb_cache_cleared_timestamp", Util.CurrentUTCTimestamp);
				
				string cachePath = Path.Combine(Application.temporaryCachePath, "fbcache");
				
				if (Directory.Exists(cachePath))
				{
					// Only files directly inside fbcache are deleted; subfolders stay.
					DirectoryInfo di = new DirectoryInfo(cachePath);

					// Delete files
					foreach (FileInfo file2del in di.GetFiles())
					{
						Util.Log("deleting file " + file2del.Name);
						file2del.Delete();
					}
				}
			}
		}
		catch
		{}
	}
}
