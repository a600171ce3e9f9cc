/*
 * Turns JuneNetworking's Photon results into static events for the game and sequences room changes
 * around leaving a room. CheckAndLeaveIfInsideRoom repeatedly asks JuneNetworking to leave,
 * rechecking every half second, and once out of any room it runs CallbackAfterLeaveRoom. The
 * race-start methods first leave any current room by storing themselves as that callback, and
 * while a leave is in progress they only queue themselves, so the requested action runs once the
 * client is out. Lobby, room-joined and room-created notices are dropped while leaving so
 * listeners never react to states passed through on the way out.
 */
using System.Collections;
using System;

/// <summary>
/// This Class manages the networking connections responses
/// like Lobby, Leave Room, Create, Join, etc
/// </summary>
public class JuneNetworkingManager
{
        public const string GAME_INVITE_KEY = "GameInvite";
        /// <summary>
        /// Set to the target room name when creating a friends room or joining by invite.
        /// </summary>
        public static String RoomName = String.Empty;
        public static event Action OnJuneLobbyJoined;
        public static event Action OnJuneCreatedRoom;
        public static event Action OnJuneJoinedRoom;
        public static event Action OnJuneJoinRoomFailed;
        public static event Action<string> OnJuneDisconnected;

        /// <summary>
        /// Number of half-second rechecks made by the current leave attempt; reset when the room is
        /// left or the limit is hit.
        /// </summary>
        private static int m_LeaveRoomRetryCount = 0;

        /// <summary>
        /// While true, the race-start methods queue themselves and the lobby and room notices are
        /// not raised.
        /// </summary>
        private static bool m_IsLeavingRoom = false;
        /// <summary>
        /// Set when a room request is sent and cleared by every result callback; while true, a
        /// leave attempt keeps waiting.
        /// </summary>
        public static bool IsProcessingRoomOperation = false;
        public static bool IsJoiningInvitedGame = false;

        /// <summary>
        /// Run once the leave loop finds the client outside any room; LeaveRoom clears it so a
        /// plain leave runs nothing afterwards.
        /// </summary>
        public static System.Action CallbackAfterLeaveRoom = null;

        private static Job CheckAndLeaveRoomJob = null;

        /// <summary>
        /// Coroutine for Job.Create that waits the given seconds and then runs the callback if it
        /// is not null.
        /// </summary>
        public static IEnumerator CallAfter(float seconds, Action callback)
        {
                yield return new UnityEngine.WaitForSeconds(seconds);
                if (callback != null)
                {
                        callback();
                }
        }

        /// <summary>
        /// Leaves the room and rechecks every 0.5 s until the client is outside any room and no
        /// operation is pending, then runs CallbackAfterLeaveRoom.
        /// </summary>
        private static void CheckAndLeaveIfInsideRoom()
        {
                System.Action actTryAgainLater =
                        () =>
                        {
                                // Each recheck stops and drops the previous job before deciding
                                // again, so only one pending recheck exists.
                                if (CheckAndLeaveRoomJob != null && CheckAndLeaveRoomJob.IsRunning)
                                {
                                        CheckAndLeaveRoomJob.Kill();
                                }

                                CheckAndLeaveRoomJob = null;

                                // After 60 rechecks at 0.5 s each, about 30 seconds, the loop
                                // gives up and reports a disconnect instead of running the
                                // callback.
                                if (m_LeaveRoomRetryCount >= 60)
                                {
                                        m_LeaveRoomRetryCount = 0;
                                        m_IsLeavingRoom = false;
                                        Disconnected("Disconnected from Server!");
                                        return;
                                }

                                m_LeaveRoomRetryCount++;
                                CheckAndLeaveIfInsideRoom();
                        };

                // Still busy if in a room, connected in any detailed state other than JoinedLobby,
                // or waiting on a room operation; JuneNetworking.LeaveRoom only acts when fully
                // joined, so other states just wait for the next check.
                if (PhotonNetwork.inRoom || (PhotonNetwork.connected && PhotonNetwork.connectionStateDetailed != PeerState.JoinedLobby) || JuneNetworkingManager.IsProcessingRoomOperation == true)
                {
                        m_IsLeavingRoom = true;
                        JuneNetworking.LeaveRoom();
                        CheckAndLeaveRoomJob = Job.Create(CallAfter(.5f, actTryAgainLater));
                }
                else
                {
                        m_LeaveRoomRetryCount = 0;
                        m_IsLeavingRoom = false;;
                        if (CheckAndLeaveRoomJob != null && CheckAndLeaveRoomJob.IsRunning)
                        {
                                CheckAndLeaveRoomJob.Kill();
                        }
                        CheckAndLeaveRoomJob = null;

                        // Reaching this branch means the client is out of any room, so the
                        // counters and job are reset before the queued action runs.
                        Util.Log("[JuneNetworkingManager] Left room. Is callback null " + (CallbackAfterLeaveRoom == null));
                        if (CallbackAfterLeaveRoom != null)
                        {
                                CallbackAfterLeaveRoom();
                        }
                }
        }

        /// <summary>
        /// When the user presses START RACE, connect to the race or creates one, also rejoins other remaining players
        /// </summary>
        public static void StartFriendsRace()
        {
                // A leave in progress will call this method again once finished.
                if (m_IsLeavingRoom)
                {
                        CallbackAfterLeaveRoom = StartFriendsRace;
                        return;
                }

                CallbackAfterLeaveRoom = null;

                Util.Log("StartFriendsRace");
                if (PhotonNetwork.inRoom)
                {
                        // The master client keeps its room and goes straight to the quick-race
                        // flow; any other player leaves first and this method runs again once
                        // outside the room.
                        if (PhotonNetwork.isMasterClient)
                        {
                                JuneNetworking.PlayRandomGame();
                        }
                        else
                        {
                                // Leave the room and join again
                                CallbackAfterLeaveRoom = StartFriendsRace;
                                CheckAndLeaveIfInsideRoom();
                        }
                }
                else
                {
                        JuneNetworking.PlayRandomGame();
                }
        }

