/*
 * Drives one racer in a networked Photon race. On the owning client it reads keyboard and touch
 * input, runs movement, stall recovery and the walk to the podium, and turns the held power into
 * RPCs. Remote copies (ghosts) only replay those RPCs, and walk themselves to the podium once
 * their race is finished. Powers flow from Update through Power and PowerUp: PowerUp picks targets
 * with the helper queries, allocates Photon view IDs and sends a Remote* RPC to PhotonTargets.All.
 * Each Remote* handler then spawns the projectile on every client under those shared IDs and
 * clears m_CurrentPower. NetManager's shared player list feeds targeting, and m_iPlayerCurrentRank
 * decides both target choice and whether the podium ends in Win or Lose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Every code path reaches photonView (isMine checks, viewID, RPC sends), so the component is
/// forced onto the object.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class NetworkedPlayerController : PlayerController
{
    /// <summary>
    /// Cached in Start; Update, Jump targeting and the helper queries read it, so they assume Start
    /// has already run.
    /// </summary>
    protected Transform m_ThisTransform;
    /// <summary>
    /// Subtracted from the player position in GetPlayersBehindMeInRange, so the backward cast
    /// starts 200 units behind the player on x.
    /// </summary>
    Vector3 m_AllowedBackwordShoot = new Vector3(200.0f,0,0);

    #region MonoBehaviour CallBacks
    void Awake()
    {
        base.Awake();
        // Keeps the player object alive across scene loads, so the same controller still exists
        // when OnMapLoad runs for a new map.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        base.Start();
        // Seeds the AI jump timer with the moment this copy starts.
        aiVariables.m_fStartJumpTime = Time.time;
        m_ThisTransform = this.transform;
    }

    void AssignFirstPower()
    {
		GameManager.Instance.AssignNewPowerToPlayer(this, true);

    }

    /// <summary>
    /// Does nothing unless NetManager exists and reports the game can start. A remote copy
    /// announces itself as a ghost and initialises its managers. The owner announces spawn
    /// completion and, if a rank is already known (above 0), shows it on the HUD.
    /// </summary>
    public override void OnMapLoad()
    {
        if(null != NetManager.instance && NetManager.instance.CanStartTheGame )
        {
            if(!photonView.isMine)
            {
                Messenger.Broadcast<GameObject>("RegisterGhost", gameObject);
                ManagerInitialized(gameObject);
            }
            else 
            {
                Messenger.Broadcast<GameObject>("PlayerSpawnComplete", gameObject);
            }
            if(photonView.isMine)
	            if(null != HUDManager.Instance && m_iPlayerCurrentRank>0)
					HUDManager.Instance.UpdatePlayerRank(m_iPlayerCurrentRank);

        }
    }
    void ShowPreRaceTaunt()
    {
    }

    /// <summary>
    /// Called when the race starts: restores speed, hands control to the player, switches to the
    /// run state and turns on the trail.
    /// </summary>
    public override void StartEngine(GameObject arg1)
    {
        // Give player the speed at which he was moving before freezing
        AssignGameSpeed(100f);
        // AssignGameSpeed(100f) followed by GetToGivenSpeed(1f) is the same pair Update uses to
        // recover from a stall.
        GetToGivenSpeed(1f);

                canControl = true;
                // player now have control on jog, jump and power
        m_bStartEngine = true;

        // `this != null` uses Unity's overloaded comparison, which is false once the object is
        // destroyed. Only the local "Player"-tagged racer gets the arrow sprite on its indicator.
        if (this != null && CompareTag("Player"))
        {
            int spriteIndex=m_PlayerIndicator.GetComponent<tk2dSprite>().GetSpriteIdByName("arrow");
            m_PlayerIndicator.GetComponent<tk2dSprite>().spriteId = spriteIndex;
        }
        mPlayerMotor.playerState = PlayerStates.Run;
        if (m_PlayerTrailEffect!=null) EnablePlayerTrail(true);
        // Only the owning client's HUD shows this racer's rank.
        if (photonView.isMine)
            HUDManager.Instance.UpdatePlayerRank(m_iPlayerCurrentRank);

        // Required until artists fix the pigs
        if(null != m_GroundHitEffect)
            m_GroundHitEffect.transform.parent = null;
    }
    /// <summary>
    /// Does nothing while canControl is false. The owner branch handles input and movement. The
    /// remote branch only runs the podium walk for a ghost whose race has finished.
    /// </summary>
    void Update()
    {
        if (canControl)
        {

            if (photonView.isMine )
            {
                // Space jumps, unless the race is finished for this player.
                if (Input.GetKeyDown (KeyCode.Space) && canControl && !m_bFinishedRace) 
                {
                    Jump(m_ThisTransform.position.x);
                }

                // Any of these modifier keys fires the held power. Power is called as a plain
                // method here, not through an RPC. The local slot is then emptied and the HUD
                // refreshed at once, without waiting for the Remote* handler.
                if(Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.LeftApple) ||
                   Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightShift))
		        {
					int powerIndex = (int)m_CurrentPower.m_PowerType;
                    this.Power(powerIndex);
		            m_CurrentPower = new Power();
                    if(CompareTag("Player"))
                    {
                        HUDManager.Instance.PowerChanged(m_CurrentPower.m_PowerType);
                    }
                }

                if (canControl && !m_bFinishedRace) 
                {
                    // Only touches that begin this frame count. The right 45% of the screen jumps
                    // and the left 45% fires the power, while the middle 10% is ignored. On a
                    // 1000-pixel-wide screen, x = 600 jumps, x = 400 fires and x = 500 does
                    // nothing.
                    for (int i = 0; i < Input.touchCount; i++) 
                    {
                        if (Input.GetTouch(i).phase == TouchPhase.Began) 
                        {
                            if (Input.GetTouch (i).position.x > Screen.width * 0.55f) 
                            {
                                Jump(m_ThisTransform.position.x);
                            }

                            if (Input.GetTouch (i).position.x < Screen.width * 0.45f) 
                            {
                                int powerIndex = (int)m_CurrentPower.m_PowerType;
                                this.Power(powerIndex);
                                m_CurrentPower = new Power();
                                if(CompareTag("Player"))
                                {
                                    HUDManager.Instance.PowerChanged(m_CurrentPower.m_PowerType);
                                }
                            }
                        }
                    }
                    // Past a stuck time of 15, the popup's "15 seconds", control is removed, the
                    // Photon room is left and a disconnect popup is shown.
                    if (movement.stuckTime>15 && null!=HUDManager.Instance)
                    {
                        canControl = false;
                        JuneNetworkingManager.LeaveRoom();
                        HUDManager.Instance.ShowDisconnectedPopup("You did not move for 15 seconds!","Disconnected");
                    }
                }
                // Normal race movement runs only after StartEngine and before the podium walk
                // starts. The podium branch below calls CalculateMovement itself.
                if (m_bStartEngine && !m_bMoveToPodium)
                {
                    CalculateMovement();
                }
                // A stall means near-zero forward velocity while pushing against a side collision,
                // outside super run. The speed is reset and m_PlayerStopped is set. On the first
                // frame that is no longer a stall, GetToGivenSpeed runs once and the flag is
                // cleared, so recovery is not re-applied every frame.
                if (movement.velocity.x < .1f && controller.collisionFlags == CollisionFlags.Sides && !m_bSuperRun)
                {
                    AssignGameSpeed(100f);
                    m_PlayerStopped = true;
                }
                else
                {
                    if (m_PlayerStopped)
                    {
                        GetToGivenSpeed(1f);
                        m_PlayerStopped = false;
                    }
                }
                // Podium walk: keep moving until x reaches the podium x. Then snap to the podium
                // at z -0.5, disable this component so Update stops, silence audio, and play Win
                // for ranks 1 to 3 or Lose for rank 4 and beyond.
                if (m_bMoveToPodium)
                {
                    CancelRetainSpeed();
                    m_ShieldObject.SetActive(false);
                    if (m_CachedTransform.position.x >= m_vPosition.x)
                    {
                        canControl = false;
                        this.m_bMoveToPodium = false;
                        this.enabled = false;
                        _AudioSourceControl.Stop();
                        
                        m_CachedTransform.position = new Vector3(m_vPosition.x, m_vPosition.y, -.5f);
                        if (m_iPlayerCurrentRank < 4)
                        {
                            Win();
                        }
                        else
                        {
                            Lose();
                        }
                    }
                    else
                    {
                        CalculateMovement();
                    }
                }
            }
            else if (FinishedRace && m_bMoveToPodium) // Remote player controlled
            {
                // The network rigidbody component is switched off before this ghost moves itself
                // toward the podium. From here the walk follows the same rules as the owner's
                // podium branch.
                m_NetworkRigidBody.enabled = false;
                CancelRetainSpeed();
                m_ShieldObject.SetActive(false);
                if (m_CachedTransform.position.x >= m_vPosition.x)
                {
                    canControl = false;
                    this.m_bMoveToPodium = false;
                    this.enabled = false;
                    _AudioSourceControl.Stop();
                    
                    m_CachedTransform.position = new Vector3(m_vPosition.x, m_vPosition.y, -.5f);
                    if (m_iPlayerCurrentRank < 4)
                    {
                        Win();
                    }
                    else
                    {
                        Lose();
                    }
                }
                else
                {
                    CalculateMovement();
                }
            }
        }
    }

    #endregion
    //-------------------------------------------------------------------------
    // Public Methods
    public void SetPlayer(int spawnPointIndex)
    {
        gameObject.layer = LayerMask.NameToLayer("Player");
        gameObject.tag = "Player";
        m_PlayerIndicator.SetActive(true);
        m_iPlayerCurrentRank = spawnPointIndex + 1;
    }

    #region RPC Calls
    /// <summary>
    /// Plays the end-of-race animation chosen by the sender.
    /// </summary>
    [RPC]
    void PlayGameOverAnimation(bool didWin)
    {
        if(didWin)
        {
            Win();
        }
        else
        {
            Lose();
        }
    }
    /// <summary>
    /// Every copy stores the new rank. Only the owner's HUD shows it, and only before this player
    /// finishes, so a finished player's HUD rank is no longer changed.
    /// </summary>
    [RPC]
    void SetPlayerRank(int rank)
    {
        m_iPlayerCurrentRank = rank;
        if(photonView.isMine && false == FinishedRace)
            HUDManager.Instance.UpdatePlayerRank(rank);
    }

    [RPC]
    void SetPlayerDetails(string playerName, string characterName, string characterColor, int spawnPointIndex)
    {
    }

    /// <summary>
    /// Ignored when inputs are disabled. Only the owner acts, and only with fewer than two jumps
    /// used and direction not reversed, which caps a run at a double jump. xPos is not read.
    /// Clearing lastTime and stamping lastButtonTime is the jump request the movement code picks
    /// up.
    /// </summary>
    [RPC]
    void Jump(float xPos)
    {
        if (m_DisableUserInputs)
        {
            return;
        }
        if(photonView.isMine && jump.jumpCount < 2 && false == m_bDirectionReversed)
        {
            if (jump.doubleJump && jump.jumpCount < 2)
            {
                jump.lastTime = 0;
            }
            jump.lastButtonTime = Time.time;

            HUDManager.Instance.JumpButtonClicked(jump.jumpCount);
        }
    }

    /// <summary>
    /// Empty RPC body: receiving it changes nothing on any client.
    /// </summary>
    [RPC]
    void JumperJump(float xPos, float jumpHeight, float xDir, float yDir, float zDir)
    {
    }

    /// <summary>
    /// Stores the power by its integer enum value, which is how it travels over RPC. Only the local
    /// "Player" updates the HUD icon.
    /// </summary>
    [RPC]
    public void AssignPowerToPlayer(int power)
    {
        m_CurrentPower.m_PowerType = (PowerUpType)power;
        if(CompareTag("Player"))
        {
            HUDManager.Instance.PowerChanged(m_CurrentPower.m_PowerType);
        }
    }
    #endregion

    #region Photon Callbacks
    /// <summary>
    /// Runs on every client when this player is network-instantiated. The object is first moved to
    /// y = -500. It then registers as a ghost or as the local spawn, and builds PlayerInfo from the
    /// sender's custom properties.
    /// </summary>
    void OnPhotonInstantiate(PhotonMessageInfo info)
    {
		Vector3 position = transform.position;
		position.y=-500;
		transform.position=position;
        if(false == photonView.isMine)
        {
            GameManager.Instance.RegisterGhost(gameObject);
        }
        else
        {
            GameManager.Instance.PlayerSpawnComplete(gameObject);
        }

        // Keys "pn", "cr", "cl" and "sp" are read without a null check, so they must be present.
        // Only "av" is treated as optional and falls back to an empty string.
        ExitGames.Client.Photon.Hashtable Property = info.sender.customProperties;

        string sPlayerName = Property["pn"].ToString();
        string sCharacterAtlas = Property["cr"].ToString();
        string sCharacterColor = Property["cl"].ToString();	
        // The character's display name is looked up from its atlas, so "cr" must name an atlas
        // CharacterManager knows.
        string sCharacterName = CharacterManager.GetCharacterByAtlas(sCharacterAtlas).Name;
        string sAvatarURL = string.Empty;
		if(null != Property["av"])
			sAvatarURL = Property["av"].ToString();

        // "sp" holds the spawn index. As in SetPlayer, rank = index + 1.
        m_iPlayerCurrentRank = (Convert.ToInt32(Property["sp"]))+ 1;

        PlayerInfo sPlayerInfo = new PlayerInfo();
        sPlayerInfo.m_sUserName = sPlayerName;
        sPlayerInfo.m_sPlayerName = sPlayerName;
        sPlayerInfo.m_sCharacterName = sCharacterName;
        sPlayerInfo.m_sCharacterAtlas = sCharacterAtlas;
        sPlayerInfo.m_sCharacterColor = sCharacterColor;
        sPlayerInfo.m_AvatarURL = sAvatarURL;

        GameManager.Instance.SetPlayerInstance(sPlayerInfo, gameObject);
        // Adding this controller to NetManager's list makes it visible to the targeting helpers.
        // NotifyPlayerReady is keyed by the sending player's ID.
        if(null != NetManager.instance)
        {
            NetManager.instance.AddNetworkedPlayerControllerToList(this);
            NetManager.instance.NotifyPlayerReady(info.sender.ID);
        }
    }
    #endregion

    #region Helper Method
    /// <summary>
    /// Gets the a player ahead of me.
    /// </summary>
    /// <returns> PhotonView Id </returns>
    int GetAPlayerAheadOfMe(Vector3 pos, int range)
    {
        int playerLayer = LayerMask.NameToLayer("Ghost");
        int layerMask = 1 << playerLayer;

        RaycastHit hit;
        
        // Offset from mid of box to account for varied character heights
        float offset = controller.height * 0.5f;

        // Center of bottom sphere of capsule
        Vector3 capsuleBottom = pos + Vector3.down * offset;

        // Center of top sphere of capsule
        Vector3 capsuleTop = pos + Vector3.up * offset;
        Physics.CapsuleCast(capsuleBottom, capsuleTop, controller.radius, Vector3.right , out hit, range, layerMask);

        //Check if they are dynamic
        int playerPhotonViewId = -1;
        if (hit.collider != null)
        {
            PhotonView photonView = hit.collider.GetComponent<PhotonView>();
            if (photonView != null)
            {
                playerPhotonViewId = photonView.viewID;    
            }
        }
        return playerPhotonViewId;
    }

    /// <summary>
    /// Finds the nearest unfinished remote racer strictly ahead on x and returns its view ID, or 0
    /// if none. A minDist of 0 means "unset", which works because only distances above 0 are
    /// considered. Example: with me at x 100 and others at 400 and 250, the distances are 300 and
    /// 150, so the racer at 250 wins.
    /// </summary>
    int GetFirstPlayerAheadOfMe()
    {
        int playerId = 0;
        float minDist = 0;
        if(null != NetManager.instance)
        {
            for (int i = 0; i < NetManager.instance.m_PlayerControllerList.Count; i++)
            {
                // Skips null entries, entries without a PhotonView, this client's own racer and
                // racers that have finished.
                if (null == NetManager.instance.m_PlayerControllerList[i] || 
                    null == NetManager.instance.m_PlayerControllerList[i].photonView ||
                    NetManager.instance.m_PlayerControllerList[i].photonView.isMine ||
                    NetManager.instance.m_PlayerControllerList[i].FinishedRace)
                {
                    continue;
                }
                float dist = ( NetManager.instance.m_PlayerControllerList[i].transform.position.x 
                              - m_ThisTransform.position.x);
                if(dist > 0)
                {
                    if(minDist == 0 || dist < minDist)
                    {
                        minDist = dist;
                        playerId = (NetManager.instance.m_PlayerControllerList[i].photonView.viewID);
                    }
                }
            }
        }
        return playerId;
    }

    /// <summary>
    /// Sweeps a tall capsule toward -x on the "Ghost" layer. It starts 200 units behind the player,
    /// and its spheres run from 3 controller heights below the centre to 7 above it. The result
    /// always has three slots. A hit without a PhotonView, or a slot with no hit, leaves 0 in its
    /// slot.
    /// </summary>
    int[] GetPlayersBehindMeInRange(int range)
    {
        int playerLayer = LayerMask.NameToLayer("Ghost");
        int layerMask = 1 << playerLayer;

        // Center of bottom sphere of capsule
        Vector3 capsuleBottom = (m_ThisTransform.position - m_AllowedBackwordShoot) + controller.center + Vector3.up * -controller.height * 3;

        // Center of top sphere of capsule
        Vector3 capsuleTop = capsuleBottom + Vector3.up * controller.height * 10;

        RaycastHit[] hits = Physics.CapsuleCastAll(capsuleBottom, 
                                                   capsuleTop, 
                                                   controller.radius, 
                                                   Vector3.left , 
                                                   range, 
                                                   layerMask);

        int[] playerPhotonViewId= new int[3] ;
        for(int i=0; i<hits.Length; i++)
        {
            RaycastHit hit = hits[i];
            PhotonView photonView = hit.collider.GetComponent<PhotonView>();
            if (photonView != null)
            {
                playerPhotonViewId[i] = photonView.viewID;
            }
        }

        return playerPhotonViewId;
    }

    /// <summary>
    /// Gets all players ahead of me.
    /// </summary>
    /// <returns>List of photonview Ids</returns>
    List<int> GetAllPlayerIdsAheadOfMe()
    {
        List<int> playerIdList = new List<int>();
        if(null != NetManager.instance)
        {
            for (int i = 0; i < NetManager.instance.m_PlayerControllerList.Count; i++)
            {
                if (null == NetManager.instance.m_PlayerControllerList[i])
                {
                    continue;
                }
                if (NetManager.instance.m_PlayerControllerList[i].m_iPlayerCurrentRank < m_iPlayerCurrentRank)
                {
                    playerIdList.Add(NetManager.instance.m_PlayerControllerList[i].photonView.viewID);
                }
            }
        }
        return playerIdList;
    }
    /// <summary>
    /// Collects the view IDs of every other racer with a rank number equal to or lower than mine.
    /// Racers behind me are added only if they are within 3000 units. Example: at rank 3, racers at
    /// ranks 1 and 2 are always in. A rank 4 racer 2500 away is in, and one 3500 away is out. Self
    /// is excluded by view ID.
    /// </summary>
    List<int> GetAllNearByPlayerIds()
    {
        List<int> players = new List<int>();
        if(null != NetManager.instance)
        {
            for (int i = 0; i < NetManager.instance.m_PlayerControllerList.Count; i++)
            {
                if (null == NetManager.instance.m_PlayerControllerList[i] || 
					photonView.viewID == NetManager.instance.m_PlayerControllerList[i].photonView.viewID)
                {
                    continue;
                }
                if (NetManager.instance.m_PlayerControllerList[i].m_iPlayerCurrentRank <= m_iPlayerCurrentRank)
                {
                    players.Add(NetManager.instance.m_PlayerControllerList[i].photonView.viewID);
                }
                else
                {
                    PlayerController opponent = NetManager.instance.m_PlayerControllerList[i];
                    float dist = Vector3.Distance(m_ThisTransform.position, opponent.transform.position);
                    if(Mathf.Abs(dist) < 3000)
                    {
                        players.Add(opponent.photonView.viewID);
                    }
                }
            }
        }
        return players;
    }

    /// <summary>
    /// Picks one ID using a roll of 0 to 9 (the int Range excludes its max). Two candidates split
    /// 50/50 (rolls 0–4 and 5–9). Three split 40/30/30 (rolls 0–3, 4–6, 7–9). Four or more always
    /// take the first. A null or empty list returns 0, which the rocket code treats as no target.
    /// </summary>
    int SelectTarget(List<int> allPlayers)
    {
        if(null == allPlayers || allPlayers.Count == 0)
        {
            return 0;
        }
        int random100 = UnityEngine.Random.Range(0, 10);
        int target = 0;

        switch(allPlayers.Count)
        {
            case 1:
                target = allPlayers[0];
                break;
            case 2:
                if(random100 < 5)
                {
                    target = allPlayers[0];
                }
                else 
                {
                    target = allPlayers[1];
                }
                break;
            case 3:
                if(random100 <= 3)
                {
                    target = allPlayers[0];
                }
                else if (random100 > 3 & random100 < 7)
                {
                    target = allPlayers[1];
                }
                else
                {
                    target = allPlayers[2];
                }
                break;
            default:
                target = allPlayers[0];
                break;
                
        }
        return target;
    }
#endregion

    #region  Power Methods
    //-------------------------------------------------------------------------
    // Player Control Methods
    /// <summary>
    /// Uses the current power.
    /// </summary>
    public override void PowerUp()
    {
        //IF there is no power then return
        if(m_CurrentPower == null || m_CurrentPower.m_PowerType == PowerUpType.Coin)
        {
            return;
        }
        //Temporary variable to hold the current power type for stats tracking
        PowerUpType currentPowerType = m_CurrentPower.m_PowerType;

        // Close bulb if open
        if(CompareTag("Player"))
        {
            HUDManager.Instance.PlayPowerTapAnim();
        }
        if (m_CurrentPower.m_PowerType == PowerUpType.SuperRun)
        {
            // Example: initial speed 10 with factor 2 gives 20. The special version raises that to
            // 30 but lasts half as long.
            float miSuprRunSpeed = (mPlayerMotor.playerInitialSpeed * m_PlayerAttributes.m_fSuperRunFactor);
            float miSuprtRunTime = m_PlayerAttributes.m_fSuperRunTime;
            
            if(SpecialSuperRun)
            {
                miSuprRunSpeed *=1.5f;
                miSuprtRunTime /=2;
            }

            photonView.RPC("RemoteSuperRun", PhotonTargets.All, miSuprRunSpeed, miSuprtRunTime);
        }
        if (m_CurrentPower.m_PowerType == PowerUpType.Egg)
        {
            // Looks 3000 units ahead at body height. The special version also looks one controller
            // height higher, matching the second egg that RemoteUseSpecialEgg spawns 180 units up.
            int playerId = GetAPlayerAheadOfMe(m_ThisTransform.position, 3000);

            if(SpecialShuriken)
            {
                int playerId1 = GetAPlayerAheadOfMe(m_ThisTransform.position + (Vector3.up *controller.height), 3000);
                int eggViewIdA = PhotonNetwork.AllocateViewID();
                int eggViewIdB = PhotonNetwork.AllocateViewID();
                photonView.RPC("RemoteUseSpecialEgg",PhotonTargets.All, eggViewIdA, eggViewIdB, playerId, playerId1);
            }
            else 
            {
                int eggViewId = PhotonNetwork.AllocateViewID();
                photonView.RPC("RemoteUseEgg", PhotonTargets.All, eggViewId, playerId);
            }
        }
        if (m_CurrentPower.m_PowerType == PowerUpType.HomingRocket)
        {
            if(SpecialRocket)
            {

                int selectedPlayerIDA = 0;
                // The special rocket fires twice. The first target is picked from racers ahead
                // plus nearby racers behind.
                List<int> players = GetAllNearByPlayerIds();
                //Select one player out of the three closest
                selectedPlayerIDA = SelectTarget(players);

                //Fire first rocket
                int rocketViewIdA = PhotonNetwork.AllocateViewID();
                photonView.RPC("RemoteUseRocket", PhotonTargets.All, rocketViewIdA, selectedPlayerIDA);

                //Eliminate the player just selected
                players.Remove(selectedPlayerIDA);
                if(m_iPlayerCurrentRank == 1)
                {
                    selectedPlayerIDA = 0;
                }
                else
                {
                    selectedPlayerIDA = SelectTarget(players);
                }
                int rocketViewIdB = PhotonNetwork.AllocateViewID();
                photonView.RPC("RemoteUseRocket", PhotonTargets.All, rocketViewIdB, selectedPlayerIDA);

            }
            else 
            {
                // The plain rocket homes on the nearest remote racer ahead, or flies untargeted
                // when that is 0.
                int playerId = GetFirstPlayerAheadOfMe();
                int rocketViewId = PhotonNetwork.AllocateViewID();
                photonView.RPC("RemoteUseRocket", PhotonTargets.All, rocketViewId, playerId);
            }
        }
        if (m_CurrentPower.m_PowerType == PowerUpType.PortalGun)
        {
            // Up to three racers behind are sent along with the portal as its invisible-player
            // IDs. Empty slots are sent as 0.
            int[] playerIdBehind = GetPlayersBehindMeInRange(2000);
            if(SpecialPortal)
            {
                int portalViewIdA = PhotonNetwork.AllocateViewID();
                int portalViewIdB = PhotonNetwork.AllocateViewID();
                photonView.RPC("RemoteUseSpecialPortal", PhotonTargets.All, portalViewIdA, portalViewIdB, m_ThisTransform.position.x, 
                               m_ThisTransform.position.y, playerIdBehind[0],playerIdBehind[1],playerIdBehind[2]);
            }
            else 
            {
                int portalViewId = PhotonNetwork.AllocateViewID();
                photonView.RPC("RemoteUsePortal", PhotonTargets.All, portalViewId, m_ThisTransform.position.x, 
                               m_ThisTransform.position.y, playerIdBehind[0],playerIdBehind[1],playerIdBehind[2]);
            }
        }
        if (m_CurrentPower.m_PowerType == PowerUpType.Shield)
        {
            // The normal shield absorbs one hit for the full shield time. The special shield
            // absorbs two hits for half the time.
            int hitsToProtect = 1;
            float shieldProtectionTime = m_PlayerAttributes.m_fShieldTime;
            if(SpecialShield)
            {
                hitsToProtect ++;
                shieldProtectionTime/=2;
            }
            photonView.RPC("RemoteActivateShield",PhotonTargets.All, hitsToProtect, shieldProtectionTime);
        }
        if (m_CurrentPower.m_PowerType == PowerUpType.Trap)
        {
            int trapViewId = PhotonNetwork.AllocateViewID();
            if(SpecialPunchBox)
            {
                photonView.RPC("RemoteUseSpecialTrap", PhotonTargets.All, trapViewId);
            }
            else 
            {
                photonView.RPC("RemoteUseTrap", PhotonTargets.All, trapViewId);
            }
        }
        if(m_CurrentPower.m_PowerType == PowerUpType.TimeFreeze)
        {
            // Sends this player's own view ID as the sender of the time freeze.
            photonView.RPC("RemoteUseLock", PhotonTargets.All, photonView.viewID);
        }
        // Stats use the type captured before the RPCs, since the Remote* handlers replace
        // m_CurrentPower.
        m_EventTracker.PowerUsed(currentPowerType);
        if(CompareTag("Player"))
        {
            HUDManager.Instance.PowerChanged(m_CurrentPower.m_PowerType);
        }
    }
    #endregion
    //--------------------------------------------------------------------------
    // Helper Methods
	public override void Fattify()
	{
		if (m_PlayerAttributes == null)
			return;
        CameraControl.instance.PlaySoundEffect(m_EggHit);
		if(CompareTag("Ghost"))
		{
            if(null != m_NetworkRigidBody)
			    m_NetworkRigidBody.SimulateAnimation(PlayerStates.ShurikenHit,m_PlayerAttributes.m_fFreezeTime);
		}
		else
		{
			CancelRetainSpeed();
			m_fFreezeSaveTime = Time.time;
	
			m_bFreeze = true;
			m_fFreezeTime = m_PlayerAttributes.m_fFreezeTime;
			m_SpeedTrailRenderer.enabled = false;
			m_SuperSpeedTrailRenderer.enabled = false;
	        AssignGameSpeed(mPlayerMotor.playerFreezeSpeed);
			if(m_bSuperRun)
				m_bSuperRun=false;
	        mPlayerMotor.playerState = PlayerStates.Freeze;
			Invoke("DeactivateFattify",m_PlayerAttributes.m_fFreezeTime);
		}
	}
    /// <summary>
    /// Only the owner assigns powers. It applies the power locally, then sends it to the other
    /// clients, so every copy holds the same power. Stats are counted only on the owner, under this
    /// player's user name.
    /// </summary>
    public override void AssignNewPower(Power power)
	{
		if(photonView.isMine)
		{
			int powerIndex = (int)power.m_PowerType;
			AssignPowerToPlayer(powerIndex);
			photonView.RPC("AssignPowerToPlayer",PhotonTargets.Others,powerIndex);

			// GameStats calculation
			//---------------------------

			GameStats playerStat = GameManager.Instance.m_GameStats[m_PlayerInfo.m_sUserName];
			// Every collected power raises the total. Per-type counters exist only for the six
			// types listed, so a homing rocket or a coin raises just the total.
			playerStat.total_powers_collected ++;

			switch (power.m_PowerType) {
			case PowerUpType.Egg:
				playerStat.egg_collected++;
				break;

			case PowerUpType.PortalGun:
				playerStat.portal_collected++;
				break;
			
			case PowerUpType.Shield:
				playerStat.shield_collected++;
				break;
			
			case PowerUpType.SuperRun:
				playerStat.speedrun_collected++;
				break;
			
			case PowerUpType.TimeFreeze:
				playerStat.time_freeze_collected++;
				break;
			
			case PowerUpType.Trap:
				playerStat.punchbox_collected++;
				break;
			
			default:
				break;
			}

			// game stats calculation End
			//--------------------------
		}
    }

    /// <summary>
    /// Only the owner applies the jumper's jump. The return value tells the caller whether it was
    /// applied on this copy.
    /// </summary>
    public override bool ApplyJumperJump(float jumpHeight, Vector3 direction)
    {
        if(photonView.isMine)
        {
            base.ApplyJumperJump(jumpHeight, direction);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The same jump request as the Jump RPC, with none of its input, ownership or jump-count
    /// checks.
    /// </summary>
    void AIJump()
	{
		if ((jump.doubleJump && jump.jumpCount < 2))
		{
            jump.lastTime = 0;			
		}
        jump.lastButtonTime = Time.time;
	}
    #region RPC Methods
    [RPC]
    public void ShowMessage(string message)
    {
        ShowSpeechBubble(message);
    }

    /// <summary>
    /// Reached from Update and as an RPC. It sets the power from its integer value and fires it
    /// through PowerUp, unless inputs are disabled.
    /// </summary>
    [RPC]
	public void Power(int power)
	{
        if (m_DisableUserInputs)
        {
            return;
        }
		m_CurrentPower.m_PowerType = (PowerUpType)power;
        PowerUp();
	}

	[RPC]

	public void RemoteUseEgg(int eggViewId, int targetPlayerID)
	{
        // Like every Remote* handler here, it is ignored until CameraControl reports the race has
        // started.
        if(null == CameraControl.instance || false == CameraControl.instance.m_RaceStarted)
        {
            return;
        }
        // Eggs fly at three times the attribute egg speed and self-destruct after 4 seconds.
        CreateEgg(eggViewId, m_BulletSpawnPoint.position, m_PlayerAttributes.m_EggSpeed * 3, 4, targetPlayerID);
        m_CurrentPower = new Power();
		
        if (Settings.IsSoundFxOn)
        {
            _AudioSourceControl.PlayOneShot(m_EggThrow);
        }
	}    
	
    [RPC]
    public void RemoteUseSpecialEgg(int eggViewId1, int eggViewId2, int firstTarget, int secondTarget)
    {
        if(null == CameraControl.instance || false == CameraControl.instance.m_RaceStarted)
        {
            return;
        }
        Vector3 eggSpawnPos = m_BulletSpawnPoint.position;

        CreateEgg(eggViewId1, eggSpawnPos, m_PlayerAttributes.m_EggSpeed * 3, 4,firstTarget);
        // The second egg spawns 180 units above the first. Both share speed and lifetime.
        eggSpawnPos.y+=180;
        CreateEgg(eggViewId2, eggSpawnPos, m_PlayerAttributes.m_EggSpeed * 3, 4,secondTarget);

        m_CurrentPower = new Power();
        
        if (Settings.IsSoundFxOn)
        {
            _AudioSourceControl.PlayOneShot(m_EggThrow);
        }
    }
    /// <summary>
    /// Spawns a freeze projectile under the shared view ID and ignores collision with its thrower.
    /// With a positive target ID that resolves to a live PhotonView, it aims at the target from the
    /// thrower's position. Otherwise it flies straight along +x, which covers both 0 and -1 from
    /// the target searches. The local player's own shots are labelled "You".
    /// </summary>
    void CreateEgg(int eggViewId, Vector3 position, float speed, float timeout, int targetViewId)
    {
        GameObject bullet = Instantiate(m_FreezeBulletPrefab, position, m_BulletSpawnPoint.rotation) as GameObject;
        bullet.GetComponent<PhotonView>().viewID = eggViewId;
        Physics.IgnoreCollision(bullet.collider, this.gameObject.collider);
        BulletBase bulletBase = bullet.GetComponent<BulletBase>();
        bulletBase.m_PowerType = PowerUpType.Egg;

        if(targetViewId >0)
        {            
            PhotonView target = PhotonView.Find(targetViewId);
            if(null!=target && null!=target.gameObject)
            {
                bulletBase.m_Target = target.gameObject;
                bulletBase.m_vDirection = (bulletBase.m_Target.transform.position - m_CachedTransform.position).normalized;
            }
            else
            {
                bulletBase.m_vDirection = Vector3.right;
            }
        }
        else
        {
            bulletBase.m_vDirection = Vector3.right;
        }
        if(CompareTag("Player"))
        {
            bulletBase.PlayerName = "You";
        }
        else
        {
            bulletBase.PlayerName = m_PlayerInfo.m_sPlayerName;
        }
        
        bulletBase.m_fMoveSpeed = speed;
        bulletBase.m_PlayerFiredThisPower = this;
        bulletBase.m_fDestroyTime = timeout;
        
        bulletBase.m_bCanHit = true;

        // Destroying after the same timeout stored in m_fDestroyTime bounds the egg's life even if
        // it never hits.
        Destroy(bulletBase.gameObject, timeout);
  
    }

    [RPC]
    public void RemoteUseRocket(int eggViewId,  int targetViewId)
    {
        if(null == CameraControl.instance || false == CameraControl.instance.m_RaceStarted)
        {
            return;
        }
        GameObject bullet = Instantiate(m_RocketPrefab, m_BulletSpawnPoint.position, m_BulletSpawnPoint.rotation) as GameObject;
        bullet.GetComponent<PhotonView>().viewID = eggViewId;
        // Collision with the firer is ignored unless the rocket targets the firer's own view ID,
        // in which case it can still hit them.
        if(targetViewId != photonView.viewID)
        {
            Physics.IgnoreCollision(bullet.collider, this.gameObject.collider);
        }
        BulletBase bulletBase = bullet.GetComponent<BulletBase>();
        bulletBase.m_PowerType = PowerUpType.HomingRocket;

        // A resolved target gets homing and a 5-second life. Without one, the rocket follows the
        // firer's current movement direction.
        if(targetViewId > 0)
        {            
            PhotonView target = PhotonView.Find(targetViewId);
            if(null!=target && null!=target.gameObject)
            {
                bulletBase.m_Target = target.gameObject;
                bulletBase.m_vDirection = (bulletBase.m_Target.transform.position - m_CachedTransform.position).normalized;
                bulletBase.m_fDestroyTime = 5;
            }
            else
            {
                bulletBase.m_vDirection = movement.direction;
            }
        }
        else
        {
            bulletBase.m_vDirection = movement.direction;
        }

        if(CompareTag("Player"))
        {
            bulletBase.PlayerName = "You";
        }
        else
        {
            bulletBase.PlayerName = m_PlayerInfo.m_sPlayerName;
        }

        bulletBase.m_fMoveSpeed = m_PlayerAttributes.m_EggSpeed;
        bulletBase.m_InAirSpeed = GetRocketInAirSpeed();

        bulletBase.m_PlayerFiredThisPower = this;

        float distanceFromTarget = 0;
        if(null!=bulletBase.m_Target)
        {
            distanceFromTarget =Mathf.Abs(Vector3.Distance(bulletBase.m_Target.transform.position, m_CachedTransform.position));
        }
        // Latency compensation, with ping times speed as the adjustment. Remote copies speed up,
        // capped at 1.5×, and skip in-air time. On the owner, a target under 1500 units sets
        // in-air time to network time plus two pings, and a target under 3000 slows the rocket,
        // floored at 0.7×. Beyond 10000 both sides double the speed, overriding the caps. Example:
        // speed 1000, ping 0.1 gives 1100 remote and 900 close on the owner.
        float moveSpeed = bulletBase.m_fMoveSpeed;
        if(false == photonView.isMine)
        {
            bulletBase.m_fMoveSpeed += (moveSpeed * m_AveragePing);
            if(bulletBase.m_fMoveSpeed > moveSpeed*1.5f)
                bulletBase.m_fMoveSpeed = moveSpeed*1.5f;
            if(distanceFromTarget > 10000)
            {
                bulletBase.m_fMoveSpeed = moveSpeed * 2;
            }
            bulletBase.m_InAirTime=0;
        }
        else if(null!=bulletBase.m_Target)
        {
            if(distanceFromTarget< 1500)
            {
                bulletBase.m_InAirTime = PhotonNetwork.time + m_AveragePing*2;
            }
            else
            {
                bulletBase.m_InAirTime=0;
            }
            if(distanceFromTarget< 3000)
            {
                bulletBase.m_fMoveSpeed -= (moveSpeed * m_AveragePing);
                if(bulletBase.m_fMoveSpeed < moveSpeed*0.70f)
                    bulletBase.m_fMoveSpeed = moveSpeed*0.70f;
            }
            if(distanceFromTarget > 10000)
            {
                bulletBase.m_fMoveSpeed = moveSpeed * 2;
            }
        }
        if(Settings.IsSoundFxOn)
        {
            _AudioSourceControl.PlayOneShot(m_RocketLaunch);
        }
        m_CurrentPower = new Power();
    }

    /// <summary>
    /// The destination is the firer's x and y as sent by the owner, with this copy's z. A single
    /// portal lives 6 seconds.
    /// </summary>
    [RPC]
    public void RemoteUsePortal(int portalViewId, float destX, float destY, int firstInvisiblePlayerID, int secondInvisiblePlayerID, int thirdInvisiblePlayerID)
    {
        if(null == CameraControl.instance || false == CameraControl.instance.m_RaceStarted)
        {
            return;
        }
        CreatePortal(portalViewId, m_BulletSpawnPoint.position, new Vector3(destX, destY, m_ThisTransform.position.z), m_PlayerAttributes.m_PortalSpeed, 
                     6, firstInvisiblePlayerID, secondInvisiblePlayerID, thirdInvisiblePlayerID);

        if(Settings.IsSoundFxOn)
        {
            _AudioSourceControl.PlayOneShot(m_PortalThrow);
        }
    }

    /// <summary>
    /// Two portals, the second 190 units higher, both sending players to the same destination. Each
    /// lives 4 seconds instead of the single portal's 6.
    /// </summary>
    [RPC]
    public void RemoteUseSpecialPortal(int portalViewId1, int portalViewId2, float destX, float destY, int firstInvisiblePlayerID, int secondInvisiblePlayerID, int thirdInvisiblePlayerID)
    {
        if(null == CameraControl.instance || false == CameraControl.instance.m_RaceStarted)
        {
            return;
        }
        Vector3 portalSpawnPos = m_BulletSpawnPoint.position;
        Vector3 playerPos = new Vector3(destX, destY, m_ThisTransform.position.z);
        CreatePortal(portalViewId1, portalSpawnPos, playerPos , m_PlayerAttributes.m_PortalSpeed, 
                     4, firstInvisiblePlayerID, secondInvisiblePlayerID, thirdInvisiblePlayerID);
        portalSpawnPos.y +=190;
        CreatePortal(portalViewId2, portalSpawnPos, playerPos, m_PlayerAttributes.m_PortalSpeed, 
                     4, firstInvisiblePlayerID, secondInvisiblePlayerID, thirdInvisiblePlayerID);

        if(Settings.IsSoundFxOn)
        {
            _AudioSourceControl.PlayOneShot(m_PortalThrow);
        }
    }    
    /// <summary>
    /// Spawns a portal under the shared view ID, heading along the firer's movement direction. It
    /// also copies the three invisible-player IDs into a fresh three-slot array.
    /// </summary>
    void CreatePortal(int portalViewId, Vector3 position, Vector3 playerPosition, float speed, float timeout, 
                      int firstInvisiblePlayerID, int secondInvisiblePlayerID, int thirdInvisiblePlayerID)
    {
        GameObject bullet = Instantiate(m_PortalPrefab, position, m_BulletSpawnPoint.rotation) as GameObject;
        bullet.GetComponent<PhotonView>().viewID = portalViewId;

        Physics.IgnoreCollision(bullet.collider, this.gameObject.collider);
        
        PortalBase portalBase = bullet.GetComponent<PortalBase>();
        if(CompareTag("Player"))
        {
            portalBase.PlayerName = "You";
        }
        else
        {
            portalBase.PlayerName = m_PlayerInfo.m_sPlayerName;
        }
        
        portalBase.m_PlayerPosition = playerPosition;
        portalBase.m_vDirection = movement.direction;
        portalBase.m_fMoveSpeed = speed;
        
        portalBase.m_PlayerFiredThisPower = this;
        portalBase.m_fDestroyTime = timeout;

        portalBase.m_InvisiblePlayersIds = new int[3];
        portalBase.m_InvisiblePlayersIds[0] = firstInvisiblePlayerID;
        portalBase.m_InvisiblePlayersIds[1] = secondInvisiblePlayerID;
        portalBase.m_InvisiblePlayersIds[2] = thirdInvisiblePlayerID;

        Destroy(portalBase.gameObject, timeout);
        float moveSpeed = portalBase.m_fMoveSpeed;
        // Remote copies get the same ping-based speed boost as rockets, capped at 1.5×. The owner
        // keeps the base speed.
        if(false == photonView.isMine)
        {
            portalBase.m_fMoveSpeed += (moveSpeed * m_AveragePing);
            if(portalBase.m_fMoveSpeed > moveSpeed*1.5f)
                portalBase.m_fMoveSpeed = moveSpeed*1.5f;
        }
        else
        {
            
        }
        m_CurrentPower = new Power();
    }
    
    [RPC]
    public void RemoteUseTrap(int trapViewId)
    {
        if(null == CameraControl.instance || false == CameraControl.instance.m_RaceStarted)
        {
            return;
        }
        GameObject bullet = Instantiate(m_TrapPrefab, m_BulletSpawnPoint.position, m_BulletSpawnPoint.rotation) as GameObject;
        // This local photonView is the spawned trap's child PhotonView, shadowing the player's own
        // photonView inside this method.
        PhotonView photonView = bullet.GetComponentInChildren<PhotonView>();
        photonView.viewID = trapViewId;
        
        TrapBase trapBase = bullet.GetComponentInChildren<TrapBase>();
        trapBase.m_PlayerName = m_PlayerInfo.m_sPlayerName;
        trapBase.m_PlayerFiredThisPower = this;
        // Keeps the trap from hitting the player who dropped it. The trap's name label always uses
        // the player name, even on the local client.
        trapBase.IgnorePlayerCollision(this.gameObject.GetComponent<PlayerController>());
        if(Settings.IsSoundFxOn)
        {
            _AudioSourceControl.PlayOneShot(m_PunchBoxThrow);
        }
        m_CurrentPower = new Power();
    }

    [RPC]
    public void RemoteUseSpecialTrap(int trapViewId)
    {
        if(null == CameraControl.instance || false == CameraControl.instance.m_RaceStarted)
        {
            return;
        }
        GameObject bullet = Instantiate(m_TrapPrefab, m_BulletSpawnPoint.position, m_BulletSpawnPoint.rotation) as GameObject;
        PhotonView photonView = bullet.GetComponentInChildren<PhotonView>();
        // The special trap sits 80 units higher, is 1.5× wider and taller, and punches with half
        // the force.
        bullet.transform.position += new Vector3(0,80,0);
        Vector3 scale = bullet.transform.localScale;
        scale.x *= 1.5f;
        scale.y *= 1.5f;
        bullet.transform.localScale = scale;
        photonView.viewID = trapViewId;
        
        TrapBase trapBase = bullet.GetComponentInChildren<TrapBase>();
        trapBase.PunchForce /= 2;
        trapBase.m_PlayerName = m_PlayerInfo.m_sPlayerName;
        trapBase.m_PlayerFiredThisPower = this;
        trapBase.IgnorePlayerCollision(this.gameObject.GetComponent<PlayerController>());
        if(Settings.IsSoundFxOn)
        {
            _AudioSourceControl.PlayOneShot(m_PunchBoxThrow);
        }
        m_CurrentPower = new Power();
    }
    [RPC]
    public void RemoteUseLock(int senderViewId)	
    {
        if(null == CameraControl.instance || false == CameraControl.instance.m_RaceStarted)
        {
            return;
        }
        // Builds a time-freeze record naming this player and hands it to NetManager.Neutralizer,
        // then plays the freeze effect and sound wherever HUD and camera exist.
        NeutralizerObject powerObject = new NeutralizerObject();
        powerObject.m_Player = this;
        powerObject.m_PowerType = PowerUpType.TimeFreeze;

        if (null != NetManager.instance)
        {
            NetManager.instance.Neutralizer(powerObject);
        }

        // Power completed, set to not carrying powers
        m_CurrentPower = new Power();
        // Play smoke animation
        if (null != HUDManager.Instance )
        {
            HUDManager.Instance.PlayTimeFreezeEffect();
        }
        if(null!=CameraControl.instance)
        {
            CameraControl.instance.PlaySoundEffect(m_TimeFreezeSound);
        }
    }

    [RPC]
    public void RemoteSuperRun(float superRunSpeed, float superRunTime)
    {
        if(null == CameraControl.instance || false == CameraControl.instance.m_RaceStarted)
        {
            return;
        }
        // Speed and duration arrive already computed by the owner's PowerUp, so every copy runs
        // the same super run.
        SuperRun(superRunSpeed, superRunTime);
        m_CurrentPower = new Power();
    }

    [RPC]
    public void RemoteActivateShield(int numOfHits, float shieldProtectionTime)
    {
        if(null == CameraControl.instance || false == CameraControl.instance.m_RaceStarted)
        {
            return;
        }
        // Applies the owner-chosen hit count and duration, then shows the shield object, which the
        // podium walk hides again.
        ShieldActivated(numOfHits, shieldProtectionTime);
        m_ShieldObject.SetActive(true);
        if(Settings.IsSoundFxOn)
        {
            _AudioSourceControl.PlayOneShot(m_ShieldUse);
        }
        m_CurrentPower = new Power();
    }
    #endregion
}
