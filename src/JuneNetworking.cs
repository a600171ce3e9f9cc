/*
 * Static entry points wrap PhotonNetwork to connect to a region, join the lobby, and create, join
 * or leave rooms. The single MonoBehaviour instance receives Photon's callbacks and forwards them
 * to JuneNetworkingManager, clearing IsProcessingRoomOperation on each result. When the client is
 * connected under a different preferred region, a Job coroutine disconnects, waits for the
 * disconnected state and reconnects to the requested region. Quick-race matchmaking keeps its
 * search state in static fields: EnterRoom seeds it, and each failed random join in
 * OnPhotonRandomJoinFailed widens the "ml" filter one step up or down until both bounds are tried,
 * then creates a room. Static methods that use Instance need Awake to have run on a scene object
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Photon;
using UnityEngine;

/// <summary>
/// A helper class of JuneNetworking..for divide the methods off needs and not needs to be seen, helper for next gen photon confusion.
/// </summary>
public class JuneNetworking : Photon.MonoBehaviour
{
        /// <summary>
        /// Values of the "O" room property: rooms created for friends races carry 0, rooms created
        /// after a failed random join carry 1, and random joins filter on 1.
        /// </summary>
        public const int CLOSED_RACE = 0;                  //invite only races
        public const int OPEN_RACE = 1;                    //anybody can join
        /// <summary>
        /// Both this and the maximum below are overwritten from NinjumpAPI.DeviceSettings at the
        /// start of every quick race, so these initial values only apply before the first one.
        /// </summary>
        private static int m_PlayerMatchmakingLevel = 1;   //default: lower level
        private static int m_MaxMatchmakingValue = 4;

        /// <summary>
        /// Next step for the matchmaking search in OnPhotonRandomJoinFailed: -1 tries the level
        /// below the lowest one searched, 1 the level above the highest.
        /// </summary>
        private const int SEARCH_BACKWARDS = -1;
        private const int SEARCH_FORWARD = 1;

        /// <summary>
        /// Set by the first Awake; later instances leave it unchanged.
        /// </summary>
        public static JuneNetworking Instance;
        public static bool IsFindingFriends = false;
        /// <summary>
        /// Set by Disconnect so RetryAndConnectToPhoton stops rescheduling itself; reset by
        /// PlayRandomGame before it restarts that loop.
        /// </summary>
        public static bool StopRetryConnecting = false;

        /// <summary>
        /// True from the start of DisconnectAndConnectToRegion until ConnectToPhotonRegion goes
        /// ahead with a connect.
        /// </summary>
        public static bool m_IsSwitchingRegion;

        /// <summary>
        /// Built only when null or empty, so later quick races keep the range computed the first
        /// time.
        /// </summary>
        private static int[] m_MatchmakingValues;
        private static int m_MinMatchmakingValue;
        private static int m_CurrentMatchmakingLevel;
        /// <summary>
        /// The levels below span the window already searched: backward is the lowest level tried,
        /// forward the highest, both starting at the player's level.
        /// </summary>
        private static int m_SearchDirection;
        private static int m_LastSearchedBackwardValue;
        private static int m_LastSearchedForwardValue;
        /// <summary>
        /// True when the last quick race's settings failed the validity check; random-join failures
        /// then create an unfiltered room instead of stepping the search.
        /// </summary>
        private static bool m_IncorrectMatchmakingCriteria = false;

        /// <summary>
        /// Raised by OnUpdatedFriendList after IsFindingFriends is cleared.
        /// </summary>
        public static event Action OnJuneFrinedsListUpdated;

        private void Awake()
        {
                if (Instance == null)
                {
                        Instance = this;
                }
        }

        private void Start()
        {
        }

        /// <summary>
        /// GUID string stored as the "ri" room property; it is not listed for the lobby, so it is
        /// only seen inside the room.
        /// </summary>
        public static string CreateUniqueRoomID()
        {
                return System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Tries to connect user to a Quick Race
        /// If needed, tries first a connection
        /// </summary>
        public static void PlayRandomGame()
        {
                // IsRegionMismatch is false while disconnected, so this branch only runs when a
                // live connection uses another preferred region; the coroutine then reconnects to
                // the best region instead of joining.
                if (IsRegionMismatch(JuneNetworkUtil.BestRegionCode))
                {
                        Job job = Job.Create(DisconnectAndConnectToRegion(JuneNetworkUtil.BestRegionCode));
                }
                else if (PhotonNetwork.connectionState == ConnectionState.Connected && PhotonNetwork.insideLobby)
                {
                        Util.Log("[JuneNetworking] Connected and inside lobby");
                        // Already in the lobby, so the lobby-joined flow is replayed directly
                        // instead of waiting for a Photon callback.
                        Instance.OnJoinedLobby();
                        // A master client still in a room with fewer than the four-player maximum
                        // reopens and relists it so random joins can find it.
                        if (PhotonNetwork.isMasterClient && PhotonNetwork.inRoom && PhotonNetwork.playerList.Length < 4)
                        {
                                PhotonNetwork.room.open = true;
                                PhotonNetwork.room.visible = true;
                        }
                }
                else
                {
                        Util.Log("[JuneNetworking] calling ConnectToPhoton");
                        // Not connected: connect, with the best region looked up first if needed.
                        // Connected but outside the lobby: clear the stop flag set by Disconnect
                        // and start the half-second retry loop.
                        if (PhotonNetwork.connectionState != ConnectionState.Connected)
                        {
                                ConnectToPhotonsBestRegion();
                        }
                        else
                        {
                                JuneNetworking.StopRetryConnecting = false;
                                Instance.RetryAndConnectToPhoton();
                        }
                }
        }

        /// <summary>
        /// Tries to connect user to an invited Game
        /// If needed, tries first a connection to the specific game regions
        /// </summary>
        public static void PlayInvitedGame(CloudRegionCode region)
        {
                // Same flow as PlayRandomGame but for the invite's region; in the last branch only
                // a client that is not connected gets a connect call.
                if (IsRegionMismatch(region))
                {
                        Job job = Job.Create(DisconnectAndConnectToRegion(region));
                }
                else if (PhotonNetwork.connectionState == ConnectionState.Connected && PhotonNetwork.insideLobby)
                {
                        Util.Log("[JuneNetworking] Connected and inside lobby");
                        Instance.OnJoinedLobby();
                        if (PhotonNetwork.isMasterClient && PhotonNetwork.inRoom && PhotonNetwork.playerList.Length < 4)
                        {
                                PhotonNetwork.room.open = true;
                                PhotonNetwork.room.visible = true;
                        }
                }
                else
                {
                        Util.Log("[JuneNetworking] calling ConnectToPhoton");
                        if (PhotonNetwork.connectionState != ConnectionState.Connected)
                        {
                                ConnectToPhotonRegion(region);
                        }
                }
        }

        /// <summary>
        /// Used to Get the best region and connect to it
        /// </summary>
        public static void ConnectToPhotonsBestRegion()
        {
                Util.Log("[JuneNetworking] ConnectToPhotonsBestRegion JuneNetworkUtil.BestRegionCode: " + JuneNetworkUtil.BestRegionCode);
                // With no best region known yet, the region list is fetched and this method is
                // passed as the callback, so it runs again once a region is chosen.
                if (JuneNetworkUtil.BestRegionCode == CloudRegionCode.none)
                {
                        Action actConnectFunction = new Action(ConnectToPhotonsBestRegion);
                        JuneNetworkUtil.GetRegionsAndFindBest(actConnectFunction);
                        return;
                }

                // Skips the connect while already connected, while a connect is under way, or when
                // no networking peer exists, so repeated calls from the retry loop start at most
                // one connect.
                if (!PhotonNetwork.connected && PhotonNetwork.connectionState != ConnectionState.Connecting && PhotonNetwork.networkingPeer != null)
                {
                        Util.Log("[JuneNetworking] calling connect");
                        PhotonNetwork.playerName = PlayerProfile.Username;
                        // Both the send rate and the serialization rate are set to 10 per second
                        // before connecting.
                        PhotonNetwork.sendRate = 10;
                        PhotonNetwork.sendRateOnSerialize = 10;
                        PhotonNetwork.PhotonServerSettings.PreferredRegion = JuneNetworkUtil.BestRegionCode;
                        // "1.2" is the game version passed to ConnectUsingSettings; Photon keeps
                        // clients with different version strings apart.
                        PhotonNetwork.ConnectUsingSettings("1.2");
                }
        }

        /// <summary>
        /// Connect to a specific region
        /// </summary>
        public static void ConnectToPhotonRegion(CloudRegionCode region)
        {
                Util.Log("[JuneNetworking] ConnectToPhotonRegion: " + region + " JuneNetworkUtil.BestRegionCode: " + JuneNetworkUtil.BestRegionCode);
                // A mismatch hands off to the coroutine, which disconnects and then calls this
                // method again; by then the state is Disconnected, IsRegionMismatch returns false
                // and execution continues below.
                if (IsRegionMismatch(region))
                {
                        Job job = Job.Create(DisconnectAndConnectToRegion(region));
                        return;
                }

                m_IsSwitchingRegion = false;

                if (!PhotonNetwork.connected && PhotonNetwork.connectionState != ConnectionState.Connecting && PhotonNetwork.networkingPeer != null)
                {
                        Util.Log("[JuneNetworking] calling ConnectToPhotonRegion: " + region);
                        PhotonNetwork.playerName = PlayerProfile.Username;
                        PhotonNetwork.sendRate = 10;
                        PhotonNetwork.sendRateOnSerialize = 10;
                        PhotonNetwork.PhotonServerSettings.PreferredRegion = region;
                        PhotonNetwork.ConnectUsingSettings("1.2");
                }
        }

        /// <summary>
        /// Coroutine run through Job.Create; it polls once per frame until Photon reports
        /// Disconnected and only then reconnects.
        /// </summary>
        private static System.Collections.IEnumerator DisconnectAndConnectToRegion(CloudRegionCode region)
        {
                m_IsSwitchingRegion = true;
                if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
                {
                        // Disconnect also sets StopRetryConnecting, which ends any running retry
                        // loop before the new connect.
                        Disconnect();
                        while (PhotonNetwork.connectionState != ConnectionState.Disconnected) yield return null;
                }

                ConnectToPhotonRegion(region);
        }

        public static bool IsRegionMismatch(CloudRegionCode region)
        {
                // Compares the region stored in PhotonServerSettings, which the connect methods
                // set, rather than the region actually reported by the peer; a disconnected client
                // never counts as mismatched.
                return (PhotonNetwork.connectionState != ConnectionState.Disconnected) && PhotonNetwork.PhotonServerSettings.PreferredRegion != region;
        }

        public static void JoinLobby()
        {
                PhotonNetwork.JoinLobby();
        }

        public static void Disconnect()
        {
                Util.Log("[JuneNetworking] Disconnect");
                // Set before disconnecting so the pending RetryAndConnectToPhoton call does not
                // reconnect.
                JuneNetworking.StopRetryConnecting = true;
                PhotonNetwork.Disconnect();
        }

        /// <summary>
        /// Join(create) a room dependeing on lobby state
        /// If lobby == QuickRace, it will create a new one or join to an existing one
        /// If lobby == FriendsRace, it will try to join first to the specified room or create a new one
        /// For now we never display the JuneLobbyState.Lobby anymore
        /// </summary>
        public static void EnterRoom(JuneLobbyState lobbyState, Request gameInvite)
        {
                Util.Log("EnterRoom: " + lobbyState);
                // Quick race: matchmaking range and level are read fresh from the device settings
                // on every call.
                if (lobbyState == JuneLobbyState.QuickRace)
                {
                        //read matchmaking settings
                        m_PlayerMatchmakingLevel = NinjumpAPI.DeviceSettings.MatchMakingLevel;
                        m_MinMatchmakingValue = NinjumpAPI.DeviceSettings.MatchMakingRangeMin;
                        m_MaxMatchmakingValue = NinjumpAPI.DeviceSettings.MatchMakingRangeMax;

                        Util.Log(string.Format("[JuneNetworking] MatchmakingEnabled: {0} PlayerLevel: {1} Min: {2} Max: {3}", Settings.IsMatchmakingEnabled, m_PlayerMatchmakingLevel, m_MinMatchmakingValue, m_MaxMatchmakingValue));

                        m_CurrentMatchmakingLevel = m_PlayerMatchmakingLevel;
                        // Criteria are valid only if matchmaking is enabled, max is greater than
                        // min and the player level lies in [min, max]; for example min 1, max 4
                        // and level 2 passes, while level 5 or max equal to min marks the criteria
                        // as incorrect.
                        if (Settings.IsMatchmakingEnabled && m_MaxMatchmakingValue > m_MinMatchmakingValue && m_MinMatchmakingValue != m_MaxMatchmakingValue && m_CurrentMatchmakingLevel >= m_MinMatchmakingValue && m_CurrentMatchmakingLevel <= m_MaxMatchmakingValue)
                        {
                                m_IncorrectMatchmakingCriteria = false;
                        }
                        else
                        {
                                m_IncorrectMatchmakingCriteria = true;
                        }

                        if (!m_IncorrectMatchmakingCriteria)
                        {
                                if (m_MatchmakingValues == null || m_MatchmakingValues.Length <= 0)
                                {
                                        // Range(min, max - min) yields max - min values from min
                                        // up, so min 1 and max 4 gives {1, 2, 3}.
                                        m_MatchmakingValues = Enumerable.Range(m_MinMatchmakingValue, (m_MaxMatchmakingValue - m_MinMatchmakingValue)).ToArray();
                                }

                                m_LastSearchedBackwardValue = m_CurrentMatchmakingLevel;
                                m_LastSearchedForwardValue = m_CurrentMatchmakingLevel;
                                // A player at or above the top of the range searches downward
                                // first; everyone else tries the next higher level first.
                                m_SearchDirection = m_CurrentMatchmakingLevel >= m_MaxMatchmakingValue ? SEARCH_BACKWARDS : SEARCH_FORWARD;

                                Util.Log("[JuneNetworking] - Joining Random room with ML: " + m_CurrentMatchmakingLevel);
                                // Filters on open races ("O" = 1) at exactly the current level; a
                                // failure arrives in OnPhotonRandomJoinFailed, which continues the
                                // search.
                                ExitGames.Client.Photon.Hashtable filterRoom = new ExitGames.Client.Photon.Hashtable() { { "O", 1 }, { "ml", m_CurrentMatchmakingLevel } };
                                // The 0 passed for expected max players means rooms of any size
                                // match.
                                PhotonNetwork.JoinRandomRoom(filterRoom, 0);
                        }
                        else
                        {
                                Util.Log("[JuneNetworking] - Matchmaking criteria is wrong");
                                ExitGames.Client.Photon.Hashtable filterRoom = new ExitGames.Client.Photon.Hashtable() { { "O", 1 } };
                                PhotonNetwork.JoinRandomRoom(filterRoom, 0);
                        }

                        // Set after the request is sent; the created, joined or failed callbacks
                        // clear it again.
                        JuneNetworkingManager.IsProcessingRoomOperation = true;
                }
                else if (gameInvite != null)
                {
                        // An invite is checked before FriendsRace, so any non-quick-race state
                        // with an invite joins the invited room by name.
                        Util.Log("[JuneNetworking] - Joining room: " + gameInvite.RoomName);
                        JuneNetworkingManager.RoomName = gameInvite.RoomName;
                        JuneNetworkingManager.IsJoiningInvitedGame = true;
                        JuneNetworkingManager.IsProcessingRoomOperation = true;
                        PhotonNetwork.JoinRoom(gameInvite.RoomName);
                }
                else if (lobbyState == JuneLobbyState.FriendsRace)
                {
                        string roomName;
                        // A room can only be created from the lobby; otherwise the retry loop
                        // reconnects first.
                        if (PhotonNetwork.insideLobby)
                        {
                                // The name combines the username with the current time as HHmmss,
                                // for example "name_lobby_142503".
                                roomName = string.Format("{0}_lobby_{1}", PlayerProfile.Username, DateTime.Now.ToString("HHmmss"));
                                JuneNetworkingManager.RoomName = roomName;

                                bool enableMatchmaking = false;
                                // Same validity rule as the quick race, evaluated directly on the
                                // device settings.
                                if (Settings.IsMatchmakingEnabled && NinjumpAPI.DeviceSettings.MatchMakingRangeMax > NinjumpAPI.DeviceSettings.MatchMakingRangeMin && NinjumpAPI.DeviceSettings.MatchMakingRangeMax != NinjumpAPI.DeviceSettings.MatchMakingRangeMin && NinjumpAPI.DeviceSettings.MatchMakingLevel >= NinjumpAPI.DeviceSettings.MatchMakingRangeMin && NinjumpAPI.DeviceSettings.MatchMakingLevel <= NinjumpAPI.DeviceSettings.MatchMakingRangeMax)
                                {
                                        enableMatchmaking = true;
                                }
                                else
                                {
                                        enableMatchmaking = false;
                                }

                                Util.Log("[JuneNetworking] - Creating private room: " + roomName);
                                // "O" = 0 marks the room as a closed race, so quick-race random
                                // joins that require "O" = 1 never land in it.
                                ExitGames.Client.Photon.Hashtable roomSettings = new ExitGames.Client.Photon.Hashtable() 
                                                                                        { { "LV", GameManager.Instance.GetRandomLevelToPlay() }, 
                                                                                          { "O", 0 }, 
                                                                                          {"ri", CreateUniqueRoomID()}, 
                                                                                          {"ba", 0} };
                                // Only the properties listed here are published to the lobby and
                                // can be used by random-join filters; "ml" is published only with
                                // valid matchmaking.
                                string[] roomPropsForLobby = null;
                                if (enableMatchmaking)
                                {
                                        roomSettings.Add("ml", NinjumpAPI.DeviceSettings.MatchMakingLevel);
                                        roomPropsForLobby = new string[] { "LV", "O", "ba", "ml" };
                                }
                                else
                                {
                                        roomPropsForLobby = new string[] { "LV", "O", "ba" };
                                }

                                JuneNetworkingManager.IsProcessingRoomOperation = true;

                                // Open and visible with the same four-player limit used when
                                // reopening rooms in PlayRandomGame.
                                PhotonNetwork.CreateRoom(roomName,   //room name
                                                         true,  //is Open?
                                                         true,  //is Visible?
                                                         4,   //4 players allowed max
                                                         roomSettings,
                                                         roomPropsForLobby
                                );

                                GameEvents.LogEvent("FriendRace-LobbyShown", new Dictionary<string, string>{{"RoomId", roomName}}, false);
                        }
                        else
                        {
                                Util.Log("[JuneNetworking] - Joining Lobby");
                                // Outside the lobby, RetryAndConnectToPhoton reconnects every half
                                // second until connected; a later call is needed to create the
                                // room.
                                Instance.RetryAndConnectToPhoton();
                        }
                }
        }


        public static void LeaveRoom()
        {
                // Only a fully joined room is left; in any other state this does nothing and
                // callers such as the manager's leave loop check again later.
                if (PhotonNetwork.connected && PhotonNetwork.inRoom && PhotonNetwork.connectionStateDetailed == PeerState.Joined)
                {
                        Util.Log("[JuneNetworking] Leaving Room");
                        // Cleared by OnLeftRoom, or by the disconnect and connection-failure
                        // callbacks.
                        JuneNetworkingManager.IsProcessingRoomOperation = true;
                        PhotonNetwork.LeaveRoom();
                }
        }

        /// <summary>
        /// Searches the Friends using the global friendlist stored in Player System
        /// </summary>
        public static void FindFriends()
        {
                // Without a friends list nothing is searched.
                if (NinjumpAPI.Friends != null)
                {
                        FindFriends(NinjumpAPI.Friends.Usernames);
                }
        }

        /// <summary>
        /// Searches the Friends using a list of friends for test purposes
        /// </summary>
        /// <param name='userNames'>
        /// The usernames to search
        /// </param>
        public static void FindFriends(string[] userNames)
        {
        }

        /// <summary>
        /// Sets the custom properties assigned to the player inside the photon room
        /// </summary>
        public static void SetMyPlayersCustomProperties()
        {
                // Short keys are used for the player's properties: profile name, character atlas
                // and colour, avatar URL, level and race count, while "sp", "p1", "p2" and "p3"
                // start at 0.
                PhotonPlayer myPlayer = PhotonNetwork.player;
                ExitGames.Client.Photon.Hashtable myCustomProperties = new ExitGames.Client.Photon.Hashtable() {
                        { "pn", PlayerProfile.PlayerName},
                        { "cr", PlayerProfile.CurrentCharacterAtlas},
                        { "cl", PlayerProfile.CurrentCharacterColor},
                        { "sp", 0},
                        { "av", PlayerProfile.AvatarPictureURL},
                        { "pl", PlayerProfile.Level},
                        { "rp", PlayerProfile.RacesTotal},
                        { "p1", 0},
                        { "p2", 0 },
                        { "p3", 0 }
                };

                myPlayer.SetCustomProperties(myCustomProperties);
                // The Photon player name is the username, while the "pn" property carries the
                // profile's player name.
                PhotonNetwork.playerName = PlayerProfile.Username;
        }



        ////
        /// Photon Detectors for different systems..
        ///


        /*Main Log Events Detection start at these events from PhotonNetwork*/
        public void OnJoinedLobby()
        {
                // Called by Photon on entering the lobby and directly by PlayRandomGame and
                // PlayInvitedGame when the lobby is already joined.
                Util.Log("[JuneNetworking] - OnJoinedLobby Connected region : " + PhotonNetwork.networkingPeer.CloudRegion);
                JuneNetworkingManager.JoinedLobby();
        }

        public void OnCreatedRoom()
        {
                Util.Log("[JuneNetworking] - OnCreatedRoom");
                // The flag is cleared before forwarding so the manager's handlers see no room
                // operation pending.
                JuneNetworkingManager.IsProcessingRoomOperation = false;
                JuneNetworkingManager.CreatedRoom();
        }

        public void OnJoinedRoom()
        {
                Util.Log("[JuneNetworking] - OnJoinedRoom");
                JuneNetworkingManager.IsProcessingRoomOperation = false;
                JuneNetworkingManager.JoinedRoom();
        }

        /// <summary>
        /// Runs when JoinRandomRoom finds no match; it either retries with the next matchmaking
        /// level or creates a room, and nothing happens outside the Lobby scene.
        /// </summary>
        private void OnPhotonRandomJoinFailed()
        {
                JuneNetworkingManager.IsProcessingRoomOperation = false;
                if (Application.loadedLevelName != "Lobby")
                {
                        Util.Log("[JNW] StopJoiningRoom");
                        return;
                }

                // The search state read here comes from the last quick race set up in EnterRoom.
                if (m_IncorrectMatchmakingCriteria == false)
                {
                        // Both bounds searched: create a room at the player's own level. Example
                        // with min 1, max 4 and level 2: the tries run 2, 3, 1, 4, then this
                        // branch creates a room with "ml" = 2.
                        if (m_LastSearchedBackwardValue <= m_MinMatchmakingValue && m_LastSearchedForwardValue >= m_MaxMatchmakingValue)
                        {
                                Util.Log("[JuneNetworking] -  OnPhotonRandomJoinFailed creating a room with ML: " + m_PlayerMatchmakingLevel);
                                ExitGames.Client.Photon.Hashtable roomSettings = new ExitGames.Client.Photon.Hashtable() 
                                                        { { "LV", GameManager.Instance.GetRandomLevelToPlay() }, 
                                                          { "O", 1 }, 
                                                          {"ri", CreateUniqueRoomID()}, 
                                                          { "ba", 0 }, 
                                                          { "ml", m_PlayerMatchmakingLevel } };
                                string[] roomPropsForLobby = new string[] { "LV", "O", "ba", "ml" };

                                JuneNetworkingManager.IsProcessingRoomOperation = true;

                                // A null name lets the Photon server assign one.
                                PhotonNetwork.CreateRoom(null,   //room name
                                             true,  //is Open?
                                             true,  //is Visible?
                                             4,   //4 players allowed max
                                             roomSettings,
                                             roomPropsForLobby
                                );
                        }
                        else
                        {
                                if (m_SearchDirection == SEARCH_FORWARD)
                                {
                                        // Forward step: try one above the highest level searched,
                                        // then turn backward if levels below remain. From level 2
                                        // with min 1: try 3, and since 2 > 1 the next step goes
                                        // backward.
                                        m_CurrentMatchmakingLevel = m_LastSearchedForwardValue + 1;
                                        m_LastSearchedForwardValue = m_CurrentMatchmakingLevel;
                                        m_SearchDirection = m_LastSearchedBackwardValue > m_MinMatchmakingValue ? SEARCH_BACKWARDS : SEARCH_FORWARD;
                                }
                                else
                                {
                                        // Backward step: try one below the lowest level searched,
                                        // then turn forward if levels above remain; once the top
                                        // is reached, the search keeps stepping down, for example
                                        // 4, 3, 2, 1 for a player at max 4.
                                        m_CurrentMatchmakingLevel = m_LastSearchedBackwardValue - 1;
                                        m_LastSearchedBackwardValue = m_CurrentMatchmakingLevel;
                                        m_SearchDirection = m_LastSearchedForwardValue < m_MaxMatchmakingValue ? SEARCH_FORWARD : SEARCH_BACKWARDS;
                                }

                                Util.Log("[JuneNetworking] OnPhotonRandomJoinFailed - Joining Random room with ML: " + m_CurrentMatchmakingLevel);
                                // Same open-race filter as EnterRoom, now at the new level.
                                ExitGames.Client.Photon.Hashtable filterRoom = new ExitGames.Client.Photon.Hashtable() { { "O", 1 }, { "ml", m_CurrentMatchmakingLevel } };

                                JuneNetworkingManager.IsProcessingRoomOperation = true;
                                PhotonNetwork.JoinRandomRoom(filterRoom, 0);
                        }
                }
                else
                {
                        // With invalid criteria no level search is made; the first failure creates
                        // an open room whose "ml" is 0.
                        Util.Log("[JuneNetworking] -  OnPhotonRandomJoinFailed creating a room without any filter ");
                        ExitGames.Client.Photon.Hashtable roomSettings = new ExitGames.Client.Photon.Hashtable()
                                                        { { "LV", GameManager.Instance.GetRandomLevelToPlay() }, 
                                                          { "O", 1 }, 
                                                          {"ri", CreateUniqueRoomID()},
                                                          { "ba", 0 }, 
                                                          { "ml", 0 } };
                        string[] roomPropsForLobby = new string[] { "LV", "O", "ba", "ml" };

                        JuneNetworkingManager.IsProcessingRoomOperation = true;
                        PhotonNetwork.CreateRoom(null,   //room name
                                     true,  //is Open?
                                     true,  //is Visible?
                                     4,   //4 players allowed max
                                     roomSettings,
                                     roomPropsForLobby
                        );
                }
        }

        private void OnPhotonJoinRoomFailed()
        {
                // Failure of a named join, such as an invite, is reported to the manager, which
                // raises OnJuneJoinRoomFailed.
                Util.Log("[JuneNetworking] -  OnPhotonJoinRoomFailed");
                JuneNetworkingManager.IsProcessingRoomOperation = false;
                JuneNetworkingManager.JoinRoomFailed();
        }

        private void OnLeftRoom()
        {
                // Clearing this lets the manager's leave loop see the room as left.
                JuneNetworkingManager.IsProcessingRoomOperation = false;
        }

        private void OnUpdatedFriendList()
        {
                Util.Log("[JuneNetworking] Friends list update from Photon");
                // Marks the friends search as finished before listeners run.
                IsFindingFriends = false;
                if (OnJuneFrinedsListUpdated != null)
                {
                        OnJuneFrinedsListUpdated();
                }
        }

        private void OnDisconnectedFromPhoton()
        {
                Util.Log("[JuneNetworking] - OnDisconnectedFromPhoton");
                // Without this, the manager's leave loop, which treats a pending room operation as
                // still inside a room, would keep retrying until its retry limit.
                JuneNetworkingManager.IsProcessingRoomOperation = false;
        }

        private void OnConnectionFail(DisconnectCause cause)
        {
                Util.Log("[JuneNetworking] - OnConnectionFail - " + cause.ToString());
                // Cleared for the same reason as on disconnect, so a lost connection does not
                // leave a room operation marked as pending.
                JuneNetworkingManager.IsProcessingRoomOperation = false;
        }

        /// <summary>
        /// Called when connected to the Master server
        /// </summary>
        private void OnConnectedToMaster()
        {
                Util.Log("[JuneNetworking] - OnConnectedToMaster");
        }

        private void OnPhotonMaxCccuReached()
        {
                Util.Log("[JuneNetworking] - OnPhotonMaxCccuReached");
        }
        /* Main OnPhotonPlayerEvent detection end*/

        /// <summary>
        /// Retries to connect to the Master server until connected
        /// </summary>
        public void RetryAndConnectToPhoton()
        {
                // Cancels any scheduled call first so repeated calls keep a single retry loop
                // running.
                CancelInvoke("RetryAndConnectToPhoton");
                // A connect is started only when the peer exists, the client is not ready and no
                // connect is already in progress.
                if (PhotonNetwork.networkingPeer != null && !PhotonNetwork.connectedAndReady && PhotonNetwork.connectionState != ConnectionState.Connecting)
                {
                        Util.Log("[JuneNetworking] RetryAndConnectToPhoton");
                        ConnectToPhotonsBestRegion();
                }

                if (!JuneNetworking.StopRetryConnecting && !PhotonNetwork.connectedAndReady)
                {
                        // Re-runs every 0.5 s until Photon is connected and ready or Disconnect
                        // sets StopRetryConnecting.
                        Invoke("RetryAndConnectToPhoton", .5f);
                }
        }

        /// <summary>
        /// Called when connects ok to photon servers
        /// </summary>
        private void OnConnectedToPhoton()
        {
                Util.Log("[JuneNetworking] OnConnectedToPhoton");
        }
}