        /// <summary>
        /// When the user presses JOIN GAME it joins to the specific game, or starts an Invited race if no race specified
        /// </summary>
        public static void JoinFriendsRace()
        {
                if (m_IsLeavingRoom)
                {
                        CallbackAfterLeaveRoom = JoinFriendsRace;
                        return;
                }

                CallbackAfterLeaveRoom = null;

                Util.Log("JoinFriendsRace");
                // Connected clients outside the lobby are also taken through the leave loop, which
                // waits until they reach the lobby before joining the invite.
                if (PhotonNetwork.inRoom || (PhotonNetwork.connected && PhotonNetwork.connectionStateDetailed != PeerState.JoinedLobby))
                {
                        CallbackAfterLeaveRoom = JoinFriendsRace;
                        CheckAndLeaveIfInsideRoom();
                }
                else
                {
                        // The invite stored under GAME_INVITE_KEY supplies the region for
                        // PlayInvitedGame.
                        Request gameInvite = (Request)SceneManager.SceneAttributes[GAME_INVITE_KEY];
                        Util.Log("[JuneNetworkinManager] JoinFriendsRace: " + gameInvite.Region);
                        JuneNetworking.PlayInvitedGame(gameInvite.Region);
                }
        }

        /// <summary>
        /// When the user press START QUICK MATCH, joins to an avaible race
        /// </summary>
        public static void JoinQuickRace()
        {
                if (m_IsLeavingRoom)
                {
                        CallbackAfterLeaveRoom = JoinQuickRace;
                        return;
                }

                CallbackAfterLeaveRoom = null;

                Util.Log("JoinQuickRace");
                // Same leave-first rule as JoinFriendsRace, then the quick-race flow.
                if (PhotonNetwork.inRoom || (PhotonNetwork.connected && PhotonNetwork.connectionStateDetailed != PeerState.JoinedLobby))
                {
                        CallbackAfterLeaveRoom = JoinQuickRace;
                        CheckAndLeaveIfInsideRoom();
                }
                else
                {
                        JuneNetworking.PlayRandomGame();
                }
        }

        /// <summary>
        /// Leaves the room
        /// </summary>
        public static void LeaveRoom()
        {
                // Cleared so a plain leave does not also start a race queued by an earlier call.
                CallbackAfterLeaveRoom = null;
                CheckAndLeaveIfInsideRoom();
        }

        /// <summary>
        /// When Joined to the PhotonLobby
        /// </summary>
        public static void JoinedLobby()
        {
                Util.Log("[JuneNetworkingManager] JoinedLobby");
                // A lobby reached while leaving is not reported, so listeners do not start a race
                // during the leave.
                if (m_IsLeavingRoom)
                {
                        return;
                }

                if (OnJuneLobbyJoined != null)
                {
                        OnJuneLobbyJoined();
                }
        }

        /// <summary>
        /// When joined to a room
        /// </summary>
        public static void JoinedRoom()
        {
                Util.Log("[JuneNetworkingManager] JoinedRoom: " + RaceType.RaceTypeFullStringWithType(GameManager.Instance.m_RaceType) + " JoiningInvitedGame: " + IsJoiningInvitedGame);
                if (m_IsLeavingRoom)
                {
                        return;
                }

                // The invite flag is cleared when the join completes, before listeners run.
                IsJoiningInvitedGame = false;

                if (OnJuneJoinedRoom != null)
                {
                        OnJuneJoinedRoom();
                }
                else if (SceneManager.CurrentScene != "Lobby")
                {
                        JuneNetworking.LeaveRoom();
                }
        }

        /// <summary>
        /// when created a room
        /// </summary>
        public static void CreatedRoom()
        {
                Util.Log("[JuneNetworkingManager] CreatedRoom: " + RaceType.RaceTypeFullStringWithType(GameManager.Instance.m_RaceType) + " JoiningInvitedGame: " + IsJoiningInvitedGame);
                if (m_IsLeavingRoom)
                {
                        return;
                }

                // Same handling as JoinedRoom, for a room this client created.
                IsJoiningInvitedGame = false;

                if (OnJuneCreatedRoom != null)
                {
                        OnJuneCreatedRoom();
                }
                else if (SceneManager.CurrentScene != "Lobby")
                {
                        JuneNetworking.LeaveRoom();
                }
        }

        /// <summary>
        /// When joining to an existing room fails
        /// </summary>
        public static void JoinRoomFailed()
        {
                Request request = null;
                // The invite is read only if present, and used only for the log line.
                if (SceneManager.SceneAttributes.ContainsKey(GAME_INVITE_KEY))
                {
                        request = (Request)SceneManager.SceneAttributes[GAME_INVITE_KEY];
                }

                Util.Log("[JuneNetworkingManager] JoinRoomFailed" + (request == null ? string.Empty : request.RoomName));
                // Cleared so a later join is not treated as an invite.
                IsJoiningInvitedGame = false;
                if (OnJuneJoinRoomFailed != null)
                {
                        OnJuneJoinRoomFailed();
                }
        }

        /// <summary>
        /// When lost connection to the photon lobby, disconnected
        /// </summary>
        public static void Disconnected(string message)
        {
                Util.Log("[JuneNetworkingManager] Disconnected: " + message);
                // Also raised by the leave loop when it reaches its retry limit.
                if (OnJuneDisconnected != null)
                {
                        OnJuneDisconnected(message);
                }
        }
}
