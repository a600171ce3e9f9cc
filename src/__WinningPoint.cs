/*
 * Runs the race finish line. Each Player, Ghost or AIPlayer entering the trigger is parked on a
 * free podium slot and recorded as PodiumData in a list kept sorted by finish time, which yields
 * the ranks. In single player the list is built locally. In multiplayer the client owning a racer
 * records its finish and sends it to the others by RPC, while the master client sets a shared
 * network-time deadline. Update watches the completed count, the podium flag and that deadline to
 * reach LevelComplete, which broadcasts the stats and then loads the results or tutorial end.
 * RaceEndingCounter forces the local player over the line if they run out of time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WinningPoint : Photon.MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the most recently woken WinningPoint is the one reached through instance.
    /// </summary>
    public static WinningPoint instance;
    public Transform m_Player;
    /// <summary>
    /// Filled from the spawn and ghost-registration broadcasts; in single player, the race is
    /// complete once the finished list is as long as this list.
    /// </summary>
    public List<PlayerController> m_PlayersList = new List<PlayerController>();
    public List<GameObject> m_EffectsList;
    public float m_PositionUpdateInterval;
    public int m_PlayerRank;

    /// <summary>
    /// Kept sorted by ascending finish time, with m_iFinishedPosition renumbered from 1 after each
    /// insert.
    /// </summary>
    List<PodiumData> m_FinishedPlayerList = new List<PodiumData>();
    bool m_bFirstPositionUpdate = false;

    public List<FinishPodiumTransform> m_PodiumPositions;
    
    public Transform m_CameraFollowPoint;
    bool m_bPodiumFinished = false;
    
    public tk2dSpriteAnimator m_RibbonSprite;

    public Transform m_ForcedPlayerShiftPoint;

    bool m_FirstPlayerReached = false;
    /// <summary>
    /// Seconds left on the visible race-ending countdown; RaceEndingCounter decrements it once per
    /// call.
    /// </summary>
    int m_RaceEndCounting = 5;
    /// <summary>
    /// Counts finish reports, including those not listed because their time is under 20. A value of
    /// -1 marks a settled podium, so Update and ForceLevelComplete trigger no further completion.
    /// </summary>
    int m_iRaceCompletedCount = 0;

    bool m_bCallGameOver = false;
    bool m_bRaceFinished = false;

    /// <summary>
    /// The local racer's own entry, set only in multiplayer when the local player (or the local AI
    /// when playing as AI) crosses; it stays null otherwise.
    /// </summary>
    PodiumData m_MyPlayersPodiumData;

    bool m_bLevelCompleted = false;
    /// <summary>
    /// Photon network time at which a local player who has not finished starts the countdown; 0
    /// means no deadline is pending.
    /// </summary>
    double m_TimeToCallLevelComplete = 0;

    /// <summary>
    /// Positions beyond this x count as ahead of the finish line; it lies 200 units before the
    /// fourth podium slot.
    /// </summary>
    float m_LastPositionClaimPoint;

    #region FIREWORKS_VARIABLE
    bool m_FireworksPlaying = false;
    public AudioSource m_AudioSource;
    public List<AudioClip> m_FireworkExplodSoundList;
    public List<AudioClip> m_FireworkShootSoundList;
    /// <summary>
    /// Particle count from the previous check; a drop is taken as fireworks exploding and plays an
    /// explosion clip.
    /// </summary>
    int m_FireworkParticleCount = 0;
    #endregion
    /// <summary>
    /// Rank at the moment the local player crossed; it is later compared with the settled rank to
    /// flag mismatched results.
    /// </summary>
    int m_MyPositionWhenCrossingTheFinishLine;

    void Awake()
    {
        instance = this;        
        Messenger.AddListener<GameObject>("PlayerSpawnComplete", PlayerSpawnComplete);
        Messenger.AddListener<GameObject>("RegisterGhost", RegisterGhost);

        // The PhotonView is added at runtime and observes this component so that RPCs can go
        // through photonView; Start removes it again in single player.
        gameObject.AddComponent(typeof(PhotonView));
        PhotonView trainPV = gameObject.GetComponent(typeof(PhotonView)) as PhotonView;
        trainPV.observed = this;
        trainPV.enabled = true;
    }
	// Use this for initialization
	void Start ()
    {
        // Fireworks start hidden with emission off until a racer finishes.
        foreach (GameObject effects in m_EffectsList)
        {
            if (effects.activeInHierarchy)
            {
                effects.particleSystem.enableEmission = false;
                effects.SetActive(false);
            }
        }
        Messenger.Broadcast<GameObject>("RegisterWinningPoint", gameObject);

        if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
        {
            Destroy(GetComponent(typeof(PhotonView)));
        }

        m_TimeToCallLevelComplete = 0;
        
        CameraControl.instance.m_FinishLineCameraStopPoint = transform.position;
        CameraControl.instance.m_FinishLineCameraStopPoint.x -= 200.0f;

        // Needs at least four podium slots, because index 3 is both this reference point and
        // GetUnoccupiedPodium's fallback.
        m_LastPositionClaimPoint = m_PodiumPositions[3].m_PodiumTransform.position.x - 200.0f;
	}

    public void OnTriggerEnter(Collider incoming)
    {
        if(incoming.tag == "Player" || incoming.tag == "Ghost" || incoming.tag == "AIPlayer")
        {
            // Only the human player's crossing stops the HUD timer and fades out the music.
            if(incoming.tag == "Player")
            {
                HUDManager.Instance.StopGameTimer();
                CameraControl.instance.FadeOutMusic();
            }

            if(GameManager.Instance.m_IsPlayingTutorialMap && incoming.CompareTag("Player"))
            {
                // In the tutorial, the countdown starts five seconds after the player crosses.
                Invoke("RaceEndingCounter", 5.0f);
            }

            PlayerController playerController = incoming.GetComponent<PlayerController>();

            // A racer flagged ForcedFinishRace only gets a podium slot, fireworks if it is the
            // human player, and stopped network extrapolation; the rest of the handler is skipped.
            if (playerController.ForcedFinishRace)
            {
                FinishPodiumTransform unOccuppiedPodium = GetUnoccupiedPodium();
                unOccuppiedPodium.m_bIsOccupied = true;
                playerController.SetPodiumPosition(unOccuppiedPodium.m_PodiumTransform.position.x, unOccuppiedPodium.m_PodiumTransform.position.y, unOccuppiedPodium.m_PodiumTransform.position.z);

                if (playerController.CompareTag("Player"))
                {
                    ParticleEffect();
                }
	
                if (null != playerController.m_NetworkRigidBody)
                {
                    playerController.m_NetworkRigidBody.m_StopFinishLineExtrapolation = true;
                }
                return;
            }

            if (playerController.FinishedRace)
            {
                return;
            }

            // In single player, the finish is recorded with the current race time after the racer
            // takes the next free podium slot.
            if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
            {
                FinishPodiumTransform unOccuppiedPodium = GetUnoccupiedPodium();
                unOccuppiedPodium.m_bIsOccupied = true;
                playerController.SetPodiumPosition(unOccuppiedPodium.m_PodiumTransform.position.x, unOccuppiedPodium.m_PodiumTransform.position.y, unOccuppiedPodium.m_PodiumTransform.position.z);

                PodiumData fPlayerData = new PodiumData();
                fPlayerData.m_PlayerInfo = playerController.m_PlayerInfo;
                fPlayerData.m_fFinishedTime = GameTimer.instance.GetCurrentRaceTime();
                fPlayerData.m_sPlayerTag = incoming.tag;

                AddPlayerToSortedFinishList(fPlayerData);
            }
            else if (GameManager.Instance.m_GameMode == GameMode.Multiplayer)
            {
                FinishPodiumTransform unOccuppiedPodium = GetUnoccupiedPodium();
                unOccuppiedPodium.m_bIsOccupied = true;

                playerController.SetPodiumPosition(unOccuppiedPodium.m_PodiumTransform.position.x, unOccuppiedPodium.m_PodiumTransform.position.y, unOccuppiedPodium.m_PodiumTransform.position.z);

                // Only the client that owns this racer builds the full record, reading power-ups
                // from the local player's p1, p2 and p3 custom properties (Empty when a key is
                // absent). It then sends the view ID, actor ID and time to the other clients.
                if (playerController.photonView.isMine)
                {
                    ExitGames.Client.Photon.Hashtable customProperties = PhotonNetwork.player.customProperties;

                    PodiumData fPlayerData = new PodiumData();
                    fPlayerData.m_PlayerInfo = playerController.m_PlayerInfo;
                    fPlayerData.m_PlayerNetworkViewID = playerController.photonView.viewID;
                    fPlayerData.m_fFinishedTime = GameTimer.instance.GetPlayerTime();
                    fPlayerData.m_sPlayerTag = incoming.tag;
                    fPlayerData.m_iPhotonActorID = PhotonNetwork.player.ID;
                    fPlayerData.m_iFinishedPosition = playerController.m_iPlayerCurrentRank;
                    fPlayerData.m_PlayerController = playerController;                                           
                    fPlayerData.m_SpecialPower_01 = (PowerUpType)(customProperties["p1"] == null ? PowerUpType.Empty : (PowerUpType)customProperties["p1"]);
                    fPlayerData.m_SpecialPower_02 = (PowerUpType)(customProperties["p2"] == null ? PowerUpType.Empty : (PowerUpType)customProperties["p2"]);
                    fPlayerData.m_SpecialPower_03 = (PowerUpType)(customProperties["p3"] == null ? PowerUpType.Empty : (PowerUpType)customProperties["p3"]);
                    AddPlayerToSortedFinishList(fPlayerData);

                    // The local racer's entry becomes m_MyPlayersPodiumData, and the countdown is
                    // cancelled because the player finished on their own.
                    if (incoming.tag == "Player" || (GameManager.Instance.PlayAsAI && incoming.tag == "AIPlayer"))
                    {
                        m_MyPlayersPodiumData = fPlayerData;
                        m_MyPositionWhenCrossingTheFinishLine = fPlayerData.m_iFinishedPosition;
                        HUDManager.Instance.m_RaceEndingCounter.enabled = false;
                        CancelInvoke("RaceEndingCounter");
                    }

                    photonView.RPC("UpdatePlayerPodiumData", PhotonTargets.Others, fPlayerData.m_PlayerNetworkViewID, fPlayerData.m_iPhotonActorID, fPlayerData.m_fFinishedTime);

                    if (incoming.tag == "Player")
                    {
                        Minimap.instance.m_bStopRankUpdate = true;
                    }
                    HUDManager.Instance.UpdatePlayerRank(GetMyRankFromPodiumData());
                }
                else
                {
                    // A remote racer seen crossing locally: if its RPC has not arrived yet, it is
                    // recorded with the local race time; otherwise its stored time is overwritten
                    // with the local race time.
                    PodiumData matchFound = null;
                    PhotonView playerView = playerController.photonView;

                    foreach (PodiumData playerData in m_FinishedPlayerList)
                    {
                        if (playerData.m_PlayerNetworkViewID == playerView.viewID)
                        {
                            matchFound = playerData;
                            break;
                        }
                    }

                    if (matchFound == null)
                    {
                        UpdatePlayerPodiumData(playerView.viewID, playerView.owner.ID, GameTimer.instance.GetCurrentRaceTime());
                    }
                    else
                    {
                        matchFound.m_fFinishedTime = GameTimer.instance.GetCurrentRaceTime();
                    }
                }
            }

            // Human and AI racers are stopped at their podium and fireworks start.
            if (incoming.tag == "Player" || incoming.tag == "AIPlayer")
            {
                playerController.PlayerStop(true);
                ParticleEffect();
            }

            // The first finisher starts the end of the race. In single player outside the
            // tutorial, a countdown begins after the finish threshold plus 5 seconds. In
            // multiplayer, only the master client acts, broadcasting a deadline of now plus the
            // threshold in network time.
            if (!m_FirstPlayerReached)
            {
                if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
                {
                    if (incoming.tag == "Player" || incoming.tag == "AIPlayer" || incoming.tag == "Ghost")
                    {
                        if (!GameManager.Instance.m_IsPlayingTutorialMap)
                        {
                            Invoke("RaceEndingCounter", GameManager.Instance.m_fGameFinishTimeThreshold + 5.0f);
                            m_FirstPlayerReached = true;
                        }
                    }
                }
                else
                {
                    if (GameManager.Instance.m_GameMode == GameMode.Multiplayer && PhotonNetwork.isMasterClient)
                    {
                        m_FirstPlayerReached = true;
                        photonView.RPC("CallLevelCompleteAt", PhotonTargets.All, PhotonNetwork.time + GameManager.Instance.m_fGameFinishTimeThreshold);
                    }
                }                
            }

            // Once the finished list is as long as the racer list, the next Update completes the
            // level and the pending countdown is cancelled.
            if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer && m_FinishedPlayerList.Count == m_PlayersList.Count)
            {
                m_bPodiumFinished = true;
                CancelInvoke("RaceEndingCounter");
            }
        }
    }

    void ShowTutorialEndPopup()
    {
        CancelInvoke("ShowTutorialEndPopup");
        if (Tutorial.IsComplete)
        {
            GameEvents.LogEvent("Tutorial-Completed", new Dictionary<string, string>() { {"Pos", m_MyPositionWhenCrossingTheFinishLine.ToString() } });
            InGameTutorialMessageHandler.Instance.ShowTutorialEndPopup();
        }
        else
        {
            Tutorial.State = TutorialState.InteractiveComplete;
            GameManager.Instance.m_CurrentGamePlayLevelNumber = 0;
            SceneManager.PopSceneTo("MainMenu", false);
        }

        // For both paths, the game manager's player state is reset and each in-game player object
        // is destroyed half a second later.
        GameManager.Instance.m_LobbyPlayers.Clear();
        GameManager.Instance.m_TimeChart.Clear();
        GameManager.Instance.m_IngameHumanPlayer = null;
        foreach (PlayerController playerController in GameManager.Instance.m_InGamePlayers)
        {
            Destroy(playerController.gameObject, 0.5f);
        }
    }


    /// <summary>
    /// Records or updates another racer's finish, either from that racer's RPC or locally when a
    /// remote racer is seen crossing first. A new entry also flags the racer's controller as
    /// remotely finished. An existing entry takes the new time only if it is later than the time of
    /// the racer directly ahead; the list is not re-sorted here.
    /// </summary>
    [RPC]
    void UpdatePlayerPodiumData(int viewId, int actorID, float time)
    {
        PodiumData matchFound = null;

        foreach (PodiumData playerData in m_FinishedPlayerList)
        {
            if (playerData.m_PlayerNetworkViewID == viewId)
            {
                matchFound = playerData;

                break;
            }
        }

        // Nothing is recorded if the racer's view cannot be found locally.
        PhotonView playerView = PhotonView.Find(viewId);

        if (playerView == null || null == playerView.gameObject)
        {
            return;
        }

        GameObject player = playerView.gameObject;

        ExitGames.Client.Photon.Hashtable customProperties = playerView.owner.customProperties;

        if (matchFound == null)
        {
            PlayerController playerController = player.GetComponent<PlayerController>();
            playerController.m_bRemotePlayerFinishedRace = true;


            PodiumData fPlayerData = new PodiumData();
            fPlayerData.m_PlayerInfo = playerController.m_PlayerInfo;
            fPlayerData.m_PlayerNetworkViewID = viewId;
            fPlayerData.m_fFinishedTime = time;
            fPlayerData.m_sPlayerTag = playerController.tag;
            fPlayerData.m_iPhotonActorID = actorID;
            fPlayerData.m_PlayerController = playerController;
            fPlayerData.m_SpecialPower_01 = (PowerUpType)(customProperties["p1"] == null ? PowerUpType.Empty : (PowerUpType)customProperties["p1"]);
            fPlayerData.m_SpecialPower_02 = (PowerUpType)(customProperties["p2"] == null ? PowerUpType.Empty : (PowerUpType)customProperties["p2"]);
            fPlayerData.m_SpecialPower_03 = (PowerUpType)(customProperties["p3"] == null ? PowerUpType.Empty : (PowerUpType)customProperties["p3"]);
            AddPlayerToSortedFinishList(fPlayerData);
        }
        else
        {
            PodiumData adjacentPlayer = GetAdjacentPlayer(viewId, true);

            if (adjacentPlayer != null)
            {
                // Example: if the racer ahead finished at 61.0, a reported 62.5 replaces the
                // stored time, while a reported 60.0 keeps the stored one.
                matchFound.m_fFinishedTime = time > adjacentPlayer.m_fFinishedTime ? time : matchFound.m_fFinishedTime;
            }
            else
            {
                matchFound.m_fFinishedTime = time;
            }
        }

        // Once the local player has an entry, each update refreshes the HUD rank and flags the
        // results as mismatched if the rank now differs from the rank at crossing.
        if (m_MyPlayersPodiumData != null)
        {
            HUDManager.Instance.UpdatePlayerRank(GetMyRankFromPodiumData());
            GameManager.Instance.m_IsResultsMismatchedInLastRace = m_MyPositionWhenCrossingTheFinishLine == m_MyPlayersPodiumData.m_iFinishedPosition ? false : true;
        }

        // A master client that learns of the first finish only by RPC still starts the shared
        // deadline.
        if (!m_FirstPlayerReached && PhotonNetwork.isMasterClient)
        {
            m_FirstPlayerReached = true;
            photonView.RPC("CallLevelCompleteAt", PhotonTargets.All, PhotonNetwork.time + GameManager.Instance.m_fGameFinishTimeThreshold);
        }
    }

    /// <summary>
    /// Settles the podium by sorting on finish time. It then sets the podium flag so Update calls
    /// LevelComplete, sets the count to -1 to block further completion, clears the deadline and
    /// speeds up the finished racers.
    /// </summary>
    [RPC]
    void UpdateAllPlayerPodiumData(string data)
    {
        m_FinishedPlayerList.Sort(delegate(PodiumData p1, PodiumData p2)
        {
            return p1.m_fFinishedTime.CompareTo(p2.m_fFinishedTime);
        });

        m_bPodiumFinished = true;

        m_iRaceCompletedCount = -1;
        m_TimeToCallLevelComplete = 0;

        AdjustPlayerSpeeds();
    }

    /// <summary>
    /// Sets the podium flag so the next Update calls LevelComplete.
    /// </summary>
    void Delay()
    {
        CancelInvoke("Delay");
        m_bPodiumFinished = true;
    }

    /// <summary>
    /// Forces a racer who ran out of time over the line. In single player it builds a Player record
    /// from the profile with the given time, moves the human player to the shift point and
    /// completes the level five seconds later. In multiplayer it moves the racer found by view ID
    /// and records it through UpdatePlayerPodiumData.
    /// </summary>
    [RPC]
    void FinishRaceForPlayer(int viewID, int actorID, float time)
    {
        if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
        {
            PlayerInfo humanPlayerInfo = new PlayerInfo();
            humanPlayerInfo.m_sPlayerName = PlayerProfile.PlayerName;
            humanPlayerInfo.m_sUserName = PlayerProfile.Username;
            humanPlayerInfo.m_sCharacterName = PlayerProfile.CurrentCharacterName;
            humanPlayerInfo.m_sCharacterAtlas = PlayerProfile.CurrentCharacterAtlas;
            humanPlayerInfo.m_sCharacterColor = PlayerProfile.CurrentCharacterColor;

            PodiumData fPlayerData = new PodiumData();
            fPlayerData.m_PlayerInfo = humanPlayerInfo;
            fPlayerData.m_fFinishedTime = time;
            fPlayerData.m_sPlayerTag = "Player";

            AddPlayerToSortedFinishList(fPlayerData);

            GameManager.Instance.m_IngameHumanPlayer.MovePlayerToFinishLine(m_ForcedPlayerShiftPoint.position);

            Invoke("LevelComplete", 5.0f);

            return;
        }

        GameObject player = PhotonView.Find(viewID).gameObject;        
        
        PlayerController playerController = player.GetComponent<PlayerController>();
        playerController.MovePlayerToFinishLine(m_ForcedPlayerShiftPoint.position);

        UpdatePlayerPodiumData(viewID, actorID, time);
    }

    /// <summary>
    /// Runs on every client. A client whose own racer has not finished stores the deadline so that
    /// Update starts its countdown then. Every client also re-arms a 20-second fallback, which the
    /// master uses to force completion.
    /// </summary>
    [RPC]
    void CallLevelCompleteAt(double time)
    {
        if (m_MyPlayersPodiumData == null)
        {
            m_TimeToCallLevelComplete = time;
        }
        
        CancelInvoke("ForceLevelComplete");
        Invoke("ForceLevelComplete", 20.0f);
    }
	// Update is called once per frame
	void Update ()
    {
        // Checked in priority order: a complete count (at least the room's player count) settles
        // the podium; a settled podium completes the level; a passed deadline starts the countdown
        // for a local player who is still racing.
        if(GameManager.Instance.m_GameMode == GameMode.Multiplayer && m_iRaceCompletedCount >= PhotonNetwork.playerList.Length)
        {
            m_TimeToCallLevelComplete = 0;
            m_iRaceCompletedCount = -1;
            AdjustPlayerSpeeds();
            m_bPodiumFinished = true;
        }
        else if (m_bPodiumFinished == true)
        {
            m_bPodiumFinished = false;
            m_TimeToCallLevelComplete = 0;
            LevelComplete();
        }
        else if (GameManager.Instance.m_GameMode == GameMode.Multiplayer && m_TimeToCallLevelComplete > 0 && PhotonNetwork.time >= m_TimeToCallLevelComplete)
        {
            m_TimeToCallLevelComplete = 0;

            m_bPodiumFinished = false;
            if (m_MyPlayersPodiumData == null)
            {
                RaceEndingCounter();
            }
        }

        // While fireworks play with sound on, each active effect's particle count is compared with
        // one shared previous count, and any drop plays a random explosion clip.
        if(m_FireworksPlaying && Settings.IsSoundFxOn)
        {
            foreach (GameObject effects in m_EffectsList)
            {
                if (effects.activeInHierarchy)
                {
                    int currentParticleCount = effects.particleSystem.particleCount;

                    if (currentParticleCount < m_FireworkParticleCount)
                    {
                        m_AudioSource.PlayOneShot(m_FireworkExplodSoundList[UnityEngine.Random.Range(0, m_FireworkExplodSoundList.Count)]);
                    }

                    m_FireworkParticleCount = currentParticleCount;

                    effects.SetActive(true);
                    effects.particleSystem.enableEmission = true;
                }
            }
        }      
	}

    /// <summary>
    /// Shows every hidden firework effect and enables the explosion sounds handled in Update.
    /// </summary>
    void ParticleEffect()
    {
        foreach (GameObject effects in m_EffectsList)
        {
            if (!effects.activeInHierarchy)
            {
                effects.SetActive(true);
                effects.particleSystem.enableEmission = true;
            }
        }

        m_FireworksPlaying = true;
    }

    /// <summary>
    /// Counts down once per second: the first call shows 5, the next calls show 4 to 1, and the
    /// sixth call forces the finish. At zero the timer stops and the local player is finished, by
    /// RPC to all in multiplayer when it has no entry, otherwise locally. In single player it ends
    /// at once if the human player has already finished.
    /// </summary>
    void RaceEndingCounter()
    {
        if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
        {
            if (GameManager.Instance.m_IngameHumanPlayer.FinishedRace)
            {
                CancelInvoke("RaceEndingCounter");
                LevelComplete();
                return;
            }
        }
        

        if (m_RaceEndCounting <= 0)
        {
            CancelInvoke("RaceEndingCounter");
            HUDManager.Instance.m_RaceEndingCounter.enabled = false;
            HUDManager.Instance.StopGameTimer();

            if(GameManager.Instance.m_GameMode == GameMode.Multiplayer && m_MyPlayersPodiumData == null)
            {
                photonView.RPC("FinishRaceForPlayer", PhotonTargets.All, GameManager.Instance.m_IngameHumanPlayer.photonView.viewID, PhotonNetwork.player.ID, GameTimer.instance.GetPlayerTime());
            }
            else
            {
                FinishRaceForPlayer(0, 0, GameTimer.instance.GetCurrentRaceTime());
            }
        }
        else
        {
            Invoke("RaceEndingCounter", 1.0f);
            HUDManager.Instance.ShowRaceEndingCount(m_RaceEndCounting);
            --m_RaceEndCounting;
        }
    }

    /// <summary>
    /// Runs only once, guarded by m_bLevelCompleted, and cancels every pending Invoke on this
    /// component. Three seconds after broadcasting the stats, it shows the tutorial popup or loads
    /// the results scene.
    /// </summary>
    void LevelComplete()
    {
        if(m_bLevelCompleted == true)
        {
            return;
        }

        CancelInvoke();
        
        m_bLevelCompleted = true;

        if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
        {
            // Racers still running get the current race time; for example, with 2 finished and 2
            // running they get ranks 3 and 4, and AddPlayerToSortedFinishList then renumbers
            // everyone by time.
            int rank = m_FinishedPlayerList.Count + 1;
            foreach (PlayerController player in m_PlayersList)
            {
                if (player != null && player.FinishedRace == false)
                {
                    PodiumData fPlayerData = new PodiumData(player.m_PlayerInfo, rank, GameTimer.instance.GetCurrentRaceTime(), player.transform.tag);

                    AddPlayerToSortedFinishList(fPlayerData);
                    rank += 1;
                }
            }
        }

        Messenger.Broadcast("UpdatePlayerStats", m_FinishedPlayerList);
        CancelInvoke("ForceLevelComplete");
        Invoke(GameManager.Instance.m_IsPlayingTutorialMap ? "ShowTutorialEndPopup" : "LoadGameOverScene", 3.0f);
    }

    /// <summary>
    /// Clears the networked players in multiplayer, returns the game to menu state and switches to
    /// the winning screen.
    /// </summary>
    void LoadGameOverScene()
    {
        CancelInvoke("LoadGameOverScene");

        if(GameManager.Instance.m_GameMode == GameMode.Multiplayer && NetManager.instance != null)
        {
            NetManager.instance.ClearAllPlayers();
        }

        GameManager.Instance.m_GameState = GameState.Menu;
        SceneManager.ChangeScene("WinningScreen", true);
    }

    /// <summary>
    /// Fallback armed by CallLevelCompleteAt: if the podium is still unsettled, the master raises
    /// the count to the room size so that Update settles the podium next frame.
    /// </summary>
    void ForceLevelComplete()
    {
        CancelInvoke("ForceLevelComplete");

        if (PhotonNetwork.isMasterClient 
            && !m_bPodiumFinished
            && m_iRaceCompletedCount != -1)
        {
            m_iRaceCompletedCount = PhotonNetwork.playerList.Length;
        }
    }

    #region PLAYER_SPAWNING_NOTIFICATIONS
    /// <summary>
    /// Each spawned player becomes m_Player and joins the racer list used for the single-player
    /// completion check.
    /// </summary>
    void PlayerSpawnComplete(GameObject player)
    {
        m_Player = player.transform;

        PlayerController playerController = player.GetComponent<PlayerController>();
        m_PlayersList.Add(playerController);
    }

    void RegisterGhost(GameObject ghost)
    {
        m_PlayersList.Add(ghost.GetComponent<PlayerController>());
    }
    #endregion

    #region PODIUM_SPACE_FINISH_LINE
    /// <summary>
    /// In multiplayer, an entry matching an existing view ID or user name is dropped without being
    /// counted. A time under 20 is counted but not listed. Otherwise the list is re-sorted by time
    /// and renumbered, so times 80, 75 and 90 get positions 2, 1 and 3.
    /// </summary>
    public void AddPlayerToSortedFinishList(PodiumData playerData)
    {
        lock (m_FinishedPlayerList)
        {
            if (GameManager.Instance.m_GameMode == GameMode.Multiplayer)
            {
                foreach (PodiumData player in m_FinishedPlayerList)
                {
                    if (player.m_PlayerNetworkViewID == playerData.m_PlayerNetworkViewID || player.m_PlayerInfo.m_sUserName == playerData.m_PlayerInfo.m_sUserName)
                    {
                        return;
                    }
                }
            }

            if (playerData.m_fFinishedTime < 20.0f)
            {
                m_iRaceCompletedCount += 1;
                return;
            }

            m_FinishedPlayerList.Add(playerData);
            m_FinishedPlayerList.Sort(delegate(PodiumData p1, PodiumData p2)
            {
                return p1.m_fFinishedTime.CompareTo(p2.m_fFinishedTime);
            });

            int rank = 1;
            foreach (PodiumData player in m_FinishedPlayerList)
            {
                player.m_iFinishedPosition = rank++;
            }
            
            m_iRaceCompletedCount += 1;        
        }
    }

    /// <summary>
    /// Returns the entry just ahead of (isAbove) or just behind the given view ID in the sorted
    /// list, or null at either end or when the ID is not found.
    /// </summary>
    PodiumData GetAdjacentPlayer(int playerViewID, bool isAbove)
    {
        for(int count = 0; count < m_FinishedPlayerList.Count; count++)
        {
            PodiumData player = m_FinishedPlayerList[count];
            if(player.m_PlayerNetworkViewID == playerViewID)
            {
                if (isAbove)
                {
                    return count == 0 ? null : m_FinishedPlayerList[count - 1];
                }
                else
                {
                    return count + 1 >= m_FinishedPlayerList.Count ? null : m_FinishedPlayerList[count + 1];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// On the master, each recorded finish belonging to the leaving player is taken back off the
    /// completed count.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if (PhotonNetwork.isMasterClient && m_iRaceCompletedCount > 0)
        {
            for (int count = 0; count < m_FinishedPlayerList.Count; count++)
            {
                PodiumData podiumData = m_FinishedPlayerList[count];
                if (podiumData.m_iPhotonActorID == player.ID)
                {
                    m_iRaceCompletedCount -= 1;
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 while the local player has no podium entry.
    /// </summary>
    int GetMyRankFromPodiumData()
    {
        if (m_MyPlayersPodiumData == null)
        {
            return 0;
        }

        return m_MyPlayersPodiumData.m_iFinishedPosition;
    }
    #endregion

    /// <summary>
    /// True only beyond m_LastPositionClaimPoint; false when no podium list is assigned.
    /// </summary>
    public bool IsAheadOfFinishLine(Vector3 pos)
    {
        if(null != m_PodiumPositions)
        {
            if(pos.x > m_LastPositionClaimPoint)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first free slot in list order; once all slots are taken, later finishers share
    /// the fourth slot.
    /// </summary>
    FinishPodiumTransform GetUnoccupiedPodium()
    {
        foreach (FinishPodiumTransform podiumTransform in m_PodiumPositions)
        {
            if (!podiumTransform.m_bIsOccupied)
            {
                return podiumTransform;
            }
        }

        return m_PodiumPositions[3];
    }

    /// <summary>
    /// Raises each finished racer that can still be controlled to a minimum speed of freeze speed
    /// times (1.5 + 1/(index+1)): first place 2.5x, second 2.0x, third about 1.83x. Racers already
    /// faster are left as they are.
    /// </summary>
    void AdjustPlayerSpeeds()
    {
        for(int count = 0; count < m_FinishedPlayerList.Count; count++)
        {
            PodiumData playerData = m_FinishedPlayerList[(count)];
            if(null != playerData.m_PlayerController && playerData.m_PlayerController.canControl)
            {
                float speedMultiplier = 1.5f + (1.0f / (count + 1));
                if(playerData.m_PlayerController.movement.runSpeed < playerData.m_PlayerController.mPlayerMotor.playerFreezeSpeed * speedMultiplier)
                {
                    playerData.m_PlayerController.AssignGameSpeed(playerData.m_PlayerController.mPlayerMotor.playerFreezeSpeed * speedMultiplier);
                }
            }
        }
    }
}

/// <summary>
/// One podium slot in the inspector list; WinningPoint sets m_bIsOccupied when it assigns a racer
/// to the slot.
/// </summary>
[System.Serializable]
public class FinishPodiumTransform
{
    public string name;
    public bool m_bIsOccupied;
    public Transform m_PodiumTransform;
}
