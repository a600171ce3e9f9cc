/*
 * Coordinates a networked multiplayer race over Photon, from the pre-race countdown through player
 * spawning, level loading, the synchronized start, disconnects and taunts. The master client
 * drives the flow from Update. Once every client has reported ready, it broadcasts
 * NetworkLoadLevel with an absolute start time. Each client then loads the level and announces
 * NotifyLevelLoadComplete, which places players and arms the start. Update fires StartGame when
 * Photon time reaches that start time. Several RPCs relay themselves: when run on the master, they
 * re-send the same call to the other clients, so one local call reaches everyone.
 */
using UnityEngine;
using System;
using ExitGames.Client.Photon;
using Mp;
using System.Collections.Generic;
using P31RestKit.PowerUp;

public class NetManager : Photon.MonoBehaviour {
#region Constants
	/// <summary>
	/// Seconds added to the current Photon time when the master schedules the race start.
	/// </summary>
	public const double TIME_TO_START_RACING = 5.0f;
	/// <summary>
	/// Short keys used in Photon player and room custom property hashtables; every client must use
	/// the same strings.
	/// </summary>
	public const string NET_PLAYER_NAME		= "pn";
	public const string NET_CHARACTER_ATLAS	= "cr";
	public const string NET_CHARACTER_COLOR	= "cl";
	public const string NET_SPAWN_POINT	= "sp";
	public const string NET_PRE_RACE_TAUNT = "pr";
	public const string NET_POST_RACE_TAUNT_FIRST = "tf";
	public const string NET_POST_RACE_TAUNT_SECOND = "ts";
	public const string NET_POST_RACE_TAUNT_LAST = "tl";
	public const string NET_ROOM_ID = "ri";
	public const string NET_BOTS_ALLOWED = "ba";
	public const string NET_PRIVATE_ROOM_KEY = "O";
	public const string NET_IS_BOT = "ib";
	public const string NET_AVATAR_URL = "av";
	public const string NET_PLAYER_LEVEL = "pl";
	public const string NET_RACES_PLAYED = "rp";
	public const string NET_LEVEL_ID = "LV";
	public const string NET_MATCHMAKING_LEVEL = "ml";
#endregion

	/// <summary>
	/// Singleton set in Awake and cleared in OnDestroy; it is null while no manager exists.
	/// </summary>
	public  static NetManager	instance			= null;
	
	/// <summary>
	/// Incremented once per NotifyPlayerReady RPC; the master compares it with the room's player
	/// count in Update.
	/// </summary>
	public	int					m_iPlayerReadyCount = 0;
	/// <summary>
	/// Incremented once per NotifyLevelLoadComplete received while the room still has two or more
	/// players.
	/// </summary>
	public	int					m_iLevelLoadCount	= 0;
	public	int					m_iPlayersInstantiatedCount	= 0;

	private	bool				m_bStartGameTriggered = false;
	/// <summary>
	/// Absolute Photon time at which the race starts; 0 means no start has been scheduled.
	/// </summary>
	private	double				m_fGameStartTime	= 0;
		
	public bool					m_bIncludeBots		= false;
	public int					m_iAIPlayersCount	= 0;
	
	private int 				m_iCurrentLevelNumber = 0;

	/// <summary>
	/// Filled and sorted by PopulateSpawnPoints.
	/// </summary>
	public List<LevelSpawnPoint> m_SpawnPointList = new List<LevelSpawnPoint>();		// Sorted List
	public List<PlayerController>			m_PlayerControllerList = new List<PlayerController>();	// The master of all player controllers
	public List<PostRaceTauntElements>		m_PostRaceTaunts = new List<PostRaceTauntElements>();
	
	private NetworkController	m_NetworkController;
	
	private MultiplayerGameState		m_iCurrentGameState = MultiplayerGameState.NotStarted;
	private bool 				m_DidChargeForRace = false;

	private	 int				m_PreRaceTountShownCount = 0;
	
	/// <summary>
	/// View ID the master allocated for the winning point; -1 means none has arrived yet.
	/// </summary>
	private int					m_WinningPointViewID = -1;
	/// <summary>
	/// Seconds each taunt bubble stays up; it is also the gap between successive pre-race taunts.
	/// </summary>
	private float				TAUNT_DISPLAY_DURACTION = 1.5f;
	
	private PostRaceTauntElements m_CurrentlyDisplayingTaunt;

