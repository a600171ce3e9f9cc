/*
 * Keeps one long-lived game controller that survives scene loads and ties the game's network
 * services, local storage, UI popups, race bookkeeping and power-up assignment together. Awake
 * publishes the static Instance and runs LoadGameDetails, which subscribes to API, chat and
 * messenger events, loads the power distribution and starts a 15-second request poll. Application
 * pause and resume switch between background and foreground handlers that stop or restart the
 * poll, chat and session work, and that call ReloadGame after a long absence. During a race,
 * spawned players are registered into m_InGamePlayers, and finishing data flows through
 * UpdatePlayerStats into m_GameStats and then CallRaceEndAPI. Several handlers share m_GameState
 * to decide whether popups, polling or reloads may happen.
 */
using JalvaRix.NinjuMP;
using JalvaRix.NinjuMP.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : Photon.MonoBehaviour 
{
	
	#region NinjuMP Public Stuffs

	public static GameManager Instance;

	/// <summary>
	/// Backed by LocalStorage rather than a field, so the value persists between sessions, and
	/// every read goes to storage.
	/// </summary>
	public bool PlayAsAI
	{
		get { return LocalStorage.Instance.GetBool("PlayAsAI"); }
		set { LocalStorage.Instance.SetBool("PlayAsAI", value); }
	}

	public string playerLevel;	
	public float m_fRetainSpeedInvokeInterval;
	public float m_fRetainSpeedFactor;
	
	public float m_fDistanceOnPlatform;
	public float m_fRespawnTime;	

	public bool m_TimeFreezeEffectActive = false;

	public GameState m_GameState;
	public GameMode m_GameMode;

	public List<LevelStats> m_LevelStatsList = new List<LevelStats>();
	public List<PodiumData> m_TimeChart = new List<PodiumData>();
	public List<PlayerController> m_InGamePlayers = new List<PlayerController>();
	public List<Transform> m_CurrentLevelPlatformTransformList = new List<Transform>();
	public List<Platform> m_CurrentLevelPlatforms = new List<Platform>();
	public List<Material> m_PlayerTrailMaterials = new List<Material>();
	public List<PlayerInfo> m_LobbyPlayers = new List<PlayerInfo>();

	public string m_RaceType;
		
	public bool m_bDeleteSaveData;
	
	/// <summary>
	/// Backing list for m_PowerCollectionControlList; assign through the property so the AI side
	/// receives each distribution.
	/// </summary>
	private List<PowerStruct> _m_PowerCollectionControlList = new List<PowerStruct>();
	
	public float m_fGravity;
	
	public List<PowerStruct> m_PowerCollectionControlList 
	{ 
		get	{ return _m_PowerCollectionControlList; } 
		
		// Each PowerStruct's m_PowerList is handed to GenericAiInterface on every assignment, both
		// at load time and on each ChangeLevel.
		set
		{
			_m_PowerCollectionControlList = value;
			foreach(PowerStruct powerStruct in _m_PowerCollectionControlList)
			{
				GenericAiInterface.PowerUpCollectionList(powerStruct.m_PowerList);
			}
		} 
	}

	[HideInInspector]
	public int m_CurrentGamePlayLevelNumber;
	
	[HideInInspector]
	public static float m_fDefaultTimeScale;

	public float m_fGameFinishTimeThreshold;
	
	/// <summary>
	/// Written nowhere in the class; PopulatePlatforms refills the platform lists on each level
	/// load regardless of it.
	/// </summary>
	bool m_PlatformListPopulated = false;

	public bool m_bRetainPower;
	public bool m_bPowerCollectionProbability;	
	
	/// <summary>
	/// Static, so coin totals survive even if another GameManager instance is created; Start copies
	/// the profile's coins into it.
	/// </summary>
	public static PlayerStats m_PlayerStats = new PlayerStats();

	public Dictionary<string, GameStats> m_GameStats;
  	public LevelInfo m_CurrentLevel;
	public PlayerController m_IngameHumanPlayer;
	public PurchaseManager InAppPurchase;
	public bool m_IsDoingInAppPurchase;
	public static string StoreType = string.Empty;
	public bool m_IsResultsMismatchedInLastRace = false;
	
	//Music
	public bool m_bIsMenuMusicPlaying = false;

	public RequestManager RequestManagerInstance;

	public GameObject m_GameInvitePrefab;
	public GameObject m_InRaceGameInvitePrefab;
	public GameObject m_FriendRequestPrefab;
	public GameObject m_FriendOnlineNotificationPrefab;

	public int CreateLeagueTries;
	public string m_LastPlayerRoomName;
	public bool IsFacebookProcessed;

	/// <summary>
	/// Set when the app returns to the foreground; ON_BACKGROUND_TIMESTAMP is set when it goes to
	/// the background, and their gap drives reload and race-time correction.
	/// </summary>
	public static DateTime LAST_ON_FOCUS_TIMESTAMP = DateTime.Now;
	public static DateTime ON_BACKGROUND_TIMESTAMP = DateTime.Now;

	/// <summary>
	/// Cache for PlayerSortedByRank; set to null wherever m_InGamePlayers changes so the next read
	/// copies the new list.
	/// </summary>
	private List<PlayerController> _PlayerSortedByRank;

	public GameStats m_HumanStats
	{
		// Returns the Value of the first entry whose is_ai flag is false; with no such entry
		// FirstOrDefault yields a default pair, so the result is null, as it is when m_GameStats
		// itself is null.
		get
		{
			GameStats humanStats = null;
			if(m_GameStats != null)
			{
				humanStats = Enumerable.FirstOrDefault(m_GameStats, kv => !kv.Value.is_ai).Value;
			}
			return humanStats;
		}
	}

	public List<PlayerController> PlayerSortedByRank
	{
		get
		{
			if(_PlayerSortedByRank == null)
			{
				_PlayerSortedByRank = new List<PlayerController>(m_InGamePlayers);
			}
			// The cached list copies m_InGamePlayers on first access after a level load or a player
			// registration, and only the ordering is recomputed on each read: the smallest
			// distance to the winning point comes first.
			_PlayerSortedByRank.Sort((p1, p2) => p1.DistanceFromWinningPoint.CompareTo(p2.DistanceFromWinningPoint));
			return _PlayerSortedByRank;
		}
	}

	/// <summary>
	/// Set by screens through SetBackButtonPressedCallback and called by Update when Escape is
	/// pressed; passing null makes Escape fall back to popping a scene outside gameplay and pause.
	/// </summary>
	public static Action BackButtonPressed
	{
		get;
		private set;
	}

	public static void SetBackButtonPressedCallback(Action callback)
	{
		BackButtonPressed = callback;
	}

	#endregion

	#region NinjuMP Public Functions

	/// <summary>
	/// Instance is assigned before LoadGameDetails, since the handlers and the repeating
	/// RefreshRequests it sets up read GameManager.Instance.
	/// </summary>
	private void Awake()
	{
		Util.Log("[Game Manager] - Awake : " + DateTime.Now.ToString("HH:mm:ss"));
		Instance = this;
		LoadGameDetails ();
		Util.Log("[Game Manager] - After LoadGameDetails");
		DontDestroyOnLoad(gameObject);
	}
	
	#endregion
	
	#region NinjuMP Private Functions
	
	/// <summary>
	/// Runs once from Awake: migrates the database, subscribes every event handler that OnDestroy
	/// later removes, and loads per-game settings.
	/// </summary>
	private void LoadGameDetails()
	{
		Util.Log("[Game Manager] - LoadGameDetails");
		
		Database.MigrateSchemaToLatest();
		
		PodiumLeagueVisited = false;
		IsFacebookProcessed = false;
		
		if(PlayerProfile.IsRegistered)
		{
			PushNotificationManager.Register();
		}
		
		RequestManagerInstance = new RequestManager(NinjumpAPI.GetPendingRequests);
		RequestManagerInstance.OnNewFriendRequest +=OnNewFriendRequest;
		RequestManagerInstance.OnNewRaceInviteRequest+=OnNewRaceInviteRequest;
		NinjumpAPI.OnFriendsStatusUpdated+= OnFriendsStatusUpdated;
		NinjumpAPI.OnSessionExpired+=RetryApiInit;
		NinjumpAPI.OnSessionConflict+=HandleOnSessionConflict;
		NinjumpAPI.OnNewVersionAvailable+=OnNewVersionAvailable;
		NinjumpAPI.OnPlayerNotFound += HandleOnPlayerNotFound;
		NinjumpAPI.OnServerUnavailable += OnServerNotAvailable;		
		PhotonChatManager.OnClientDisconnected += HandlePhotonChatOnDisconnected;
		PhotonChatManager.OnClientConnected += HandlePhotonChatOnConnected;
		
		// First poll 2 seconds after load, then every 15 seconds; the background handler cancels
		// it and the foreground handler restarts it.
		InvokeRepeating("RefreshRequests", 2, 15);
		
		InAppPurchase = PurchaseManager.Instance;
		
		if(NinjumpAPI.IsNewVersionAvailable)
		{
			OnNewVersionAvailable();
		}

		m_fDefaultTimeScale = Time.timeScale;
		
		GameEvents.Initialize();
		AdHandler.Initialize();
		
		if(null == DFPAdHandler.Instance)
		{
			gameObject.AddComponent<DFPAdHandler>();
		}
		
		Util.Log("[Game Manager] - Loading Power Distribution List");
		// Goes through the property setter, so the AI interface receives the default distribution
		// before any level sets its own.
		m_PowerCollectionControlList = Util.DeSerializeFromResource<List<PowerStruct>>("PowerDistributionAll");

		// Add MessengerHelper for cross-level delegates
		if(FindObjectOfType(typeof(MessengerHelper)) == null)
		{
			GameObject h = new GameObject("MessengerHelper");
			h.AddComponent<MessengerHelper>();
			Messenger.AssignMessengerHelper(h);
		}

		Application.targetFrameRate = 120;
	
		AttachEventListeners();
	
		// Gravity is applied as a downward vector from the inspector value, so m_fGravity 20 gives
		// (0, -20, 0).
		Physics.gravity = new Vector3(0, -m_fGravity, 0);
	}
	
	/// <summary>
	/// Log callback is registered here so any logged exception triggers HandleException and saves
	/// local storage.
	/// </summary>
	private void Start()
	{
		Application.RegisterLogCallback(HandleException);
		
		m_PlayerStats.m_iTotalCoins = PlayerProfile.Coins;
		
		if(PlayerProfile.IsRegistered)
		{
			PhotonChatManager.Connect();
		}
		
		// An invalid session at start launches a StartSession attempt that keeps retrying through
		// NinjumpApiInitCallback.
		if(!NinjumpAPI.IsSessionValid)
		{
			Util.Log("[GameManager] Start retry APIInit ");
			RetryApiInit();
		}
	}
	
	/// <summary>
	/// Mirrors every subscription made in LoadGameDetails and AttachEventListeners so the static
	/// events stop referencing this object.
	/// </summary>
	private void OnDestroy()
	{
		PhotonChatManager.Disconnect();
		if(RequestManagerInstance!=null)
		{
			RequestManagerInstance.OnNewFriendRequest-=OnNewFriendRequest;
			RequestManagerInstance.OnNewRaceInviteRequest-=OnNewRaceInviteRequest;
		}
		NinjumpAPI.OnFriendsStatusUpdated-= OnFriendsStatusUpdated;
		NinjumpAPI.OnSessionExpired-=RetryApiInit;
		NinjumpAPI.OnSessionConflict-=HandleOnSessionConflict;
		NinjumpAPI.OnNewVersionAvailable-=OnNewVersionAvailable;
		NinjumpAPI.OnPlayerNotFound -= HandleOnPlayerNotFound;
		NinjumpAPI.OnServerUnavailable -= OnServerNotAvailable;
		PhotonChatManager.OnClientDisconnected -= HandlePhotonChatOnDisconnected;
		PhotonChatManager.OnClientConnected -= HandlePhotonChatOnConnected;
		Messenger.RemoveListener<List<PodiumData>>("UpdatePlayerStats", UpdatePlayerStats);
		Messenger.RemoveListener<GameObject>("StartRace", StartEngine);
	}
	#endregion

	#region NinjuMp Protected Functions

	/// <summary>
	/// Ignored on the splash scene; elsewhere the network is disconnected and the alert's button
	/// leads to ReloadGame.
	/// </summary>
	void HandleOnSessionConflict()
	{
		if(Application.loadedLevelName == "SplashScene")
		{
			return;
		}
		Util.LogError("[GameManager] HandleOnSessionConflict");
		Etcetera.m_IsShowingNativePopup = true;
		JuneNetworking.Disconnect();
		Etcetera.ShowAlert("Disconnected", "Your account has been used on another device. Login again to start playing.","Connect", OnSessionConflictPopupCallback);
	}

	void OnSessionConflictPopupCallback(string buttonPressed)
	{
		Etcetera.m_IsShowingNativePopup = false;
		ReloadGame();
	}

	/// <summary>
	/// Escape handling runs in a fixed order: version check, then the back action, then a pending
	/// native popup is answered as if its negative button were pressed.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if(NinjumpAPI.IsNewVersionAvailable)
			{
				OnNewVersionAvailable();
			}
			
			// During gameplay or pause BackButtonPressed is called without a null check, so a
			// gameplay screen must register a callback first.
			if (m_GameState == GameState.GamePlay || m_GameState == GameState.Pause)
			{
				BackButtonPressed();
			}
			else if (BackButtonPressed != null)
			{
				BackButtonPressed();
			}
			else
			{
				SceneManager.PopScene();
			}
				
			if(Etcetera.m_IsShowingNativePopup)
			{
				Util.Log("[GameManager] Update Etcetera.m_IsShowingNativePopup == true");
				// Passing the stored negative label makes NativeAlertPopupCallback report false to
				// the caller, since it only matches the positive label.
				NativeAlertPopupCallback(_NegativeButtonText ?? string.Empty);
			}				
		}
		
		// Called every frame so the chat service keeps processing its traffic.
		PhotonChatManager.UpdateService();
	}
	
	#endregion NinjuMP Protected Functions
	
	
	/// <summary>
	/// Replays the most recent race invite through the normal handler, so its duplicate and scene
	/// checks still apply.
	/// </summary>
	public void ShowInvitesIfAny()
	{
		if(RequestManagerInstance.LatestRaceInviteRequest != null)
		{
			OnNewRaceInviteRequest(RequestManagerInstance.LatestRaceInviteRequest);
		}
	}
	
	/// <summary>
	/// Usernames whose online popup has already been shown or deliberately suppressed; a user is
	/// removed when seen offline, so the next online event can show a popup again.
	/// </summary>
	private List<string> m_OnlineNotificationShownUsers = new List<string>();
	
	/// <summary>
	/// Decides whether a friend coming online gets a popup: skips loading and purchases, marks the
	/// user as shown without a popup while hosting a lobby of race type "f" or when the user sent
	/// the current game invite, and otherwise shows at most one notification at a time.
	/// </summary>
	void OnFriendsStatusUpdated(string userName)
	{
		if(string.IsNullOrEmpty(userName))
		{
			return;
		}
		
		if(Application.loadedLevelName == "Loading" || m_IsDoingInAppPurchase)
		{
			return;
		}
		
		if(Application.loadedLevelName == "Lobby" && Instance.m_RaceType == "f" && PhotonNetwork.isMasterClient)
		{
			m_OnlineNotificationShownUsers.Add(userName);
			return;
		}
		
		if(SceneManager.SceneAttributes.ContainsKey("GameInvite"))
		{
			Request gameInviteRequest = (Request)SceneManager.SceneAttributes["GameInvite"];
			if(gameInviteRequest != null && string.Compare(gameInviteRequest.SenderUsername, userName, true) == 0)
			{
				m_OnlineNotificationShownUsers.Add(userName);
				return;
			}
		}		
		
		PlayerFriend playerFriend = NinjumpAPI.Friends.GetFriendByUsername(userName);
		if(playerFriend == null)
		{
			return;
		}
		
		if(!playerFriend.IsOnline)
		{
			m_OnlineNotificationShownUsers.Remove(userName);
			return;
		}
		
		if(m_OnlineNotificationShownUsers.Contains(userName))
		{
			return;
		}
		
		//Show Popup
		FriendOnlineNotificationPrefab[] temp = FindObjectsOfType<FriendOnlineNotificationPrefab>();
		
		foreach(FriendOnlineNotificationPrefab item in temp)
		{
			if(null != item)
			{
				Destroy(item.gameObject);
			}
		}
		
		GameObject FriendsOnlineNotification = Instantiate(m_FriendOnlineNotificationPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		
		// The popup is parented to a UIPanel with depth 0; if several have depth 0 the last one
		// found wins.
		UIPanel[] panels = FindObjectsOfType<UIPanel>();
		
		UIPanel panel = null;
		
		foreach(UIPanel temppanel in panels)
		{
				if(temppanel.depth == 0)
				{
					panel =  temppanel;
				}
		}
		
		FriendsOnlineNotification.transform.parent =  panel.transform;
		// Reparenting can alter the scale, so it is reset to one to keep the prefab's authored
		// size.
		FriendsOnlineNotification.transform.localScale = Vector3.one;
		
		FriendOnlineNotificationPrefab requestItem = FriendsOnlineNotification.GetComponent<FriendOnlineNotificationPrefab>();
		
		requestItem.PopulateNotification(playerFriend);
		
		m_OnlineNotificationShownUsers.Add(userName);
	}

	/// <summary>
	/// Friend requests are not shown during gameplay, ghost play or pause; a request is also
	/// dropped while a main-prefab popup from the same sender is already on screen.
	/// </summary>
	void OnNewFriendRequest(Request request)
	{
		if(m_GameState == GameState.GamePlay || 
			m_GameState == GameState.GhostPlay ||
			m_GameState == GameState.Pause)
		{
			return;
		}
		
		FriendRequestPrefab[] temp =  FindObjectsOfType<FriendRequestPrefab>();
		
		bool ShowGameInvite = true;
		
		foreach(FriendRequestPrefab item in temp)
		{
			if((null != item) && (item.tag=="MainPrefab"))
			{
				if(item.RequestObject.SenderUsername == request.SenderUsername)
				{
					ShowGameInvite = false;
				}
			}
		}
		
		if(!ShowGameInvite)
			return;
		
		Util.Log("Friend Request Callback");
		GameObject FriendRequestObject = Instantiate(m_FriendRequestPrefab, Vector3.zero, Quaternion.identity) as GameObject;

		UIPanel[] panels = FindObjectsOfType<UIPanel>();
		
		UIPanel panel = null;
		
		foreach(UIPanel temppanel in panels)
		{
				if(temppanel.depth == 0)
				{
					panel =  temppanel;
				}
		}
		
		FriendRequestObject.transform.parent =  panel.transform;
		FriendRequestObject.transform.localScale = Vector3.one;
		
		FriendRequestPrefab requestItem = FriendRequestObject.GetComponent<FriendRequestPrefab>();
		
		requestItem.PopulateItem(request);
	}
	
	/// <summary>
	/// Only one race invite stays on screen: an existing popup for the same room suppresses the new
	/// one, while popups for other rooms are hidden and their GameInvitePrefab component destroyed.
	/// </summary>
	void OnNewRaceInviteRequest(Request request)
	{
		if(request == null || m_GameState == GameState.Pause)
		{
			return;
		}
		
		GameInvitePrefab[] temp =  FindObjectsOfType<GameInvitePrefab>();
		
		bool showGameInvite = true;
		
		foreach(GameInvitePrefab item in temp)
		{
			if((null != item) && (item.tag=="MainPrefab"))
			{
				if(item.RequestObject.RoomName == request.RoomName)
				{
					showGameInvite = false;
				}
				else
				{
					item.gameObject.SetActive(false);
					Destroy(item);
					
				}
			}
		}
		
		// The invite that brought the player into the current lobby is not shown again while that
		// lobby is open.
		if(SceneManager.SceneAttributes.ContainsKey("GameInvite"))
		{
			var gameInviteRequest = (Request)SceneManager.SceneAttributes["GameInvite"];
			if(gameInviteRequest != null && 
				gameInviteRequest.RoomName == request.RoomName && 
				 SceneManager.CurrentScene == "Lobby")
			{
				showGameInvite = false;		
			}
		}
		
		if(!showGameInvite)
			return;
		
		if(Application.loadedLevelName == "Loading")
		{
			//No server-api calls in loading screen
			return; 
		}
		
		GameObject GameInviteObject = null;
		
		// During a race a separate in-race prefab is used; in other states the regular invite
		// prefab is used.
		if(this.m_GameState == GameState.GamePlay)
		{
			GameInviteObject = Instantiate(m_InRaceGameInvitePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		}
		else
		{
			GameInviteObject = Instantiate(m_GameInvitePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		}

		UIPanel[] panels = FindObjectsOfType<UIPanel>();
		
		UIPanel panel = null;
		
		foreach(UIPanel temppanel in panels)
		{
			if(temppanel.depth == 0)
			{
				panel =  temppanel;
			}
		}
		
		GameInviteObject.transform.parent =  panel.transform;
		GameInviteObject.transform.localScale = Vector3.one;
		
		GameInvitePrefab requestItem = GameInviteObject.GetComponent<GameInvitePrefab>();
		
		requestItem.PopulateItem(request, null);
	}

	/// <summary>
	/// Polling is skipped during gameplay or ghost play, before RequestManagerInstance exists, and
	/// for unregistered players.
	/// </summary>
	private void RefreshRequests()
	{
		Util.Log("[GameManager] RefreshRequests GameState: " + this.m_GameState);
		if(this.m_GameState != GameState.GamePlay &&
			this.m_GameState != GameState.GhostPlay &&
			null != GameManager.Instance &&
			Instance.RequestManagerInstance != null &&
			PlayerProfile.IsRegistered)
		{
			Instance.RequestManagerInstance.Refresh();
		}
	}
	
	/// <summary>
	/// A new scene invalidates all per-level player and platform references, so both the player
	/// list and the rank cache are reset before the platforms are collected again.
	/// </summary>
	private void OnLevelWasLoaded(int levelNo)
	{
		m_InGamePlayers.Clear();
		_PlayerSortedByRank = null;
		PopulatePlatforms();
		if(FindObjectOfType(typeof(MessengerHelper)) == null)
			Messenger.AssignMessengerHelper(new GameObject("MessengerHelper"));
	}
	
	/// <summary>
	/// Refills two parallel lists so index i in the transform list is the transform of platform i.
	/// </summary>
	private void PopulatePlatforms()
	{
		m_CurrentLevelPlatformTransformList.Clear();
		m_CurrentLevelPlatforms.Clear();
		
		Platform[] temPlatform = FindObjectsOfType(typeof(Platform)) as Platform[]; 

		if(temPlatform.Length > 0 )
		{
			for(int i = 0; i < temPlatform.Length; i++) 
			{
				m_CurrentLevelPlatformTransformList.Add(temPlatform[i].transform);
				m_CurrentLevelPlatforms.Add(temPlatform[i]);			
			}
		}
	}
	
	#region NinjuMP - Event Handling

	/// <summary>
	/// One-shot wipe: it runs only while m_bDeleteSaveData is set and clears the flag after saving
	/// the fresh profile.
	/// </summary>
	public void DeleteAllLocalData()
	{
		if(m_bDeleteSaveData)
		{
			RestoreToFactoryDefaults();
			
			PlayerProfile.Save();
			
			m_bDeleteSaveData = false;
		}		
	}

	/// <summary>
	/// These listeners are removed again in OnDestroy; the three message names are passed to
	/// Messenger.MarkAsPermanent.
	/// </summary>
	private void AttachEventListeners()
	{
		Messenger.AddListener<List<PodiumData>>("UpdatePlayerStats", UpdatePlayerStats);
		Messenger.AddListener<GameObject>("StartRace", StartEngine);
		
		Messenger.MarkAsPermanent("StartRace");
		Messenger.MarkAsPermanent("LevelComplete");
		Messenger.MarkAsPermanent("UpdatePlayerStats");
	}

	private void StartEngine(GameObject go)
	{
		if(m_GameMode == GameMode.SinglePlayer)
		{
		}
	}

	/// <summary>
	/// Registers the local human player; the last call before a level load decides
	/// m_IngameHumanPlayer.
	/// </summary>
	public void PlayerSpawnComplete(GameObject go)
	{
		PlayerController playerController = go.GetComponent<PlayerController>();		
		m_InGamePlayers.Add(playerController);	
		_PlayerSortedByRank = null;
		m_IngameHumanPlayer = playerController;
	}
	
	/// <summary>
	/// Same registration as PlayerSpawnComplete but leaves m_IngameHumanPlayer unchanged.
	/// </summary>
	public void RegisterGhost(GameObject go)
	{
		PlayerController playerController = go.GetComponent<PlayerController>();		
		m_InGamePlayers.Add(playerController);	
		_PlayerSortedByRank = null;
	}

	/// <summary>
	/// Copies the podium into m_TimeChart, then for each entry whose username is a key in
	/// m_GameStats writes its time into every player's slot for that position (1 to 4), sets its
	/// own position and time, and appends "name:position|" to every other player's
	/// opponent_positions.
	/// </summary>
	void UpdatePlayerStats(List<PodiumData> list)
	{
		m_TimeChart.Clear();
		
		for(int i = 0 ; i < list.Count ; i++)
		{
			m_TimeChart.Add(list[i]);
		}
		
		if(null != m_GameStats)
		{
			foreach(PodiumData pd in list)
			{
				if(null == pd || 
					null == pd.m_PlayerInfo ||
				    string.IsNullOrEmpty(pd.m_PlayerInfo.m_sUserName) ||
				   !m_GameStats.ContainsKey(pd.m_PlayerInfo.m_sUserName))
				{
					continue;
				}
			
				// Example: entry for "A" with position 2 and time 31.5 sets time_p2 = 31.5 on
				// every stats entry; a position above 4 updates only that player's own fields.
				switch(pd.m_iFinishedPosition)
				{
				case 1:
					Util.ForEach(this.m_GameStats, kv => kv.Value.time_p1 = pd.m_fFinishedTime);
					break;				
				case 2:
					Util.ForEach(this.m_GameStats, kv => kv.Value.time_p2 = pd.m_fFinishedTime);
					break;				
				case 3:
					Util.ForEach(this.m_GameStats, kv => kv.Value.time_p3 = pd.m_fFinishedTime);
					break;				
				case 4:
					Util.ForEach(this.m_GameStats, kv => kv.Value.time_p4 = pd.m_fFinishedTime);
					break;
				}
				
				m_GameStats[pd.m_PlayerInfo.m_sUserName].ending_pos = pd.m_iFinishedPosition;
				m_GameStats[pd.m_PlayerInfo.m_sUserName].player_time = pd.m_fFinishedTime;
				
				Util.ForEach(Util.FilterList(m_GameStats, kv => kv.Value.player_name != pd.m_PlayerInfo.m_sUserName),
					         	kv =>
					         	{
					kv.Value.opponent_positions += pd.m_PlayerInfo.m_sUserName + ":" + pd.m_iFinishedPosition + "|";
				});
			}
			
			List<GameStats> gameStatsList = new List<GameStats>();
			
			foreach(var item in m_GameStats)
			{
				gameStatsList.Add(item.Value);
			}
			
			// Game-over handling is skipped when PlayAsAI is set, and the race-end call only
			// happens once the tutorial is complete.
			if(!PlayAsAI)
			{
				GameStats.HandleGameOver(gameStatsList);
			}
			
			if (Tutorial.IsComplete)
			{
				CallRaceEndAPI();
			}
		}
	}

	public bool m_RaceStartAPICalled = false;
	public bool m_RaceEndRewardsReceived = false;
	public bool m_RaceEndResultFailed = false;
	public List<string> m_RaceEndUnlockedItems = null;
	public List<KeyValuePair<string, int>> m_RaceEndGifts = null;
	public bool PodiumLeagueVisited = false;
	public RaceCallToAction m_RaceCallToAction = null;

	/// <summary>
	/// Clears the previous race's reward data first so screens waiting on m_RaceEndRewardsReceived
	/// don't show stale results.
	/// </summary>
	public void CallRaceEndAPI()
	{
		m_RaceEndRewardsReceived = false;
		m_RaceEndGifts = null;
		m_RaceEndUnlockedItems = null;

		// The flag is cleared before the calls, so the server end-of-race calls run at most once
		// per race start even if this is called again.
		if(m_RaceStartAPICalled)
		{
			m_RaceStartAPICalled = false;
			Util.Log("[GameManager] Calling RaceEndWithRetry with room name: "
				+ Instance.m_LastPlayerRoomName);

			int medalRewardCount = PlayerLevelManager.CurrentPlayerLevel.Medals(m_HumanStats.ending_pos);
				
			// Runs alongside the race-end call; its result is only stored in m_RaceCallToAction
			// when the callback arrives.
			NinjumpAPI.RaceGetCallToAction(m_HumanStats.xp_earned_in_race, medalRewardCount, delegate(RaceCallToAction cta)
			{
				m_RaceCallToAction = cta;
			});
			
			NinjumpAPI.RaceEndWithRetry(
					Instance.m_LastPlayerRoomName
					, m_HumanStats.ending_pos
					, m_HumanStats.xp_earned_in_race
					, m_HumanStats.player_time
					, m_HumanStats.num_of_deaths
					, m_HumanStats.total_hits
					, string.Empty
					,RaceEndAPICallBack);
		}
		
		// The finish event is logged whether or not the server calls were made.
		GameEvents.LogRaceFinishEvent(m_RaceType, m_HumanStats.ending_pos);
	}
	
	/// <summary>
	/// Stores the returned content and broadcasts RACE_END_RESULTS_RECEIVED with the status so
	/// waiting screens can react; gifts and unlockedContent are read for the log line, so both must
	/// be non-null.
	/// </summary>
	private void RaceEndAPICallBack(bool status, List<string> unlockedContent, List<KeyValuePair<string, int>> gifts )
	{
		Util.Log("[GameManager] RaceEndAPICallBack : " + status + " Gifts: " + gifts.Count + " UnlockedItems: " + unlockedContent.Count);

		m_RaceEndUnlockedItems = unlockedContent;
		m_RaceEndGifts = gifts;
		m_RaceEndRewardsReceived = true;
		m_RaceEndResultFailed = status;

		Messenger.Broadcast("RACE_END_RESULTS_RECEIVED", status);
	}

	/// <summary>
	/// Menu music starts on entering Menu and stops on entering GamePlay; other states leave it as
	/// it is.
	/// </summary>
	public void ChangeGameState(GameState gameState)
	{
		m_GameState = gameState;

		if(gameState == GameState.Menu && !m_bIsMenuMusicPlaying)
		{
			StartMenuMusic();
		}		
		
		if(gameState == GameState.GamePlay && m_bIsMenuMusicPlaying)
		{
			StopMenuMusic();
		}
	}

	/// <summary>
	/// The level's power distribution is set before loading, so the setter hands it to the AI
	/// before the next scene starts.
	/// </summary>
	public void ChangeLevel(int levelNumber)
	{
		m_CurrentGamePlayLevelNumber = levelNumber;
		m_PowerCollectionControlList = LevelManager.GetLevelInfoByLevelNumber(levelNumber).PowerDistribution;
		Application.LoadLevel("Loading");
	}
	
	public void ChangeScene(string sceneName)
	{
		Application.LoadLevel("Loading");
	}

	/// <summary>
	/// Advances the stored last-played level and wraps after 8: stored 8 gives 9, which becomes 1;
	/// stored 0 or missing gives 1.
	/// </summary>
	public int GetRandomLevelToPlay()
	{
		int lastPlayedLevel = LocalStorage.Instance.GetInt("Last_Played_Level");
		lastPlayedLevel ++;
		lastPlayedLevel = lastPlayedLevel > 8 ? 1 : lastPlayedLevel;
		return lastPlayedLevel;
	}

	public void PauseGame()
	{
		m_GameState = GameState.Pause;
	}
	
	public void ResumeGame()
	{
		m_GameState = GameState.GamePlay;
	}

	/// <summary>
	/// Returns null when no stats entry has that level number.
	/// </summary>
	public LevelStats GetLevelStats(int levelNumber)
	{
		return Util.FirstOrDefault(m_LevelStatsList, ls => ls.m_iLevelNumber == levelNumber);
	}

	public void StartMenuMusic()
	{
		// Plays at half volume, and only if background music is enabled and not already playing.
		if(Settings.IsBackgroundMusicOn && !m_bIsMenuMusicPlaying)
		{
			AudioSource a = GetComponent<AudioSource>();
			a.volume = 0.5f;
			a.Play();
			m_bIsMenuMusicPlaying = true;
		}
	}
	
	public void StopMenuMusic()
	{
		GetComponent<AudioSource>().Stop();
		m_bIsMenuMusicPlaying = false;
	}

	private void OnApplicationQuit()
	{
		Util.Log("OnApplicationQuit");
		LocalStorage.Instance.SaveWithHash();
	}
	
	/// <summary>
	/// Only LogType.Exception entries trigger a save; other log types are ignored.
	/// </summary>
	protected void HandleException(string condition, string stackTrace, LogType type)
	{
		if(type == LogType.Exception)
		{
			Util.Log("[GameManager] Unhandled exception occured");
			LocalStorage.Instance.SaveWithHash();
		}
	}
	
	private void OnApplicationPause(bool pause)
	{
		Util.Log("*** OnApplicationPause - " + pause);

		if(pause)
		{
			NinjumpRaceApplicationToBackground();
		}
		else
		{
			NinjumpRaceApplicationToForeground();
		}		
	}

	/// <summary>
	/// Local notifications are scheduled before the early return, so they are set even for
	/// unregistered players or while a popup or purchase is active.
	/// </summary>
	private void NinjumpRaceApplicationToBackground()
	{
		SetRegistrationLocalNotifications();
		
		if(Etcetera.m_IsShowingNativePopup || m_IsDoingInAppPurchase || !PlayerProfile.IsRegistered)
		{
			return;
		}
		
		PhotonChatManager.UpdateStatus(false);

		Util.Log("*** NinjumpRaceApplicationToBackground () ");
		// A pending StartSession job is killed so its callback can't run while the app is in the
		// background.
		if(_StartSessionJob != null && _StartSessionJob.IsRunning)
		{
			_StartSessionJob.Kill();
			_StartSessionJob = null;
		}
		
		// The network connection is kept only while a race has actually started in gameplay; in
		// every other case it is dropped.
		if(this.m_GameState != GameState.GamePlay ||
				null == CameraControl.instance || !CameraControl.instance.m_RaceStarted)
		{
			JuneNetworking.Disconnect();
		}

		CancelInvoke("RefreshRequests");
		
		ON_BACKGROUND_TIMESTAMP = DateTime.Now;
		
		LocalStorage.Instance.SaveWithHash();
		
		GameEvents.SessionEnded();
	}

	/// <summary>
	/// Cancels its own pending invocation first so it runs once per Invoke from the foreground
	/// handler.
	/// </summary>
	private void CheckForLaunchNotification()
	{
		CancelInvoke("CheckForLaunchNotification");
		if(PushNotificationManager.LaunchNotification != null)
		{
			SceneManager.CheckLaunchOptionsAndLoadScene();
		}
	}

	/// <summary>
	/// Resumes services after a pause; when a native popup, a purchase or an unregistered profile
	/// caused the background step to be skipped, only the version check runs here.
	/// </summary>
	private void NinjumpRaceApplicationToForeground()
	{
		Etcetera.EnableImmersiveMode();
	
		
		if(Etcetera.m_IsShowingNativePopup || m_IsDoingInAppPurchase || !PlayerProfile.IsRegistered)
		{
			if(NinjumpAPI.IsNewVersionAvailable)
			{
				OnNewVersionAvailable();
			}
			return;
		}
		
		Util.Log("*** NinjumpRaceApplicationToForeground () ");
		LAST_ON_FOCUS_TIMESTAMP = DateTime.Now;
	
		PushNotificationManager.CheckIfLaunchedViaNotification();
		
		// An absence over 180 seconds reloads the whole game; shorter ones resume services in
		// place, e.g. 200 seconds away reloads, 60 seconds does not.
		TimeSpan span = DateTime.Now - GameManager.ON_BACKGROUND_TIMESTAMP;
		if(span.TotalSeconds > 180)
		{
			ReloadGame();
		}
		else
		{
			Invoke("CheckForLaunchNotification", 1f);
			if(!NinjumpAPI.IsSessionValid)
			{
				RetryApiInit();
			}
			
			// Photon Chat Initialization
            PhotonChatManager.Init();
			// The chat reconnect counter starts over on each foreground return, allowing up to
			// three more automatic reconnects.
			m_PhotonChatReconnectTryCount = 0;
			// If the splash scene already started the chat connection, the flag is consumed here
			// instead of connecting a second time.
			if(!PhotonChatManager.ConnectCalledFromSplash)
			{
				if(PhotonChatManager.IsConnected)
				{
					PhotonChatManager.UpdateStatus(true);
				}
				else
				{
				    PhotonChatManager.Connect();
				}
            }
			else
			{
				PhotonChatManager.ConnectCalledFromSplash = false;
			}
			
			InvokeRepeating("RefreshRequests", 2, 15);
			//We should be connected to PUN during this point because of
			//picking up invites.. Better call this again to make sure
			//we reconnect.
			JuneNetworking.ConnectToPhotonsBestRegion();
			
			// Storage that fails validation causes a full factory reset of local data.
			if(!LocalStorage.Instance.ValidateStorage())
			{
				RestoreToFactoryDefaults();
			}
			
			PurchaseManager.Instance.RequestProductData();
			
			// Check if the app is latest build
			NinjumpAPI.VersionCheck();
			
			GameEvents.SessionStarted();
			
			// In a running multiplayer race the time spent away is added to the race timer, and an
			// absence of 10 seconds or more also drops the network connection.
			if(m_GameMode == GameMode.Multiplayer && m_GameState == GameState.GamePlay)
			{
				if(null != CameraControl.instance && CameraControl.instance.m_RaceStarted)
				{	
					if(null != GameTimer.instance)
					{
						GameTimer.instance.AddToRaceTime(span.TotalSeconds);
					}
					
					if(span.TotalSeconds >= 10)
					{
						JuneNetworking.Disconnect();
					}
				}
			}
		}
	}

	/// <summary>
	/// Only for players who haven't finished the tutorial or registered; cancelling first leaves a
	/// single reminder pending, one day from now.
	/// </summary>
	void SetRegistrationLocalNotifications()
	{
		// Set a local notification to remind user to sign in..
		if(!Tutorial.IsComplete || !PlayerProfile.IsRegistered)
		{
			string message = "Ninja, Join Us for some Epic Multiplayer Action";
			
			LocalNotificationManager.CancelAllNotification();

			LocalNotificationManager.ScheduleNotification(message, DateTime.Now.AddDays(1));
		}
		
	}
	#endregion
	
	
	#region PhotonChat
	
	/// <summary>
	/// Reconnects chat at most three times in a row, and not while reloading, offline or without a
	/// valid session; HandlePhotonChatOnConnected resets the count.
	/// </summary>
	void HandlePhotonChatOnDisconnected()
	{
		Util.Log("HandlePhotonChatOnDisconnected m_PhotonChatReconnectTryCount: " + m_PhotonChatReconnectTryCount);
		if(!m_IsReloading &&
				m_PhotonChatReconnectTryCount < 3 && 
				 Application.internetReachability != NetworkReachability.NotReachable && 
				  NinjumpAPI.IsSessionValid)
		{
			m_PhotonChatReconnectTryCount ++;
			PhotonChatManager.Connect();
		}
	}
	
	void HandlePhotonChatOnConnected()
	{
		m_PhotonChatReconnectTryCount = 0;
		ChangeOnlineStatus(Application.loadedLevelName);
	}
	
	#endregion
	
	#region Validation
	
	private int m_PhotonChatReconnectTryCount = 0;
	bool m_IsReloading = false;
	Job _StartSessionJob = null;
	
	/// <summary>
	/// Full restart path: clears the session, cancels all invokes including polling and retries,
	/// unfreezes time, destroys the "NetManager" object, drops any pending invite and returns to
	/// the splash scene.
	/// </summary>
	void ReloadGame()
	{
		// Set before anything else so chat disconnect events raised during teardown don't start
		// reconnects.
		m_IsReloading = true;
		NinjumpAPI.ClearSession();
		CancelInvoke();
		if(Time.timeScale == 0)
		{
			Time.timeScale = GameManager.m_fDefaultTimeScale;
		}
		GameObject netGo = GameObject.Find("NetManager");
		if(netGo != null)
		{
			Destroy(netGo);
		}
		SceneManager.SceneAttributes.Remove("GameInvite");
		SceneManager.PopScenesTill("MainMenu");
		Application.LoadLevel("SplashScene");
	}

	/// <summary>
	/// Only one StartSession job runs at a time; repeated calls while it is running are ignored.
	/// </summary>
	public void RetryApiInit()
	{
		if(PlayerProfile.IsRegistered)
		{
			if(_StartSessionJob == null || !_StartSessionJob.IsRunning)
			{
				Util.Log("[GameManager] Calling StartSession from  RetryApiInit");
				_StartSessionJob = NinjumpAPI.StartSession(NinjumpApiInitCallback);
				_StartSessionJob.Kill(15); // Time out for call, 15 seconds
			}
			else
			{
				Util.Log("[GameManager] not calling retry APIInit because waiting for StartSession callback");
			}
		}
		else
		{
			Util.Log("[GameManager] not calling retry APIInit because player is not registered");
		}
	}
	
	/// <summary>
	/// An empty session id schedules another attempt in 10 seconds; a valid one fetches friends and
	/// cancels any scheduled retry.
	/// </summary>
	void NinjumpApiInitCallback(string sessionId, Player player)
	{
		Util.Log("[GameManager] NinjumpApiInitCallback session received: " + !string.IsNullOrEmpty(sessionId));
		if(_StartSessionJob != null && _StartSessionJob.IsRunning)
		{
			_StartSessionJob.Kill();
			_StartSessionJob = null;
		}
		if(string.IsNullOrEmpty(sessionId))
		{
			_StartSessionJob = null;
			Invoke("RetryApiInit", 10);
		}
		else
		{
			NinjumpAPI.GetPlayerFriends(null);
			CancelInvoke("RetryApiInit");
		}
	}
	
	#endregion
	
	/// <summary>
	/// Time freeze in non-multiplayer games: every player other than the sender is neutralized and
	/// gets hit_by_timefreeze counted, which requires each player's username to be a key in
	/// m_GameStats.
	/// </summary>
	public void Neutralizer(NeutralizerObject sender)
	{
		if(m_GameMode == GameMode.Multiplayer)
			return;
		
		string consoleMsg = string.Empty;
		
		string placesText = string.Empty;
		string placesStateText = string.Empty;
		
		foreach(PlayerController item in m_InGamePlayers)
		{
			if(sender.m_Player.m_iPlayerID != item.m_iPlayerID)
			{
				placesText += "-" + item.m_iPlayerCurrentRank.ToString();
				
				placesStateText += "-" + item.m_sPlayerState;
				
				item.Neutralize(PowerUpType.TimeFreeze);
				
				//Update Stat of the target
				Instance.m_GameStats[item.m_PlayerInfo.m_sUserName].hit_by_timefreeze ++;
			}
		}
		
		sender.m_Player.BroadcastMessage("PowerHit", PowerUpType.TimeFreeze, SendMessageOptions.DontRequireReceiver);
		
		Messenger.Broadcast("TimeSlowEffect", true);

		// The console text is second person when the sender's object is tagged "Player", otherwise
		// it names the sender.
		if(null != sender.m_Player && sender.m_Player.tag == "Player")
		{
			consoleMsg = "You slowed down time";	
		}
		else
		{
			consoleMsg = sender.m_Player.m_PlayerInfo.m_sPlayerName + " slowed down time";
		}
				
		Messenger.Broadcast("UpdateConsoleWindow", consoleMsg);		
	}
	
	/// <summary>
	/// Picks one of four resource prefabs from two choices: single player or network, and AI or
	/// human.
	/// </summary>
	public GameObject GetGenericPlayerPrefabByMode(GameMode gameMode, bool isPlayerAI)
	{
		if(gameMode == GameMode.SinglePlayer)
		{
			return isPlayerAI ? (GameObject)Resources.Load("Characters/GenericAIPlayer") : (GameObject)Resources.Load("Characters/GenericPlayer");
		}
		else
		{
			return isPlayerAI ? (GameObject)Resources.Load("Characters/GenericAINetworkPlayer") : (GameObject)Resources.Load("Characters/GenericNetworkPlayer");
		}
	}
	
	public SkeletonDataAsset GetSkeletonDataByName(string characterName)
	{
		SkeletonDataAsset temp = AssetManager.Instance.GetSkeletonDataForCharacter(characterName);
		return temp;
 	}
	
	/// <summary>
	/// Returns the generic prefab for the mode; playerInfo is applied later to the spawned instance
	/// by SetPlayerInstance.
	/// </summary>
	public GameObject GetPlayerPrefab(PlayerInfo playerInfo, GameMode gameMode, bool isPlayerAI)
	{
		GameObject playerGO = GetGenericPlayerPrefabByMode(gameMode, isPlayerAI);
		
		PlayerController playerControllerGO = playerGO.GetComponent<PlayerController>();		
		return playerGO;
	}
	
	/// <summary>
	/// Applies a player's look to a spawned instance: skeleton data, indicator height offset,
	/// colour, an idle animation at 0.3 speed and an optional trail.
	/// </summary>
	public void SetPlayerInstance(PlayerInfo playerInfo, GameObject playerInstance)
	{
		PlayerController playerControllerGO = playerInstance.GetComponent<PlayerController>();
		
		playerControllerGO.m_PlayerInfo = playerInfo;
		
		//Setting Skeleton Data
		SkeletonDataAsset skeletonData = GetSkeletonDataByName(playerInfo.m_sCharacterAtlas);		
		SkeletonAnimation skeletonAnimation = playerControllerGO.m_Body.GetComponent<SkeletonAnimation>();		
		skeletonAnimation.skeletonDataAsset = skeletonData;
		skeletonAnimation.Reset();

		Character characterData = CharacterManager.GetCharacterByName(playerControllerGO.m_PlayerInfo.m_sCharacterName);
		
		if(null != playerControllerGO.m_PlayerIndicator)
		{
			Vector3 positionLocal = playerControllerGO.m_PlayerIndicator.transform.localPosition;
			
			positionLocal.y += characterData.HeightOffset;
			
			playerControllerGO.m_PlayerIndicator.transform.localPosition = positionLocal;
		}
		
		// An empty player colour code falls back to the character's default colour.
		if(!string.IsNullOrEmpty(playerInfo.m_sCharacterColor))
		{
			characterData.SetCharacterColor(skeletonAnimation.skeleton, Util.GetColorByCode(playerInfo.m_sCharacterColor));
		}
		else
		{
			//Character color is not available. Set Default Character  Color
			characterData.SetCharacterColor(skeletonAnimation.skeleton, Util.GetColorByCode(characterData.DefaultCharacterColorValue));
		}

		skeletonAnimation.state.SetAnimation(0, "Idle" ,true);
	
		skeletonAnimation.state.TimeScale = 0.3f;
								
		if(!string.IsNullOrEmpty(characterData.Trail))
		{
			GameObject temporaryPlayerTrailPrefab = (GameObject)(Resources.Load(string.Format("Prefabs/{0}", characterData.Trail)));
			
			GameObject playerTrailPrefab = (GameObject) Instantiate(temporaryPlayerTrailPrefab);

			// If the trail prefab has a particle system on its root, the root is the effect;
			// otherwise the first child particle system's object becomes the effect while the
			// whole prefab is still parented to the player.
			if(null != playerTrailPrefab.particleSystem)
			{
				playerControllerGO.m_PlayerTrailEffect = playerTrailPrefab;
				
				playerControllerGO.m_PlayerTrailEffect.transform.parent = playerControllerGO.transform;
				
				playerControllerGO.m_PlayerTrailEffect.transform.localPosition = Vector3.zero;
			}
			else
			{
				playerControllerGO.m_PlayerTrailEffect = playerTrailPrefab.GetComponentInChildren<ParticleSystem>().gameObject;
				
				playerTrailPrefab.transform.parent = playerControllerGO.transform;
				
				playerTrailPrefab.transform.localPosition = Vector3.zero;
			}
			
			// The trail starts disabled; it is turned on later through EnablePlayerTrail.
			playerControllerGO.EnablePlayerTrail(false);
		}
	}
	
	/// <summary>
	/// Looks up the material named by the character name plus "Trail", for example "Foo" gives
	/// "FooTrail"; returns the first match or null.
	/// </summary>
	public Material GetPlayerTrailMaterialByName(string characterName)
	{
		string materialKey = characterName + "Trail";
		foreach(Material item in m_PlayerTrailMaterials)
		{
			if(item.name == materialKey)
			{
				return item;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Storage and database are wiped before the schema is rebuilt and the profile reinitialized,
	/// and the music and sound settings are turned on again after the wipe.
	/// </summary>
	public static void RestoreToFactoryDefaults()
	{
		Debug.LogWarning("[!!! WARNING !!!] Restoring to Factory Defaults");
		
		Util.Log("[Game Manager] - In RestoreToFactoryDefaults");
		LocalStorage.Instance.DeleteAll();
		Database.Delete();
		Database.MigrateSchemaToLatest();
		
		PlayerProfile.Initialize();
 		Settings.IsBackgroundMusicOn = true;
 		Settings.IsSoundFxOn = true;
	}
	
	/// <summary>
	/// Picks a power for a player: a fixed rocket for the human on the tutorial map, nothing new
	/// when the player holds a power and retention is on, a random power from a small list for the
	/// first pick, and otherwise a rank-based weighted pick or a plain random one.
	/// </summary>
	public void AssignNewPowerToPlayer(PlayerController player, bool IsInitialPower)
	{
		Power powerObject = new Power();
		
		if(m_IsPlayingTutorialMap)
		{
			if(player.tag == "Player")
			{
				powerObject.m_PowerType = PowerUpType.HomingRocket;
			}
			else
			{
				int[] Powers = {1, 2, 4, 7};
				// Random.Range with ints excludes its maximum, so with four entries this picks
				// index 1 to 3.
				int powerID = UnityEngine.Random.Range(1, Powers.Length);
				PowerUpType powerType = (PowerUpType)Powers[powerID];				
				
				powerObject.m_PowerType = powerType;
				
				player.AssignNewPower(powerObject);
			}
			
			player.AssignNewPower(powerObject);
			
			return;
		}
		
		int randomValue = 0;

		if(player.m_CurrentPower.m_PowerType != PowerUpType.None && GameManager.Instance.m_bRetainPower)
		{
			return;
		}

		if(IsInitialPower)
		{	
			int[] Powers = {1, 2, 3, 4, 7};
			int powerID = UnityEngine.Random.Range(1, Powers.Length);
			PowerUpType powerType = (PowerUpType)Powers[powerID];				
			
			powerObject.m_PowerType = powerType;
			
			player.AssignNewPower(powerObject);
		}
		else
		{
			if(Instance.m_bPowerCollectionProbability)
			{
				int playerCount = (this.m_GameMode == GameMode.Multiplayer) ? PhotonNetwork.playerList.Length : Instance.m_LobbyPlayers.Count;
				
				// The last-placed player uses distribution index 3 and every other rank uses rank
				// - 1; with 3 players, rank 3 gives 3 and rank 2 gives 1.
				int powerDistributionIndex = (playerCount == player.m_iPlayerCurrentRank) ? 3 : player.m_iPlayerCurrentRank - 1;
				
				List<Power> tempPowerDistribution = m_PowerCollectionControlList[powerDistributionIndex].m_PowerList;

				// Draws from 1 up to the last band's m_fMax; the band whose (m_fMin, m_fMax] range
				// holds the draw wins, so bands 0-30, 30-60 and 60-100 with a draw of 45 pick the
				// second band.
				randomValue = UnityEngine.Random.Range(1, tempPowerDistribution[tempPowerDistribution.Count-1].m_fMax + 1);
			
				foreach(Power item in tempPowerDistribution)
				{
					if(randomValue > item.m_fMin && randomValue <= item.m_fMax)
					{
						powerObject.m_PowerType = item.m_PowerType;
						
						if(m_IsPlayingTutorialMap)
						{
							powerObject.m_PowerType = PowerUpType.HomingRocket;
						}
						
						player.AssignNewPower(powerObject);
						
						break;
					}
				}
			}
			else
			{
				// The upper bound is exclusive, so this yields enum values 1 to 6.
				PowerUpType powerType = (PowerUpType)UnityEngine.Random.Range(1, 7);
				powerObject.m_PowerType = powerType;
				player.AssignNewPower(powerObject);
			}
		}
	}

	/// <summary>
	/// True only while the scene named "Ninjump_DoubleTutorial" is loaded.
	/// </summary>
	public bool m_IsPlayingTutorialMap
	{
		get
		{
			if(Application.loadedLevelName == "Ninjump_DoubleTutorial")
			{
				return true;
			}
			
			return false;
		}
	}
	
	#region Alert Popup
	
	/// <summary>
	/// Caller's callback and button labels for the one native popup shown at a time; a new
	/// ShowNativePopup replaces them, and NativeAlertPopupCallback clears them.
	/// </summary>
	private Action<bool> _AlertPopupCallback;
	
	string _PositiveButtonText = string.Empty;
	string _NegativeButtonText = string.Empty;
	
	public void ShowNativePopup(string icon, string title, string message, string positiveButtonText, string negativeButtonText, Action<bool> callback)
	{
		_AlertPopupCallback = callback;
		_PositiveButtonText = positiveButtonText;
		_NegativeButtonText = negativeButtonText;
		Etcetera.m_IsShowingNativePopup = true;
		
		// With both labels a two-button alert is shown; with only one label a single button
		// carries it, and with neither a single "OK" button is shown.
		if(!string.IsNullOrEmpty(positiveButtonText) && !string.IsNullOrEmpty(_NegativeButtonText))
		{
			Etcetera.ShowAlert(title, message, positiveButtonText, _NegativeButtonText, NativeAlertPopupCallback);
		}
		else if(!string.IsNullOrEmpty(positiveButtonText))
		{
			Etcetera.ShowAlert(title, message, positiveButtonText, NativeAlertPopupCallback);
		}
		else if(!string.IsNullOrEmpty(_NegativeButtonText))
		{
			Etcetera.ShowAlert(title, message, _NegativeButtonText, NativeAlertPopupCallback);
		}
		else
		{
			Etcetera.ShowAlert(title, message, "OK", NativeAlertPopupCallback);
		}
	}
	
	/// <summary>
	/// Reports true to the caller only when the pressed label equals the stored positive label,
	/// then clears the stored state so a later press can't reach the old callback.
	/// </summary>
	void NativeAlertPopupCallback(string pressedButton)
	{
		Util.Log("[GameManager] NativeAlertPopupCallback: " + pressedButton);
		Etcetera.m_IsShowingNativePopup = false;
		
		if(_AlertPopupCallback != null)
		{
			bool positiveClicked = (pressedButton == _PositiveButtonText) ? true : false;
			_AlertPopupCallback(positiveClicked);
		}
		
		_PositiveButtonText = string.Empty;
		_NegativeButtonText = string.Empty;
		_AlertPopupCallback = null;
	}
	#endregion
	
	#region ForegroundBackgroundChecks
	/// <summary>
	/// Returns false only when a new version is available; otherwise it also tries to reconnect
	/// chat when it is disconnected, online, not reloading and holding a valid session.
	/// </summary>
	public bool CheckAppUpdateAndChatStatus()
	{
		if(NinjumpAPI.IsNewVersionAvailable)
		{
			Util.Log("[GameManager] CheckStatusOfAllServices- New version available");
			OnNewVersionAvailable();
			return false;
		}
		else if(!PhotonChatManager.IsConnected &&
						!m_IsReloading && 
						 Application.internetReachability != NetworkReachability.NotReachable && 
						  NinjumpAPI.IsSessionValid)
		{
			Util.Log("[GameManager] CheckStatusOfAllServices- PhotonChat not connected. Calling PhotonChat.Connect");
			PhotonChatManager.Connect();
		}
		return true;
	}
	
	/// <summary>
	/// Status is Racing during gameplay and Online otherwise; nothing is sent while chat is
	/// disconnected.
	/// </summary>
	public void ChangeOnlineStatus(string currentSceneName)
	{
		if(PhotonChatManager.IsConnected)
		{
			if(m_GameState == GameState.GamePlay)
			{
				PhotonChatManager.UpdateStatus(PlayerFriendStatus.Racing);
			}
			else
			{
				PhotonChatManager.UpdateStatus(PlayerFriendStatus.Online);
			}
			
		}
	}
	
	/// <summary>
	/// Skipped during gameplay; outside it the session and network are torn down and an update
	/// alert is shown.
	/// </summary>
	public void OnNewVersionAvailable()
	{
		Util.Log("[GameManager] OnNewVersionAvailableCallback");
		if(m_GameState == GameState.GamePlay)
		{
			return;
		}
		NinjumpAPI.ClearSession();
		if(Time.timeScale == 0)
		{
			Time.timeScale = GameManager.m_fDefaultTimeScale;
		}
		GameObject netGo = GameObject.Find("NetManager");
		if(netGo != null)
		{
			Destroy(netGo);
		}
		SceneManager.SceneAttributes.Remove("GameInvite");
		JuneNetworking.Disconnect();
		Etcetera.ShowAlert("Update is available!", "Good news! A new version of the game is available, you must update to continue playing.","Update", OnUpdateAppTap);
	}
	
	/// <summary>
	/// Opens the store page, then shows the update alert again, so each tap leaves the alert on
	/// screen.
	/// </summary>
	public void OnUpdateAppTap(string actionButton)
	{
			Application.OpenURL("http://play.google.com/store/apps/details?id=com.velvevan.njdash");
			OnNewVersionAvailable();
	}
	
	void OnServerNotAvailable(string message)
	{
		Util.Log("[GameManager] OnServerNotAvailable");
		// A null or empty server message is replaced by a default text before the alert is shown.
		message = string.IsNullOrEmpty(message) ? "Server is not reachable. Please check your internet." : message;
		Etcetera.ShowAlert("Can't connect", message, "OK", OnServerDownOnTap);
	}
	
	/// <summary>
	/// Stops the running session job, polling and pending retries before reloading, so none of them
	/// fire during the restart.
	/// </summary>
	void HandleOnPlayerNotFound()
	{
		if(_StartSessionJob != null && _StartSessionJob.IsRunning)
		{
			_StartSessionJob.Kill();
			_StartSessionJob = null;
		}
		CancelInvoke("RefreshRequests");
		CancelInvoke("RetryApiInit");
		ReloadGame();
	}
	
	public void OnServerDownOnTap(string actionButton)
	{
		ReloadGame();
	}
	
	#endregion
}