	/// <summary>
	/// Reused backing list, so every read returns the same instance rebuilt from scratch; a caller
	/// holding it sees it change on the next read.
	/// </summary>
	private List<PlayerController> _PlayerSortedByRank;
	public List<PlayerController> PlayerSortedByRank
	{
	      get 
		{
			if (_PlayerSortedByRank == null)
			{
				_PlayerSortedByRank = new List<PlayerController>();
			}
			_PlayerSortedByRank.Clear();
			_PlayerSortedByRank.AddRange(this.m_PlayerControllerList);

			// Re-sorted on every read by ascending distance to the winning point, so index 0 is
			// the leader. The copy is refreshed from the controller list on every read.
			_PlayerSortedByRank.Sort((p1, p2) => p1.DistanceFromWinningPoint.CompareTo(p2.DistanceFromWinningPoint));
			return _PlayerSortedByRank;
	      }
	     
	}

	/// <summary>
	/// Returns an empty string when there is no room; otherwise the room is expected to carry the
	/// room-id property, because ToString is called on it directly.
	/// </summary>
	public string CurrentRoomName{
		get
		{
			if(PhotonNetwork.room == null || PhotonNetwork.room.customProperties == null)
			{
				return string.Empty;
			}
			Hashtable roomprops = PhotonNetwork.room.customProperties;
			
			string roomName = roomprops[NET_ROOM_ID].ToString();
			return roomName;
		}
	}
	
	public bool CanStartTheGame{
		get
		{
			// A race needs at least two players in the current room.
			return PhotonNetwork.inRoom && PhotonNetwork.playerList.Length > 1;
		}
	}
	
	#region To Avoid Unknown Function Error
	public bool SpecialSuperRun;
	public bool SpecialPortal;
	public bool SpecialRocket;
	public bool SpecialPunchBox;
	public bool SpecialShield;
	public bool SpecialShuriken;
	public bool Doubler;
	public bool Tripler;
	public bool Fourplay;
	#endregion

	/// <summary>
	/// Guards the master so it allocates and broadcasts the winning point view ID only once per
	/// manager.
	/// </summary>
	private bool m_WinningPointViewIDAssigned = false;

	void Awake() 
	{
		// Kept alive across scene loads, which is why Replay destroys this object explicitly.
		instance = this;
		DontDestroyOnLoad(gameObject);
		m_iCurrentGameState = MultiplayerGameState.NotStarted;
		m_bStartGameTriggered = false;
		m_bIncludeBots		= false;
	}

	void Start() 
	{
		m_PlayerControllerList.Clear();
	}
	
	void OnDestroy()
	{
		instance = null;
	}

	// Update is called once per frame
	void Update () {
		if(PhotonNetwork.isMasterClient)
		{
			// Runs only on the master: when every player in the room has reported ready during
			// instantiation, the level load is triggered once and the counter is reset so it
			// cannot fire again.
			if(m_iCurrentGameState == MultiplayerGameState.InstantiatingPlayers && m_iPlayerReadyCount >= (int)PhotonNetwork.playerList.Length)
			{
				m_iCurrentGameState 	= MultiplayerGameState.NotStarted;
				m_iPlayerReadyCount 	= 0;
				ClientPlayerReady();
			}
			// Once every client has finished loading, the master allocates one view ID and sends
			// it to all clients, so every copy of the winning point shares it.
			if (m_iLevelLoadCount >= (int)PhotonNetwork.playerList.Length)
			{
				m_iLevelLoadCount	= 0;
				m_iCurrentGameState	= MultiplayerGameState.NotStarted;
				if(!m_WinningPointViewIDAssigned)
				{
					m_WinningPointViewIDAssigned = true;
					int viewID = PhotonNetwork.AllocateViewID();
					photonView.RPC("AssignViewIDToWinningPoint", PhotonTargets.All, viewID);
				}
			}
		}

		// Runs on every client, so each one starts at the same shared Photon time rather than when
		// its own load finished.
		if(m_bStartGameTriggered && m_fGameStartTime != 0 && PhotonNetwork.time >= m_fGameStartTime)
		{
			Util.Log("[NetManager] m_fGameStartTime: " + m_fGameStartTime + " Time: " + PhotonNetwork.time);
			m_bStartGameTriggered = false;
			StartGame();
		}
	}

	[RPC]
	public void ShowGameStartingCountDown(double timeToStartCountDown)
	{
		// Converts the absolute start time into seconds remaining on this client's clock.
		m_NetworkController.m_GameStartTime = timeToStartCountDown - PhotonNetwork.time;
		m_NetworkController.GameStarting();
		// The master calls this locally and then forwards it; other clients receive it without
		// forwarding, so it is sent only once.
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("ShowGameStartingCountDown", PhotonTargets.Others, timeToStartCountDown);
		}
	}

	[RPC]
	public void StopGameStartCounter()
	{
		m_NetworkController.ResetGameStartCounter();
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("StopGameStartCounter", PhotonTargets.Others);
		}
	}

	[RPC]
	public void NetworkLoadLevel(double timeToStartGame)
	{		
		// Stored for Update and StartGame; the level number is read from room properties so every
		// client loads the same level.
		m_fGameStartTime = timeToStartGame;
		int levelNumber = GetCurrentLevelNumberFromRoom();
		LevelInfo levelInfo = LevelManager.GetLevelInfoByLevelNumber(levelNumber);
		
		GameManager.Instance.m_CurrentLevel = levelInfo;
		GameManager.Instance.m_CurrentGamePlayLevelNumber = levelNumber;
		m_iCurrentLevelNumber = levelNumber;
		LoadLevel();
	}
	
	void PopulateSpawnPoints()
	{
		m_SpawnPointList.Clear();
		
		// Spawn points are placed in the loaded scene, so this has to run after the level loads.
		LevelSpawnPoint[] tempArr = FindObjectsOfType(typeof(LevelSpawnPoint)) as LevelSpawnPoint[];
		foreach (LevelSpawnPoint spawnPoint in tempArr)
		{
			m_SpawnPointList.Add(spawnPoint);
		}
		// Sorting it so that the players spawn from the initial position
		m_SpawnPointList.Sort((LevelSpawnPoint x,LevelSpawnPoint y) => x.m_iStartingPosition.CompareTo(y.m_iStartingPosition));

		for(int i = 0; i < m_PlayerControllerList.Count; i++)
		{
			PlayerController pc = m_PlayerControllerList[i];
			if (pc == null) continue;

			// Rank is treated as 1-based: rank 1 takes index 0, the lowest starting position.
			pc.transform.position = m_SpawnPointList[pc.m_iPlayerCurrentRank - 1].transform.position;
			pc.ShowFBPic();
		}
	}

	private void ClientPlayerReady()
	{
		// Example: if the ping is 120 ms, the start is now + 5 + 0.12 = now + 5.12 s; at 1500 ms
		// the ping is capped to 1 s, giving now + 6 s.
		double timeToStartGame = PhotonNetwork.time + TIME_TO_START_RACING;
		float ping = ( PhotonNetwork.GetPing() / 1000.0f);
		timeToStartGame += (ping > 1.0f) ? 1.0f : ping; // mainly to add latency caused by laoding level in different times
		Util.Log("Start race after :" + (TIME_TO_START_RACING + ping));

		photonView.RPC("NetworkLoadLevel", PhotonTargets.All, timeToStartGame);
	}

	private void StartGame()
	{
		// Update may reach this more than once, so the state guard makes the race start only one
		// time.
		if (m_iCurrentGameState == MultiplayerGameState.GameStarted)
			return;
		
		m_iCurrentGameState = MultiplayerGameState.GameStarted;
		
		// Hide the loading and start your race
		HUDManager.Instance.StopLoading();
		HUDManager.Instance.StartCountDown(m_fGameStartTime);

		if(m_PlayerControllerList != null)
		{
			for(int i = 0; i < m_PlayerControllerList.Count; i++)
			{
				PlayerController pc = m_PlayerControllerList[i];
				if (pc == null) continue;
				
				if(pc.photonView.isMine)
				{
					// Only locally owned controllers get a first power; OnMapLoad below still runs
					// for every controller.
					pc.gameObject.SendMessage("AssignFirstPower");
				}
				
				pc.OnMapLoad();
			}
		}
	}
	
	public void Neutralizer(NeutralizerObject sender)
	{
		// Every other player is time-frozen, matched by view ID so the sender is skipped; this
		// only happens in multiplayer mode with a non-empty list.
		if(null == sender.m_Player || null == sender.m_Player.photonView)
		{
			return;
		}
		if((GameManager.Instance.m_GameMode == GameMode.Multiplayer) && m_PlayerControllerList != null && m_PlayerControllerList.Count > 0)
		{
			string msg = string.Empty;
			foreach (PlayerController player in m_PlayerControllerList)
			{
				if(null != player && null != player.photonView)
				{	
					if(sender.m_Player.photonView.viewID != player.photonView.viewID)
						player.Neutralize(PowerUpType.TimeFreeze);
				}
				else
				{
					Util.Log("[NETMANAGER NEUTRALIZE] Player EMPTY " + (null != player ? player.m_PlayerInfo.m_sUserName : string.Empty));
				}
			}
			
			// A sender tagged "Player" is the local human, so the wording switches to second
			// person.
			if(null != sender.m_Player && sender.m_Player.tag == "Player")
				msg = "You slowed down time";
			else
				msg = sender.m_Player.m_PlayerInfo.m_sPlayerName + " slowed down time";
			Messenger.Broadcast<bool>("TimeSlowEffect", true);
			Messenger.Broadcast<string>("UpdateConsoleWindow", msg);
		}
	}

	[RPC]
	public void IncludeBots(bool isTrue)
	{
		m_bIncludeBots = isTrue;
		if (PhotonNetwork.isMasterClient){
			// Same relay pattern as ShowGameStartingCountDown: the master sets the flag and then
			// forwards it to the others.
			photonView.RPC("IncludeBots", PhotonTargets.Others, isTrue);
		}
	}

	/// <summary>
	/// Called when a new NetworkController takes over; it resets all counters and the scheduled
	/// start so a previous race cannot trigger this one.
	/// </summary>
	public void RegisterNetworkController(NetworkController netCtrl)
	{
		m_NetworkController 		= netCtrl;
		
		m_iPlayerReadyCount 		= 0;
		m_iLevelLoadCount 			= 0;
		m_iPlayersInstantiatedCount	= 0;
		m_bStartGameTriggered		= false;
		m_fGameStartTime			= 0;
		
		m_iCurrentGameState = MultiplayerGameState.NotStarted;
	}
	
	private void LoadLevel()
	{
		// Cancels any pending invoked call, and the state check makes repeated calls load the
		// level only once.
		CancelInvoke("LoadLevel");
		
		if (m_iCurrentGameState == MultiplayerGameState.LoadingLevels)
			return;
		
		m_iCurrentGameState = MultiplayerGameState.LoadingLevels;
		
		LocalStorage.Instance.SetInt("Last_Played_Level", m_iCurrentLevelNumber);
		GameManager.Instance.ChangeGameState(GameState.GamePlay);
		GameManager.Instance.ChangeLevel(m_iCurrentLevelNumber);
	}
	
	/// <summary>
	/// Spawn indices follow the order of Photon's player list, so each player gets a distinct index
	/// starting from 0; remote players are instantiated on their own clients through a targeted
	/// RPC.
	/// </summary>
	public void InstantiatePlayers()
	{
		Util.Log("[NetManager] InstantiatePlayers");
		
		int spawnIndex = 0;
		
		foreach (PhotonPlayer pp in PhotonNetwork.playerList)
		{
			if(pp == PhotonNetwork.player)
			{
				InstantiatePlayer(spawnIndex);
			}
			else
			{
				photonView.RPC("InstantiatePlayer", pp, spawnIndex);
			}
			
			spawnIndex++;
		}
	}

	[RPC]
	public void NotifyLevelLoadComplete(int playerID)
	{
		// When LevelLoadComplete is sent, other player may have left, so check for player count
		if(!CanStartTheGame)
		{
			if(null!= HUDManager.Instance)
			{
				JuneNetworkingManager.LeaveRoom();
				HUDManager.Instance.ShowDisconnectedPopup("Game ended because all other players were disconnected!", "Game Ended");
			}
			return;
		}

		m_iLevelLoadCount++;

		if (playerID == PhotonNetwork.player.ID)
		{
			photonView.RPC("NotifyLevelLoadComplete", PhotonTargets.Others, PhotonNetwork.player.ID);
			
			PopulateSpawnPoints();
			ShowPreRaceTaunts();
			
			// Update then waits for m_fGameStartTime before calling StartGame.
			m_bStartGameTriggered = true;
		}
	}
	
	[RPC]
	public void NotifyPlayerReady(int playerID)
	{
		Util.Log("[NetManager] NotifyPlayerReady: " + m_iPlayerReadyCount);
		m_iPlayerReadyCount++;
	}

	[RPC]
	public void InstantiatePlayer(int spawnPointIndex)
	{
		Util.Log("[NetManager] InstantiatePlayer: " + PhotonNetwork.player.ID);
		
		// The duplicate check runs only if instantiation already started (or there is no
		// controller); it returns when a controller owned by the local player is already listed.
		if(null == m_NetworkController || m_NetworkController.m_PlayerInstantiationStarted)
		{
			foreach(PlayerController pc in m_PlayerControllerList)
				if(null != pc && null != pc.photonView && null != pc.photonView.owner && pc.photonView.owner.ID == PhotonNetwork.player.ID)
				{
					Util.Log("[NetManager] Player already instantiated");
					return;
				}
		}

		int levelNumber = GetCurrentLevelNumberFromRoom();
		if(null != m_NetworkController)
			m_NetworkController.m_PlayerInstantiationStarted = true;
		GameManager.Instance.m_CurrentGamePlayLevelNumber = levelNumber;
		// Resetting the load count and setting InstantiatingPlayers arms the master's ready check
		// in Update.
		m_iLevelLoadCount	= 0;
		m_iCurrentGameState = MultiplayerGameState.InstantiatingPlayers;
		
		// Setting Custom PLayer Data to Hashtable
		Hashtable playerCustomProps = PhotonNetwork.player.customProperties;
		// Publishes this player's spawn index to the room through the player's custom properties.
		playerCustomProps[NET_SPAWN_POINT] = spawnPointIndex;
		
		
		PhotonNetwork.player.SetCustomProperties(playerCustomProps);

		if(GameManager.Instance.PlayAsAI)
		{
			InstantiateAIPlayer(PlayerProfile.Username, PlayerProfile.CurrentCharacter.Name, spawnPointIndex);
		}
		else
		{
			GameObject player = PhotonNetwork.Instantiate("GenericNetworkPlayer", Vector3.zero, Quaternion.identity, 0);
			NetworkedPlayerController npc	= player.GetComponent<NetworkedPlayerController>();
			
			npc.SetPlayer(spawnPointIndex);

			if(GameManager.Instance.m_GameStats == null)
			{
				GameManager.Instance.m_GameStats = new Dictionary<string, GameStats>();	
			}
			// Stats are keyed by player name and added only once; starting_pos is 1-based, so
			// spawn index 0 is stored as 1.
			if(!GameManager.Instance.m_GameStats.ContainsKey(PhotonNetwork.player.customProperties[NET_PLAYER_NAME].ToString()))
			{
				LevelInfo levelInfo = LevelManager.GetLevelInfoByLevelNumber(GameManager.Instance.m_CurrentGamePlayLevelNumber);
				GameManager.Instance.m_GameStats.Add(PhotonNetwork.player.customProperties[NET_PLAYER_NAME].ToString(), new GameStats(CurrentRoomName){start_timestamp = Util.ToUnixTimestamp(System.DateTime.Now), level_name = levelInfo.Name, level_map = levelInfo.MapName, player_level = PlayerLevelManager.CurrentPlayerLevel.Level, player_name = PhotonNetwork.player.customProperties[NET_PLAYER_NAME].ToString(), player_avatar = PhotonNetwork.player.customProperties[NET_CHARACTER_ATLAS].ToString(), starting_pos = spawnPointIndex+1, is_multiplayer = GameManager.Instance.m_GameMode == GameMode.Multiplayer, ai_level = levelInfo.AILevelCSV});
			}
			
		}


	}
	
	[RPC]
	void InstantiateAIPlayer(string playerName, string characterName, int spawnPointIndex)
	{
		GameManager.Instance.m_CurrentGamePlayLevelNumber = GetCurrentLevelNumberFromRoom();

		Util.Log("[NetManager] InstantiateAIPlayer");
		Character character = CharacterManager.GetCharacterByName(characterName);
		GameObject player = PhotonNetwork.Instantiate("GenericAINetworkPlayer", Vector3.zero, Quaternion.identity, 0);
		AINetworkedPlayerController npc	= player.GetComponent<AINetworkedPlayerController>();
		npc.m_PlayerInfo.m_sUserName			= playerName;
		npc.m_PlayerInfo.m_sCharacterName		= characterName;
		npc.m_PlayerInfo.m_sCharacterAtlas		= character.CharacterAtlas;
		// When the local player plays as AI, the AI uses the profile's colour; otherwise it uses
		// the character's default colour.
		npc.m_PlayerInfo.m_sCharacterColor		= ((GameManager.Instance.PlayAsAI) ? PlayerProfile.CurrentCharacterColor : character.DefaultCharacterColorValue);
		
		npc.SetPlayer(spawnPointIndex);
		
		if(GameManager.Instance.m_GameStats == null)
		{
			GameManager.Instance.m_GameStats = new Dictionary<string, GameStats>();	
		}
		// AI stats use player level 1 and the character name as the avatar, keyed by the AI's
		// player name.
		if(!GameManager.Instance.m_GameStats.ContainsKey(playerName))
		{
			LevelInfo levelInfo = LevelManager.GetLevelInfoByLevelNumber(GameManager.Instance.m_CurrentGamePlayLevelNumber);
			GameManager.Instance.m_GameStats.Add(playerName, new GameStats(CurrentRoomName){start_timestamp = Util.ToUnixTimestamp(System.DateTime.Now), level_name = levelInfo.Name, level_map = levelInfo.MapName, player_level = 1, player_name = playerName, player_avatar = characterName, starting_pos = spawnPointIndex+1, is_multiplayer = GameManager.Instance.m_GameMode == GameMode.Multiplayer, ai_level = levelInfo.AILevelCSV});
		}
		
	}
	
	[RPC]
	private void AssignViewIDToWinningPoint(int viewID)
	{
		Util.Log("[NetManager]AssignViewIDToWinningPoint " + viewID);

		m_WinningPointViewIDAssigned = true;
		m_WinningPointViewID = viewID;

		// The winning point may not exist yet if this client's level is still loading, so the ID
		// is kept and applied later.
		WinningPoint wp = FindObjectOfType(typeof(WinningPoint)) as WinningPoint;

		if(null != wp && null != wp.photonView)
		{
			wp.photonView.viewID = viewID;
		}
		else
		{
			// Retries every second through CheckAndAssignWinningPointID until a winning point with
			// a PhotonView is found.
			Invoke("CheckAndAssignWinningPointID", 1.0f);
		}
	}
	
	private void CheckAndAssignWinningPointID()
	{
		CancelInvoke("CheckAndAssignWinningPointID");
		
		Util.Log("[NetManager] CheckAndAssignWinningPointID: " + m_WinningPointViewID);

		// -1 means no ID was ever received, so there is nothing to apply and no further retry is
		// scheduled.
		if(m_WinningPointViewID == -1)
			return;

		WinningPoint wp = FindObjectOfType(typeof(WinningPoint)) as WinningPoint;

		if(null != wp && null != wp.photonView)
		{
			wp.photonView.viewID = m_WinningPointViewID;
		}
		else
		{
			Invoke("CheckAndAssignWinningPointID", 1.0f);
		}	
	}
	
	
	[RPC]
	public void Replay()
	{
		GameManager.Instance.ChangeGameState(GameState.Menu);
		
		bool leaveRoom = false;
		// On the master with race type "f", the room is kept; otherwise the client leaves if it is
		// in, joining or leaving a room.
		if(GameManager.Instance.m_RaceType == "f" && PhotonNetwork.isMasterClient)
		{
			leaveRoom = false;
			Loading.m_WaitForRoomExit = false;
		}
		else
		{
			if(PhotonNetwork.inRoom || PhotonNetwork.connectionStateDetailed == PeerState.Joining || PhotonNetwork.connectionStateDetailed == PeerState.Leaving)
			{
				leaveRoom = true;
				Loading.m_WaitForRoomExit = true;
			}
		}

		SceneManager.PopSceneTo("Lobby", leaveRoom);
		// Needed because Awake marked this object to survive scene loads; OnDestroy then clears
		// the singleton.
		Destroy(gameObject);
	}

	[RPC]
	public void UpdateConsoleWindow(string message)
	{
		Messenger.Broadcast<string>("UpdateConsoleWindow", message);
	}
	
	[RPC]
	public void SendTauntForLobby(string taunt, PhotonPlayer player)
	{	
		// The sender relays the taunt to the others and doesn't show it here; receivers display it
		// as a bubble over that player.
		if(player.ID == PhotonNetwork.player.ID)
		{
			photonView.RPC("SendTauntForLobby", PhotonTargets.Others, taunt, player);
		}
		else if(null != m_NetworkController)
		{
			m_NetworkController.ShowBubbleMessage(player, taunt, false, null);
		}
	}

	public void OnDisconnectedFromPhoton()
	{
		if(HUDManager.Instance != null)
		{
			HUDManager.Instance.ShowDisconnectedPopup("Disconnected from Server!", "Disconnected");
		}
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		Util.Log("[NetManager] OnPhotonPlayerDisconnected: "+m_PlayerControllerList.Count);
		
		bool playerFinishedRace = false;
		
		// Ends the match when this client is left alone and its human player has not finished the
		// race.
		if(PhotonNetwork.playerList.Length <= 1 && HUDManager.Instance != null && GameManager.Instance.m_IngameHumanPlayer != null && !GameManager.Instance.m_IngameHumanPlayer.FinishedRace)
		{
			JuneNetworkingManager.LeaveRoom();
			HUDManager.Instance.ShowDisconnectedPopup("Game ended because all other players were disconnected!", "Game Ended");
		}

		for(int i = 0; i < m_PlayerControllerList.Count; i++)
		{
			PlayerController player1 = m_PlayerControllerList[i];
			if(null != player1 && null != player1.photonView && player1.photonView.ownerId == player.ID)
			{
				playerFinishedRace = player1.FinishedRace;
				Util.Log("[NetManager] OnPhotonPlayerDisconnected  " + player1.m_PlayerInfo.m_sPlayerName + " m_iCurrentGameState:" + m_iCurrentGameState);


				// If a departing player had already finished, its body is detached from the
				// controller so it stays in the scene.
				if( playerFinishedRace && player1.m_Body != null)
				{
					Util.Log("[NetManager] Showing player as disconncted");
					player1.m_Body.transform.parent = null;
					player1.m_Body = null;
				}
				
				m_PlayerControllerList.Remove(player1);

				break;
			}
			if(player1 == null)
			{
				m_PlayerControllerList.Remove(player1);
			}
		}

		if(null != Minimap.instance)
			Minimap.instance.UnregisterPLayer(player.customProperties[NET_PLAYER_NAME].ToString());

		if (GameManager.Instance.m_GameState == GameState.GamePlay && !playerFinishedRace)
		{
			string msg = player.customProperties[NET_PLAYER_NAME] + " has left the Game";
			Messenger.Broadcast<string>("UpdateConsoleWindow", msg);
		}

		// Clamps both counters to the remaining player count, so they never exceed the number of
		// players still in the room.
		if (m_iPlayerReadyCount > PhotonNetwork.playerList.Length)
		{
			m_iPlayerReadyCount = PhotonNetwork.playerList.Length;
		}

		if (m_iLevelLoadCount > PhotonNetwork.playerList.Length)
		{
			m_iLevelLoadCount = PhotonNetwork.playerList.Length;
		}
	}

	public void RoomIsFull(PhotonPlayer player)
	{
		PhotonNetwork.CloseConnection(player);
	}

	/// <summary>
	/// Ignores duplicates, so a controller registering twice is listed once.
	/// </summary>
	public void AddNetworkedPlayerControllerToList(PlayerController player)
	{
		if(!m_PlayerControllerList.Contains(player))
			m_PlayerControllerList.Add(player);
	}

	public void ClearAllPlayers()
	{
		for(int i = 0; i < m_PlayerControllerList.Count; i++)
		{
			PlayerController player = m_PlayerControllerList[i];
			if(player != null)
			{
                player.m_Body.transform.parent = null;
                if (player.photonView != null)
                {
                    // Only master client can remove all RPC Buffered calls, else other players might not be able to load the level
                    if (PhotonNetwork.isMasterClient || player.photonView.isMine)
                    {
                        PhotonNetwork.RemoveRPCs(player.photonView);
                        PhotonNetwork.Destroy(player.gameObject);
                    }
                }
			}
		}

		// The list is emptied even for controllers this client was not allowed to destroy.
		m_PlayerControllerList.Clear();
	}
	#region Taunts

	private void ShowPreRaceTaunts()
	{
		 
		// Pre-race taunts are shown one at a time. Each call resumes from the stored index and
		// shows the next non-empty taunt, then schedules itself after the display duration.
		CancelInvoke("ShowPreRaceTaunts");
		if(m_PreRaceTountShownCount >= m_PlayerControllerList.Count)
			return;


		// Example with three players where only index 1 has a taunt: the first call shows it and
		// stores 1, then steps to 2 and reschedules. The second call finds nothing at 2, steps to
		// 3 and stops.
		for(int i = m_PreRaceTountShownCount; i < m_PlayerControllerList.Count; i++)
		{
			PlayerController player = m_PlayerControllerList[i];

			if(null != player && null != player.photonView && null != player.photonView.owner && null != player.photonView.owner.customProperties)
			{
				Hashtable props = player.photonView.owner.customProperties;
				if(!props.ContainsKey(NET_PRE_RACE_TAUNT))
					continue;
				string taunt = (props[NET_PRE_RACE_TAUNT]??string.Empty).ToString();
				if(!string.IsNullOrEmpty(taunt))
				{
					player.ShowSpeechBubble(taunt, TAUNT_DISPLAY_DURACTION);
					m_PreRaceTountShownCount = i;
					break;
				}
			}
			m_PreRaceTountShownCount = i;
		}
		
		m_PreRaceTountShownCount++;
		
		if(m_PreRaceTountShownCount < m_PlayerControllerList.Count)
			Invoke("ShowPreRaceTaunts", TAUNT_DISPLAY_DURACTION);
	}
	
	public void ShowPostRaceTaunts()
	{
		CancelInvoke("ShowPostRaceTaunts"); 
		
		// The guard means only one post-race taunt is on screen at a time; HidePostRaceTaunt
		// clears it and calls this again 0.1 s later.
		if(m_PostRaceTaunts.Count == 0 || m_CurrentlyDisplayingTaunt != null)
		{
			return;
		}
		// Entries whose bubble is gone are dropped, and j is stepped back so the item that shifts
		// into slot j is checked next.
		for(int j = 0; j < m_PostRaceTaunts.Count; j++)
		{
			m_CurrentlyDisplayingTaunt = m_PostRaceTaunts[j];
			if(null == m_CurrentlyDisplayingTaunt.m_SpeechBubble)
			{
				m_PostRaceTaunts.Remove(m_CurrentlyDisplayingTaunt);
				m_CurrentlyDisplayingTaunt = null;
				j=j-1;
			}
			else
			{
				break;
			}
		}
		
		if(null == m_CurrentlyDisplayingTaunt || null == m_CurrentlyDisplayingTaunt.m_SpeechBubble)
		{
			return;
		}
		
		m_CurrentlyDisplayingTaunt.m_SpeechBubble.active		= true;
		m_CurrentlyDisplayingTaunt.m_SpeechBubble.renderer.enabled = true;
		m_CurrentlyDisplayingTaunt.m_SpeechBubble.transform.GetChild(0).gameObject.renderer.enabled	= true;
		
		tk2dTextMesh bubbleMesh = m_CurrentlyDisplayingTaunt.m_SpeechBubble.GetComponentInChildren<tk2dTextMesh>();
		bubbleMesh.text = m_CurrentlyDisplayingTaunt.m_Taunt;
		bubbleMesh.Commit();
		
		Invoke("HidePostRaceTaunt", TAUNT_DISPLAY_DURACTION);
	}
	
	private void HidePostRaceTaunt()
	{	
		CancelInvoke("HidePostRaceTaunt");
		if(null != m_CurrentlyDisplayingTaunt.m_SpeechBubble)
		{
			m_CurrentlyDisplayingTaunt.m_SpeechBubble.SetActive(false);
		}
		
		// Removing the shown entry lets the next call move on to the following queued taunt.
		m_PostRaceTaunts.Remove(m_CurrentlyDisplayingTaunt);
		m_CurrentlyDisplayingTaunt = null;
		Invoke("ShowPostRaceTaunts", 0.1f);
	}

	public string GetCurrentMapDisplayName()
	{
		if(PhotonNetwork.room == null)
		{
			return string.Empty;
		}
		
		Hashtable roomprops = PhotonNetwork.room.customProperties;
		// A missing level property converts to 0, which is raised to level 1 here, unlike
		// GetCurrentLevelNumberFromRoom.
		int levelNumber = Convert.ToInt32(roomprops[NET_LEVEL_ID]);
		levelNumber = levelNumber > 0 ? levelNumber : 1;
		return LevelManager.GetLevelInfoByLevelNumber(levelNumber).Name;
	}

	public void SetCurrentLevelInRoomProperties(int levelNumber)
	{
		if(PhotonNetwork.room == null)
		{
			return;
		}
		
		// Writes the level number into the room's property table and pushes it to the room, so
		// later reads by any client load the same level.
		Hashtable roomprops = PhotonNetwork.room.customProperties;
		roomprops[NET_LEVEL_ID] = levelNumber;
		PhotonNetwork.room.SetCustomProperties(roomprops);
	}
	
	public int GetCurrentLevelNumberFromRoom()
	{
		if(PhotonNetwork.room == null)
		{
			// Returns 0 with no room; a room without the level property also gives 0, because
			// Convert.ToInt32 of null is 0.
			return 0;
		}
		
		Hashtable roomprops = PhotonNetwork.room.customProperties;
		int levelNumber = Convert.ToInt32(roomprops[NET_LEVEL_ID]);
		return levelNumber;
	}
	#endregion
}

/// <summary>
/// One queued post-race taunt: the text and the bubble object that shows it; entries whose bubble
/// is null are skipped and removed when they are reached.
/// </summary>
public class PostRaceTauntElements{
	public string m_PlayerName;
	public string m_Taunt;
	public GameObject m_SpeechBubble;
}
