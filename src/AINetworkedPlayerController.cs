/*
 * Drives one racer in a Photon multiplayer race, adding network replication to the AI decision
 * logic inherited from TinyAI. On the owning client, Update casts a ray ahead, decides when to
 * jump and when to fire the held power, and walks the racer to the podium after the race; on other
 * clients the object only plays out that podium walk. PowerUp allocates Photon view IDs on the
 * owner and sends an RPC to all clients, so each client spawns the egg, rocket, portal, trap or
 * effect with the same IDs and then clears m_CurrentPower. OnPhotonInstantiate builds the
 * PlayerInfo from the sender's custom properties and registers the object with GameManager and
 * NetManager, whose m_PlayerControllerList also supplies rocket targets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Fields such as jump, movement, controller, m_CurrentPower and the m_b flags come from TinyAI.
/// The photonView.isMine checks split each behaviour: the owning client decides and sends RPCs, and
/// remote copies only apply what arrives.
/// </summary>
public class AINetworkedPlayerController : TinyAI {
	public AINetworkedPlayerController () : base ()
	{

	}

	void Awake()
	{
		base.Awake();
		// Keeps the player object across scene loads, so per-map setup is done in OnMapLoad rather
		// than at creation.
		DontDestroyOnLoad(gameObject);
	}
	
	
	// Use this for initialization
	void Start () {
		base.Start();
	}
	
	void AssignFirstPower()
	{
		// The true flag's meaning is decided inside GameManager.AssignNewPowerToPlayer.
		GameManager.Instance.AssignNewPowerToPlayer(this, true);
	}


	public override void OnMapLoad()
	{

		// Remote copies register as ghosts and the local copy announces its spawn, but only once
		// NetManager reports that the game can start.
		if (null != NetManager.instance && NetManager.instance.CanStartTheGame) {
						if (!photonView.isMine) {
								Messenger.Broadcast<GameObject> ("RegisterGhost", gameObject);
						} else {
								Messenger.Broadcast<GameObject> ("PlayerSpawnComplete", gameObject);
						}
				}

		if(photonView.isMine && null != HUDManager.Instance)	//muiltiplayer
		{
			// Ranks are spawn index plus one, so a rank of 0 means no rank was assigned yet and
			// the HUD is left alone.
			if(m_iPlayerCurrentRank > 0)
			{
				HUDManager.Instance.UpdatePlayerRank(m_iPlayerCurrentRank);
			}
		}
		
		// Runs on every client and for both branches above.
		ManagerInitialized(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		if(canControl)
		{
			// Only the owning client runs the AI; remote copies take the else branch, which only
			// handles the podium walk.
			if(photonView.isMine)
			{
				// m_RandomNo is rerolled every frame in the range 0 to 99 and compared below
				// against percentage thresholds from aiVariables.
				m_RandomObject = new System.Random(System.DateTime.Now.Millisecond);
				
				m_RandomNo = m_RandomObject.Next(0,100);
				
				// The ray points along +x, the direction the race runs; podium arrival is also
				// checked as an x comparison.
				Ray ray = new Ray(m_ThisTransform.position,Vector3.right);
				
				Physics.Raycast(ray,out aiVariables.m_ForwardHit,aiVariables.m_fForwardRaycastDistance);
				
				m_RayForwardCollider = aiVariables.m_ForwardHit.collider;
				if(m_RayForwardCollider != null)
				{
					// For aimed powers, seeing a Player or Ghost ahead calls DetectAndDestroy
					// once; m_bPlayerSpotted latches, so the call does not repeat every frame
					// while the target stays in the ray.
					if(m_CurrentPower.m_PowerType == PowerUpType.Egg ||
					   m_CurrentPower.m_PowerType == PowerUpType.HomingRocket ||
					   m_CurrentPower.m_PowerType == PowerUpType.PortalGun ||
					   m_CurrentPower.m_PowerType == PowerUpType.TimeFreeze)
					{
						if(m_RayForwardCollider.CompareTag("Player") || m_RayForwardCollider.CompareTag("Ghost"))
						{
							if(!m_bPlayerSpotted)
							{
								m_bPlayerSpotted = true;
								DetectAndDestroy();
							}
						}
					}
						// When the racer is slow (x velocity under 10) and whatever the ray hit is
						// closer than 100 units, ObstacleJump is scheduled after m_fJumpTimer.
						// This runs on every frame that meets the condition.
						if(movement.velocity.x < 10 && canControl)
						{
						if(aiVariables.m_ForwardHit.distance < 100f)
						{
						Invoke("ObstacleJump",aiVariables.m_fJumpTimer);
						}
						}
					m_bResetAiActivate = true;
				}
				
				if(m_CurrentPower.m_PowerType != PowerUpType.None)
				{
					
					// Super run fires at most once per held power, guarded by m_bPowerUsed. The
					// threshold depends on whether the racer is frozen. For example, with a
					// threshold of 40, a roll of 30 fires at once, while a roll of 70 fires after
					// m_fWaitForShootTime.
					if(m_CurrentPower.m_PowerType == PowerUpType.SuperRun)
					{
						if(!m_bSuperRun && !aiVariables.m_bPowerUsed)
						{
							if(!m_bTimeFreezed && !m_bFreeze)
							{
								if(m_RandomNo < aiVariables.m_fSuperRun_NonFatified)
								{
									PowerUp();
								}
								else
								{
									Invoke("PowerUp",aiVariables.m_fWaitForShootTime);
								}
								aiVariables.m_bPowerUsed = true;
							}
							else
							{
								if(m_RandomNo < aiVariables.m_fSuperRun_Fatified)
								{
									PowerUp();
								}
								else
								{
									Invoke("PowerUp",aiVariables.m_fWaitForShootTime);
								}
								aiVariables.m_bPowerUsed = true;
							}
						}
					}
					// Trap use is decided once per power through m_bUsedTrapJunction. A roll under
					// m_fTrapJunctionUsePercentage starts DropTrap repeating every 0.01 s.
					// Otherwise a second roll from 1 to 99 chooses between firing after 1 s and
					// firing after 10 s while DetectPlayerBehind polls every 0.01 s.
					if(m_CurrentPower.m_PowerType == PowerUpType.Trap)
					{
						if(!FinishedRace)
						{
							if(m_RandomNo < aiVariables.m_fTrapJunctionUsePercentage && !m_bUsedTrapJunction)
							{
								InvokeRepeating("DropTrap",0,0.01f);
								m_bUsedTrapJunction = true;
							}
							else if(!m_bUsedTrapJunction)
							{
								//Active trap
								int trapShootRandomNo = m_RandomObject.Next(1,100);
								if(trapShootRandomNo < aiVariables.m_fTrapShootImmediatePercentage)
								{
									Invoke("PowerUp",1);
								}
								else
								{
									Invoke("PowerUp",10.0f);
									InvokeRepeating("DetectPlayerBehind",0,0.01f);
								}
								
								m_bUsedTrapJunction = true;
							}
						}
					}
					// Same pattern as super run: one decision per held power, fired at once or
					// after m_fWaitForShootTime.
					if(m_CurrentPower.m_PowerType == PowerUpType.Shield)
					{
						if(!aiVariables.m_bPowerUsed)
						{
							if(m_RandomNo < aiVariables.m_fShieldUsePercentage)
							{
								PowerUp();
							}
							else
							{
								Invoke("PowerUp",aiVariables.m_fWaitForShootTime);
							}
							aiVariables.m_bPowerUsed = true;
						}
					}
				}
				else
				{
					// Clearing the flag while no power is held lets the next collected power
					// trigger its decision again.
					aiVariables.m_bPowerUsed = false;
				}
				
				AiCalculate();
				
				if(m_bStartEngine && !m_bMoveToPodium)// loop move until distance!
				{
					// Forward movement runs only after the engine has started and stops here once
					// the podium walk takes over below.
					CalculateMovement();
				}
				
				// Detects being stuck: almost no x velocity while blocked on the sides, and not in
				// a state that changes speed on purpose. The speed is set to 100 and
				// m_PlayerStopped is remembered, so the first unstuck frame calls
				// GetToGivenSpeed(1) once and clears the flag.
				if(movement.velocity.x < 0.1f && controller.collisionFlags == CollisionFlags.Sides
				   && !m_bSuperRun && !m_bFreeze && !m_bTimeFreezed)
				{
					AssignGameSpeed(100f);
					m_PlayerStopped = true;
				}
				else if(m_PlayerStopped)
				{
					GetToGivenSpeed(1f);
					m_PlayerStopped = false;
				}
				
				// Walks toward m_vPosition until its x is reached. Then control and this component
				// are disabled, the racer is snapped there at z = -0.5, and ranks 1 to 3 play Win
				// while any other rank plays Lose.
				if (m_bMoveToPodium)
				{
					CancelRetainSpeed();
					m_ShieldObject.SetActive(false);
					
					if(m_CachedTransform.position.x >= m_vPosition.x)
					{
						canControl = false;
						m_bMoveToPodium = false;
						
						
						base.enabled = false;

						m_CachedTransform.position = new Vector3(m_vPosition.x,m_vPosition.y,  -0.5f);
						if(m_iPlayerCurrentRank < 4)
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
			else
			{

					// Remote copies act only after the race is finished. m_NetworkRigidBody is
					// disabled before the copy moves itself to the podium, with the same arrival
					// rule as the owner.
					if(FinishedRace)
					{
						if(m_bMoveToPodium)
						{
							m_NetworkRigidBody.enabled = false;
							CancelRetainSpeed();
							m_ShieldObject.SetActive(false);

							if(m_CachedTransform.position.x >= m_vPosition.x)
							{
								canControl = false;
								m_bMoveToPodium = false;
								base.enabled = false;
								m_CachedTransform.position = new Vector3(m_vPosition.x,m_vPosition.y, -0.5f);
								if(m_iPlayerCurrentRank < 4)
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
			}
	}

	/// <summary>
	/// Runs only while grounded. For each decision point in m_LevelDecisionsList it acts only if
	/// the point is ahead (f == 1, a positive sign of disX), closer in x than m_TargetDistance, and
	/// inside a height window that depends on the point type.
	/// </summary>
	public override void AiCalculate()
	{
		//If standing over a platform,
		if(!controller.isGrounded)	return;

		Vector3 pos = m_ThisTransform.position;

		for (int i = 0; i < m_LevelDecisionsList.Count; i++)
		{
			DecisionMakingPoint decisionPoint = m_LevelDecisionsList[i];

			if(decisionPoint.m_AssociatedTransform != null)
			{
				float disX = decisionPoint.m_AssociatedTransform.position.x - pos.x;
				float disY = decisionPoint.m_AssociatedTransform.position.y - pos.y;
				
				// Vertical reach: the racer's jump height plus its own height.
				float height = jump.originalJumpHeight+controller.height;
				float f= Mathf.Sign(disX);
				
				switch (decisionPoint.m_ObjectType)
				{
					case ObjectType.PowerUp:
						BoxCollider boxCollider = decisionPoint.m_AssociatedTransform.GetComponent<BoxCollider>();
						// A power-up box counts only if its bottom edge is above the racer's top
						// half and the vertical gap is within reach.
						if(decisionPoint.m_AssociatedTransform.position.y - boxCollider.size.y * 0.5f >= pos.y + controller.height * 0.5f
						   && disX < decisionPoint.m_TargetDistance && disY <= height && f == 1)
						{
							
							// Player and AIPlayer tags go through Jump, which also checks
							// ownership, jump count and direction reversal; other tags use the
							// lighter AIJump.
							if(CompareTag("Player") || CompareTag("AIPlayer"))
							{
                                Jump();
							}
							else
							{
								AIJump();
							}
						}
						break;
					case ObjectType.JumpPoint:
					case ObjectType.PlatformCheckPoint:
						// Window for jump and platform points: from two controller heights below
						// to 1.5 heights above. For example, with pos.y = 10 and height 2, it
						// covers 6 up to but not including 13.
						float minHeight = pos.y - controller.height * 2f;
						float heightMax = pos.y + controller.height * 1.5f;
						if(decisionPoint.m_AssociatedTransform.position.y >= minHeight)
						{
							if(decisionPoint.m_AssociatedTransform.position.y < heightMax
							   && disX < decisionPoint.m_TargetDistance && f == 1)
							{
								if(CompareTag("Player") || CompareTag("AIPlayer"))
								{
									if(decisionPoint.m_ObjectType == ObjectType.JumpPoint)
									{
                                        Jump();

                                        //check if the Jump point has double jump and if so, activate the double Jump after a while
                                        JumpDecisionPoint jumpPoint = decisionPoint.m_AssociatedTransform.GetComponent<JumpDecisionPoint>();
                                        // A double jump is scheduled as a second Jump call after
                                        // m_DoubleJumpInterval, and only when that interval is
                                        // positive.
                                        if (jumpPoint != null)
                                        {
                                            if (jumpPoint.m_DoubleJump)
                                            {
                                                if (jumpPoint.m_DoubleJumpInterval > 0)
                                                {
                                                    Invoke("Jump", jumpPoint.m_DoubleJumpInterval);
                                                }
                                            }
                                        }
                                    }
									else if(decisionPoint.m_ObjectType == ObjectType.PlatformCheckPoint)
									{
                                        PlatformCheckPoint point = decisionPoint.m_AssociatedTransform.GetComponent<PlatformCheckPoint>();
                                        // m_SkipCheckPoint suppresses the immediate jump, but a
                                        // configured double jump is still scheduled below.
                                        if (point == null || point.m_SkipCheckPoint == false)
                                        {
                                            Jump();
                                        }
                                        if (point != null)
                                        {
                                            if (point.m_DoubleJump)
                                            {
                                                if (point.m_DoubleJumpInterval > 0)
                                                {
                                                    Invoke("Jump", point.m_DoubleJumpInterval);
                                                }
                                            }
                                        }
                                    }
								}
								else
								{
									AIJump();
								}
                            }
						}
						break;
					case ObjectType.Obstacle:
					case ObjectType.Jumper:
					case ObjectType.Trap:
						// Obstacles, jumpers and traps use a narrower window of half a controller
						// height above and below the racer's position.
						float minHeightObs = pos.y - controller.height * 0.5f;
						float heightMaxObs = pos.y + controller.height * 0.5f;
						if(decisionPoint.m_AssociatedTransform.position.y >= minHeightObs)
						{
							if(decisionPoint.m_AssociatedTransform.position.y < heightMaxObs
							   && disX < decisionPoint.m_TargetDistance && f == 1)
							{
								if(CompareTag("Player") || CompareTag("AIPlayer"))
								{
									Jump();
								}
								else
								{
									AIJump();
								}
							}
						}
						break;
				}
			}
		}
	}
	/// <summary>
	/// Marks this racer as an AI player by layer and tag. Rank starts as spawn index plus one, so
	/// spawn point 0 gives rank 1.
	/// </summary>
	public void SetPlayer(int spawnPointIndex)
	{
		gameObject.layer = LayerMask.NameToLayer("AIPlayer");
		gameObject.tag = "AIPlayer";

		m_iPlayerCurrentRank = spawnPointIndex + 1;
	}
	// ALL RPC-TYPE COMMANDS
	public override void  Dodge (){
		// Only the owner records the press and tells the other clients, which do the same in
		// RemoteDodge.
		if (photonView.isMine) {
						jump.lastButtonTime = Time.time;
						photonView.RPC ("RemoteDodge", PhotonTargets.Others, new object[] {
								"Dodged"
						});
				}
	}
	void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		// The object is moved to y = -500 before it is registered.
		Vector3 pos = transform.position;

		pos.y = -500f;
		transform.position = pos;
		
		
		if(!photonView.isMine)
		{
			GameManager.Instance.RegisterGhost(gameObject);
		}
		else
		{
			GameManager.Instance.PlayerSpawnComplete(gameObject);
		}
		
				// Keys read from the sender's custom properties: pn is the name, cr the character
				// atlas, cl the colour, av an optional avatar and sp the spawn index. Only av is
				// checked for null before use.
				ExitGames.Client.Photon.Hashtable customProperties = info.sender.customProperties;
		string playerName = customProperties [(object)"pn"].ToString();
		
		string sCharacterAtlas = customProperties [(object)"cr"].ToString();
		string sCharacterColor = customProperties [(object)"cl"].ToString();
		string characterName = CharacterManager.GetCharacterByAtlas(sCharacterAtlas).Name;
		string avatarURL = string.Empty;
		if (customProperties [(object)"av"] != null)
		{
			avatarURL = customProperties [(object)"av"].ToString ();
		}
		// Spawn index plus one, matching SetPlayer.
		m_iPlayerCurrentRank = Convert.ToInt32(customProperties [(object)"sp"]) + 1;
		PlayerInfo playerInfo = new PlayerInfo ();
		playerInfo.m_sUserName = playerName;
		playerInfo.m_sPlayerName = playerName;
		playerInfo.m_sCharacterName = characterName;
		playerInfo.m_sCharacterAtlas = sCharacterAtlas;
		playerInfo.m_sCharacterColor = sCharacterColor;
		playerInfo.m_AvatarURL = avatarURL;
		
		
		GameManager.Instance.SetPlayerInstance (playerInfo, gameObject);
		if(null != NetManager.instance)
		{
			NetManager.instance.AddNetworkedPlayerControllerToList(this);
			// Adds this controller to NetManager's list, which the targeting helpers below search,
			// and reports the sending player ready.
			NetManager.instance.NotifyPlayerReady(info.sender.ID);
		}
	}
	/// <summary>
	/// Sweeps a capsule the size of the controller along +x for up to range units, hitting only the
	/// Ghost layer. Returns the view ID of the first hit that has a PhotonView, or -1 when there is
	/// none.
	/// </summary>
	int  GetAPlayerAheadOfMe(Vector3 pos, int range){
		int layer = LayerMask.NameToLayer("Ghost");
		int layermask = 1 << layer;
		RaycastHit hitInfo;

		Vector3 point0 = pos + Vector3.down * controller.height * 0.5f;
		Vector3 point1 = pos + Vector3.up   * controller.height * 0.5f;

		Physics.CapsuleCast(point0,point1,controller.radius, Vector3.right,out hitInfo,range,layermask);
		int viewId = -1;
		if (null != hitInfo.collider) {
			PhotonView photonView = hitInfo.collider.GetComponent<PhotonView>();
			if(null != photonView)
			{
				viewId = photonView.viewID;
			}
		}
		return viewId;
	}


	/// <summary>
	/// Finds the nearest remote, unfinished player strictly ahead in x; 0 means none. The value 0
	/// in distance doubles as "none found yet". For example, x gaps of 300, -50 and 120 give the
	/// player at 120.
	/// </summary>
	int GetFirstPlayerAheadOfMe()
	{
		int viewId = 0;
		
		float distance = 0;
		if (null != NetManager.instance) {
			for (int index = 0; index < NetManager.instance.m_PlayerControllerList.Count; index++) {
				if(null == NetManager.instance.m_PlayerControllerList[index] || null == 
				   NetManager.instance.m_PlayerControllerList[index].photonView || NetManager.instance.m_PlayerControllerList[index].photonView.isMine
				   || NetManager.instance.m_PlayerControllerList[index].FinishedRace)
				{
					continue;
				}

				float tempDistance = NetManager.instance.m_PlayerControllerList[index].transform.position.x - m_ThisTransform.position.x;
				if(tempDistance > 0)
				{
					if(distance == 0 || tempDistance < distance)
					{
						distance = tempDistance;
						viewId = NetManager.instance.m_PlayerControllerList[index].photonView.viewID;
					}
				}
			}
		}
		
		return viewId;
	}

	/// <summary>
	/// A smaller rank number means further ahead, so this collects the view IDs of every listed
	/// controller ranked above this one.
	/// </summary>
	List<int> GetAllPlayerIdsAheadOfMe()
	{
		List<int> playerIds = new List<int> ();
		if (null != NetManager.instance) {
			for (int index = 0; index < NetManager.instance.m_PlayerControllerList.Count; index++) {
				if(NetManager.instance.m_PlayerControllerList[index].m_iPlayerCurrentRank < m_iPlayerCurrentRank)
				{
					playerIds.Add(NetManager.instance.m_PlayerControllerList[index].photonView.viewID);
				}
			}
		}
		
		return playerIds;
	}

	/// <summary>
	/// Skips this player by view ID. Includes every player ranked the same or higher, plus
	/// lower-ranked players within 3000 units of this racer.
	/// </summary>
	List<int> GetAllNearByPlayerIds()
	{
		
		List<int> playerIds = new List<int> ();
		if (null != NetManager.instance) {
			for (int index = 0; index < NetManager.instance.m_PlayerControllerList.Count; index++) {
				if(null == NetManager.instance.m_PlayerControllerList[index] ||
				   photonView.viewID == NetManager.instance.m_PlayerControllerList[index].photonView.viewID)
				{
					continue;
				}
				if(NetManager.instance.m_PlayerControllerList[index].m_iPlayerCurrentRank <= m_iPlayerCurrentRank)
				{
					playerIds.Add(NetManager.instance.m_PlayerControllerList[index].photonView.viewID);
				}
				else
				{
					PlayerController playerController = NetManager.instance.m_PlayerControllerList[index];
					float tempDistance = Vector3.Distance(m_ThisTransform.position, playerController.transform.position);
					if(Mathf.Abs(tempDistance) < 3000f)
					{
						playerIds.Add(playerController.photonView.viewID);
					}
				}
			}
		}
		
		return playerIds;
	}

	/// <summary>
	/// Returns 0 for an empty or null list; the spawn code treats any ID of 0 or less as no target.
	/// The roll is 0 to 9. With two players, 0 to 4 picks the first and 5 to 9 the second. With
	/// three, 0 to 3 picks the first (40%), 4 to 6 the second and 7 to 9 the third. With four or
	/// more, the first is always picked.
	/// </summary>
	int SelectTarget(List<int> allPlayers)
	{
		if (null == allPlayers || allPlayers.Count == 0) {
			return 0;
		}
		int randomNo = UnityEngine.Random.Range(0, 10);
		int playerId = 0;
		switch (allPlayers.Count) {
		case 1:
			playerId = allPlayers[0];
			break;
		case 2:
			if(randomNo < 5)
			{
				playerId = allPlayers[0];
			}
			else
			{
				playerId = allPlayers[1];
			}
			break;
		case 3:
			if(randomNo <= 3)
			{
				playerId = allPlayers[0];
			}
			else if(randomNo > 3 && randomNo < 7)
			{
				playerId = allPlayers[1];
			}
			else
			{
				playerId = allPlayers[2];
			}
			break;
		default:
			playerId = allPlayers[0];
			break;
		}
		return playerId;
	}

	public override void PowerUp ()
	{
		// The held type is captured before the RPCs are sent, because their handlers replace
		// m_CurrentPower with a new Power; the captured type is what the event tracker receives.
		if (m_CurrentPower == null || m_CurrentPower.m_PowerType == PowerUpType.None) {
						return;
				}
			PowerUpType powerType = m_CurrentPower.m_PowerType;
				if (m_CurrentPower.m_PowerType == PowerUpType.SuperRun) {
						// For example, an initial speed of 500 and a factor of 2 give 1000. The
						// special version runs at 1.5 times that (1500) for half the time.
						float superRunSpeed = mPlayerMotor.playerInitialSpeed * m_PlayerAttributes.m_fSuperRunFactor;
						float superRunTime = m_PlayerAttributes.m_fSuperRunTime;
						if (SpecialSuperRun) {
								superRunSpeed *= 1.5f;
								superRunTime /= 2;
						}
						photonView.RPC("RemoteSuperRun",PhotonTargets.All, superRunSpeed, superRunTime);
				}
				if (m_CurrentPower.m_PowerType == PowerUpType.Egg) {
					// A victim ID of -1 (nothing hit within 2000) makes CreateEgg fire straight
					// along +x.
					int victimId = GetAPlayerAheadOfMe(m_ThisTransform.position,2000);
					if(SpecialShuriken)
					{
						// The second shot aims one controller height higher and gets its own
						// victim and view ID.
						int victimIdSp = GetAPlayerAheadOfMe(m_ThisTransform.position + Vector3.up * controller.height, 2000);
						int eggViewId1 = PhotonNetwork.AllocateViewID();
						int eggViewId2 = PhotonNetwork.AllocateViewID();
						photonView.RPC("RemoteUseSpecialEgg", PhotonTargets.All, eggViewId1, eggViewId2, victimId, victimIdSp);
				}
						else
						{
							int eggViewId = PhotonNetwork.AllocateViewID();
							photonView.RPC("RemoteUseEgg", PhotonTargets.All, eggViewId, victimId);
						}
				}
				if (m_CurrentPower.m_PowerType == PowerUpType.PortalGun) {
						if (SpecialPortal) {
							// Both portals receive the shooter's current x and y as their
							// destination.
							int portalViewId1 = PhotonNetwork.AllocateViewID();
							int portalViewId2 = PhotonNetwork.AllocateViewID();
							photonView.RPC("RemoteUseSpecialPortal", PhotonTargets.All, portalViewId1, portalViewId2, m_ThisTransform.position.x, m_ThisTransform.position.y);
						}
						else
						{
							int portalViewId = PhotonNetwork.AllocateViewID();
							photonView.RPC("RemoteUsePortal", PhotonTargets.All, portalViewId, m_ThisTransform.position.x, m_ThisTransform.position.y);
						}

				}
				if (m_CurrentPower.m_PowerType == PowerUpType.HomingRocket) {
						if (SpecialRocket) {
								// Two rockets, each at a separately chosen target. The first
								// target is removed before the second pick, so a list of one
								// leaves the second pick empty, which gives target 0.
								int victimId = 0;
								List<int> otherPlayers = GetAllNearByPlayerIds();
								victimId = SelectTarget(otherPlayers);
								int eggViewId = PhotonNetwork.AllocateViewID();
								photonView.RPC("RemoteUseRocket", PhotonTargets.All, eggViewId, victimId);
								otherPlayers.Remove(victimId);
								victimId = SelectTarget(otherPlayers);
								eggViewId = PhotonNetwork.AllocateViewID();
								photonView.RPC("RemoteUseRocket", PhotonTargets.All, eggViewId, victimId);
						} else {
							int victimeId = GetFirstPlayerAheadOfMe();
							int eggViewId = PhotonNetwork.AllocateViewID();

							photonView.RPC("RemoteUseRocket", PhotonTargets.All, eggViewId, victimeId);
						}
				}
				if (m_CurrentPower.m_PowerType == PowerUpType.Shield) {
						// Shield takes one hit, or two hits for half the time when special.
						int num = 1;
                        float shieldProtectionTime = m_PlayerAttributes.m_fShieldTime;
						if (SpecialShield) {
								++num;
                			shieldProtectionTime /= 2;
				}
						photonView.RPC("RemoteActivateShield",PhotonTargets.All,num, shieldProtectionTime);
				}
				if (m_CurrentPower.m_PowerType == PowerUpType.Trap) {
						 int trapViewId = PhotonNetwork.AllocateViewID();
					 if(SpecialPunchBox)
					 {
						 photonView.RPC("RemoteUseSpecialTrap",PhotonTargets.All, trapViewId);
					 }
					 else
					 {
						 photonView.RPC("RemoteUseTrap",PhotonTargets.All, trapViewId);
					 }
				}
				if (m_CurrentPower.m_PowerType == PowerUpType.TimeFreeze) {
					// Sends the shooter's own view ID; the handler builds the neutralizer from
					// this player.
					photonView.RPC("RemoteUseLock", PhotonTargets.All, photonView.viewID);
				}
				m_EventTracker.PowerUsed (powerType);

				if (CompareTag("AIPlayer")) {
						HUDManager.Instance.PowerChanged (m_CurrentPower.m_PowerType);
				}

	}

	public override void Fattify ()
	{

		if (m_PlayerAttributes == null) {
						return;
				}
		CameraControl.instance.PlaySoundEffect (m_EggHit);
		// Ghost copies only play the hit animation through the network rigidbody for the freeze
		// time; the owner's copy below does the real freeze.
		if (CompareTag ("Ghost") == true) {
			if(null != m_NetworkRigidBody)
			{
				m_NetworkRigidBody.SimulateAnimation(PlayerStates.ShurikenHit, m_PlayerAttributes.m_fFreezeTime);
			}
			return;
		}
		CancelRetainSpeed ();
		
		// The start time and duration are stored, and DeactivateFattify is scheduled for the same
		// freeze time to end the freeze.
		m_fFreezeSaveTime = Time.time;
		m_bFreeze = true;
		m_fFreezeTime = m_PlayerAttributes.m_fFreezeTime;
		m_SpeedTrailRenderer.enabled = false;
		m_SuperSpeedTrailRenderer.enabled = false;
		AssignGameSpeed (mPlayerMotor.playerFreezeSpeed);
		
		if (m_bSuperRun) {
				m_bSuperRun = false;
		}
		mPlayerMotor.playerState = PlayerStates.Freeze;
		Invoke ("DeactivateFattify", m_PlayerAttributes.m_fFreezeTime);
	}
	
	/// <summary>
	/// Only the owner applies the power locally and mirrors it to the others. Stats are looked up
	/// by user name. HomingRocket has no case of its own, so only total_powers_collected counts it.
	/// </summary>
	public override void AssignNewPower(Power power)
	{
		if(photonView.isMine)
		{
			int powerType = (int)power.m_PowerType;
			AssignPowerToPlayer(powerType);
			photonView.RPC("AssignPowerToPlayer", PhotonTargets.Others,powerType);
			
			GameStats stats = GameManager.Instance.m_GameStats[m_PlayerInfo.m_sUserName];
			stats.total_powers_collected += 1;
			switch (power.m_PowerType) {
			case PowerUpType.Egg:
				stats.egg_collected += 1;
				break;
			case PowerUpType.PortalGun:
				stats.portal_collected += 1;
				break;
			case PowerUpType.Shield:
				stats.shield_collected += 1;
				break;
			case PowerUpType.SuperRun:
				stats.speedrun_collected += 1;
				break;
			case PowerUpType.TimeFreeze:
				stats.time_freeze_collected += 1;
				break;
			case PowerUpType.Trap:
				stats.punchbox_collected += 1;
				break;
				default:
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns true only on the owner, where the base jumper jump is applied; remote copies ignore
	/// it.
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
	/// Records a jump request like Jump, but without the ownership, jump-count and direction checks
	/// or the HUD update.
	/// </summary>
	void  AIJump()
	{
		if (jump.doubleJump)
		{
			if(jump.jumpCount < 2)
			{
				jump.lastTime = 0;
			}
		}
		jump.lastButtonTime = Time.time;
	}

	[RPC]
	public override void  Jump(){
		// Accepted only on the owner, with fewer than two jumps used and the direction not
		// reversed. When double jump is enabled, resetting lastTime allows the second jump.
		if (photonView.isMine && jump.jumpCount < 2 && !m_bDirectionReversed) {
			if (jump.doubleJump) {
				if (jump.jumpCount < 2) {
					jump.lastTime = 0;
				}
			}
			jump.lastButtonTime = Time.time;

			HUDManager.Instance.JumpButtonClicked(jump.jumpCount);
		}
	}

	[RPC]
	void JumperJump(float xPos, float jumpHeight, float xDir, float yDir, float zDir)
	{
	}
	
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
	/// Overwrites the held power type and fires it immediately through PowerUp.
	/// </summary>
	[RPC]
	public void Power(int power){
			
		m_CurrentPower.m_PowerType = (PowerUpType) power;
			PowerUp ();
	}

	[RPC]
	public void RemoteUseEgg(int eggViewId, int targetPlayerID)
	{
		// Each Remote handler returns early if CameraControl is missing or the race has not
		// started, so power RPCs that arrive early spawn nothing.
		if (null == CameraControl.instance || !CameraControl.instance.m_RaceStarted) {
						return;
				}
		// Eggs fly at three times m_EggSpeed and are destroyed after 4 s.
		CreateEgg (eggViewId, m_BulletSpawnPoint.position, m_PlayerAttributes.m_EggSpeed * 3, 4f, targetPlayerID);
		m_CurrentPower = new Power ();
	}

	[RPC]
	public void RemoteUseSpecialEgg(int eggViewId1, int eggViewId2, int firstTarget, int secondTarget)
	{
		if (null == CameraControl.instance || !CameraControl.instance.m_RaceStarted) {
						return;
				}
		Vector3 position = m_BulletSpawnPoint.position;
		CreateEgg (eggViewId1, position, m_PlayerAttributes.m_EggSpeed * 3, 4f, firstTarget);
		// The second egg starts 180 units above the first.
		position.y += 180;
		CreateEgg (eggViewId2, position, m_PlayerAttributes.m_EggSpeed * 3, 4f, secondTarget);
		m_CurrentPower = new Power ();
	}

	void CreateEgg(int eggViewId, Vector3 position, float speed, float timeout, int targetViewId)
	{
		GameObject bullet = Instantiate (m_FreezeBulletPrefab, position, m_BulletSpawnPoint.rotation) as GameObject;
		
		// Uses the view ID allocated by the shooter, so every client gives its copy of this egg
		// the same network identity.
		bullet.GetComponent<PhotonView>().viewID = eggViewId;
		Physics.IgnoreCollision(bullet.collider, gameObject.collider);
		
		BulletBase component = bullet.GetComponent<BulletBase>();
		component.m_PowerType = PowerUpType.Egg;
		// With a found target, the egg aims along the normalized vector from this racer to the
		// target. A missing target or an ID of 0 or less sends it along +x.
		if (targetViewId > 0) {
			PhotonView target = PhotonView.Find(targetViewId);
			if(null != target && null != target.gameObject)
			{
				GameObject targetObject = target.gameObject;
				component.m_Target = targetObject;
				component.m_vDirection = (component.m_Target.transform.position - m_CachedTransform.position).normalized;
			}
			else
			{
				component.m_vDirection = Vector3.right;
			}
		}
		else
		{
			component.m_vDirection = Vector3.right;
		}
		
		// The AIPlayer tag gets the display name "You"; any other racer shows its player name.
		if (CompareTag ("AIPlayer")) {
			component.PlayerName = "You";
		} else {
			component.PlayerName = m_PlayerInfo.m_sPlayerName;
		}	
		
		
		component.m_fMoveSpeed = speed;
		component.m_PlayerFiredThisPower = this;
		component.m_fDestroyTime = timeout;
		component.m_bCanHit = true;
		Destroy(component.gameObject, timeout);
	}

	[RPC]
	public void RemoteUseRocket(int eggViewId, int targetViewId)
	{
		if (null == CameraControl.instance || !CameraControl.instance.m_RaceStarted) {
						return;
				}
		GameObject bullet = Instantiate (m_RocketPrefab, m_BulletSpawnPoint.position, m_BulletSpawnPoint.rotation) as GameObject;
		
		bullet.GetComponent<PhotonView>().viewID = eggViewId;
		// Collision with the shooter is ignored unless the rocket targets the shooter itself.
		if (targetViewId != photonView.viewID) {
			Physics.IgnoreCollision (bullet.collider, gameObject.collider);
		}
		BulletBase component = bullet.GetComponent<BulletBase> ();
		component.m_PowerType = PowerUpType.HomingRocket;
		if (targetViewId > 0) {
			PhotonView target = PhotonView.Find(targetViewId);
			if(null != target && null != target.gameObject)
			{
				GameObject targetObject = target.gameObject;
				component.m_Target = targetObject;
				component.m_vDirection = (component.m_Target.transform.position - m_CachedTransform.position).normalized;
				// The 5 s lifetime is set only when a target was found; otherwise the rocket keeps
				// its prefab value and flies along movement.direction.
				component.m_fDestroyTime = 5f;
			}
			else
			{
				component.m_vDirection = movement.direction;
			}
		}
		else
		{
			component.m_vDirection = movement.direction;
		}
		
		if (CompareTag ("AIPlayer")) {
			component.PlayerName = "You";
		} else {
			component.PlayerName = m_PlayerInfo.m_sPlayerName;
		}	
		
		component.m_fMoveSpeed = m_PlayerAttributes.m_EggSpeed;
		component.m_InAirSpeed = GetRocketInAirSpeed ();
		component.m_PlayerFiredThisPower = this;
		float rangeToTarget = 0;
		if (null != component.m_Target)
			{
				rangeToTarget = Mathf.Abs( Vector3.Distance( component.m_Target.transform.position, m_CachedTransform.position));
			}
		float originalSpeed = component.m_fMoveSpeed;
		// Remote copies speed up to offset latency, capped at 1.5 times the base speed. For
		// example, a base of 1000 and a ping of 0.2 give 1200, while a ping of 0.8 would give 1800
		// and is capped to 1500. Targets beyond 10000 units double the speed.
		if(!photonView.isMine)
		{
			component.m_fMoveSpeed +=  originalSpeed * m_AveragePing;
			if(component.m_fMoveSpeed > originalSpeed * 1.5f)
			{
				component.m_fMoveSpeed = originalSpeed * 1.5f;
			}
			if(rangeToTarget > 10000)
			{
				component.m_fMoveSpeed = originalSpeed * 2;
			}

			component.m_InAirTime = 0;	
		}
		else if(null != component.m_Target)
		{
			// On the owner with a target, targets closer than 1500 set m_InAirTime to network time
			// plus twice the ping. Targets closer than 3000 slow the rocket by the ping, down to a
			// floor of 0.7 times the base speed.
			if(rangeToTarget < 1500)
			{
				component.m_InAirTime = PhotonNetwork.time + m_AveragePing * 2;
			}
			else
			{
				component.m_InAirTime = 0;
			}
			if(rangeToTarget < 3000)
			{
				component.m_fMoveSpeed -=  originalSpeed * m_AveragePing;
				if(component.m_fMoveSpeed < originalSpeed * 0.7f)
				{
					component.m_fMoveSpeed = originalSpeed * 0.7f;
				}
			}
			if(rangeToTarget > 10000)
			{
				component.m_fMoveSpeed = originalSpeed * 2;
			}
		}
		
		m_CurrentPower = new Power ();
	}

	[RPC]
	public void RemoteUsePortal(int portalViewId, float destX, float destY)
	{
		if (null == CameraControl.instance || !CameraControl.instance.m_RaceStarted) {
						return;
				}
		// The destination is the shooter's position when it fired, with this racer's z; the portal
		// lives 6 s.
		CreatePortal (portalViewId, m_BulletSpawnPoint.position, new Vector3(destX, destY, m_ThisTransform.position.z),m_PlayerAttributes.m_PortalSpeed, 6f);
	}

	[RPC]
	public void RemoteUseSpecialPortal(int portalViewId1, int portalViewId2, float destX, float destY)
	{
		if (null == CameraControl.instance || !CameraControl.instance.m_RaceStarted) {
						return;
				}
		Vector3 position1 = m_BulletSpawnPoint.position;
		Vector3 playerPosition = new Vector3 (destX, destY, m_ThisTransform.position.z);
		CreatePortal (portalViewId1, position1, playerPosition,m_PlayerAttributes.m_PortalSpeed, 4f);
		// The second special portal starts 190 units higher, and both live 4 s.
		position1.y += 190;
		CreatePortal (portalViewId2, position1, playerPosition,m_PlayerAttributes.m_PortalSpeed, 4f);
	}

	void CreatePortal(int portalViewId, Vector3 position, Vector3 playerPosition, float speed, float timeout)
	{
		GameObject bullet = Instantiate (m_PortalPrefab, position, m_BulletSpawnPoint.rotation) as GameObject;
		bullet.GetComponent<PhotonView>().viewID = portalViewId;
		Physics.IgnoreCollision(bullet.collider,collider);
		
		PortalBase component = bullet.GetComponent<PortalBase>();
		if (CompareTag ("AIPlayer")) {
			component.PlayerName = "You";
		} else {
			component.PlayerName = m_PlayerInfo.m_sPlayerName;
		}	
		component.m_PlayerPosition = playerPosition;
		component.m_vDirection = movement.direction;
		
		component.m_fMoveSpeed = speed;
		component.m_PlayerFiredThisPower = this;
		component.m_fDestroyTime = timeout;
		Destroy (component.gameObject, timeout);
		float originalSpeed = component.m_fMoveSpeed;
		// Only remote copies get the ping speed-up, with the same 1.5 times cap as rockets.
		if(!photonView.isMine)
		{
			component.m_fMoveSpeed += originalSpeed * m_AveragePing;
			
			if(component.m_fMoveSpeed > originalSpeed * 1.5f)
			{
				component.m_fMoveSpeed = originalSpeed * 1.5f;
			}
			
		}

		m_CurrentPower = new Power ();
	}

	[RPC]
	public void RemoteUseTrap(int trapViewId)
	{
		if (null == CameraControl.instance || !CameraControl.instance.m_RaceStarted) {
						return;
				}
		GameObject trap = Instantiate(m_TrapPrefab, m_BulletSpawnPoint.position, m_BulletSpawnPoint.rotation) as GameObject;
		// The PhotonView and TrapBase live on a child of the trap prefab, so both are looked up in
		// children.
		PhotonView view = trap.GetComponentInChildren<PhotonView>();
		view.viewID = trapViewId;
		TrapBase component = trap.GetComponentInChildren<TrapBase>();
		component.m_PlayerName = m_PlayerInfo.m_sPlayerName;
		component.m_PlayerFiredThisPower = this;
		// The trap ignores the racer that placed it.
		component.IgnorePlayerCollision(gameObject.GetComponent<PlayerController>());
		
		m_CurrentPower = new Power ();
	}

	[RPC]
	public void RemoteUseSpecialTrap(int trapViewId)
	{
		if (null == CameraControl.instance || !CameraControl.instance.m_RaceStarted) {
			return;
		}
		GameObject trap = Instantiate(m_TrapPrefab, m_BulletSpawnPoint.position, m_BulletSpawnPoint.rotation) as GameObject;
		PhotonView view = trap.GetComponentInChildren<PhotonView>();
		Vector3 position = m_BulletSpawnPoint.position;
		// The special trap is raised 80 units and scaled 1.5 times in x and y, with half the punch
		// force.
		position.y += 80;
		trap.transform.position = position;
		Vector3 trapScale = trap.transform.localScale;
		trapScale.x *= 1.5f;
		trapScale.y *= 1.5f;
		trap.transform.localScale = trapScale;
		view.viewID = trapViewId;
		TrapBase component = trap.GetComponentInChildren<TrapBase>();
		component.PunchForce /= 2f;
		component.m_PlayerName = m_PlayerInfo.m_sPlayerName;
		component.m_PlayerFiredThisPower = this;
		component.IgnorePlayerCollision(gameObject.GetComponent<PlayerController>());

		m_CurrentPower = new Power ();
	}

	[RPC]
	public void RemoteUseLock(int senderViewId)
	{
		if (null == CameraControl.instance || !CameraControl.instance.m_RaceStarted) {
						return;
				}
		// Builds a time-freeze neutralizer that names this player as its source and hands it to
		// NetManager. The HUD effect and sound play on every client that receives the RPC.
		NeutralizerObject neutralizer = new NeutralizerObject ();
		neutralizer.m_Player = this;
		neutralizer.m_PowerType = PowerUpType.TimeFreeze;
		if (null != NetManager.instance) {
			NetManager.instance.Neutralizer(neutralizer);
				}

		m_CurrentPower = new Power ();
		if (null != HUDManager.Instance) {
						HUDManager.Instance.PlayTimeFreezeEffect ();
				}
		if (null != CameraControl.instance) {
			CameraControl.instance.PlaySoundEffect(m_TimeFreezeSound);
		}
	}

	[RPC]
	public void RemoteSuperRun(float superRunSpeed, float superRunTime)
	{
		if (null == CameraControl.instance || !CameraControl.instance.m_RaceStarted) {
						return;
				}
		SuperRun (superRunSpeed, superRunTime);
		m_CurrentPower = new Power ();
	}

    [RPC]
    public void RemoteActivateShield(int numOfHits, float shieldProtectionTime)
    {
		if (null == CameraControl.instance || !CameraControl.instance.m_RaceStarted) {
						return;
				}
        // The shield is activated with the sent hit count and duration before its object is shown.
        ShieldActivated(numOfHits, shieldProtectionTime);
	    m_ShieldObject.SetActive(true);
    	m_CurrentPower = new Power ();
    }


	[RPC]
	void SetPlayerRank(int rank)
	{
		m_iPlayerCurrentRank = rank;
	}

	[RPC]
	void SetPlayerDetails(string playerName, string characterName, string characterColor, int spawnPointIndex)
	{
	}




	[RPC]
	void  RemoteDodge (string message){
		jump.lastButtonTime = Time.time;
	}

	/// <summary>
	/// Sets only the held type without firing; used locally and as an RPC by AssignNewPower to keep
	/// all copies in sync.
	/// </summary>
	[RPC]
	public void AssignPowerToPlayer(int power)
	{
		m_CurrentPower.m_PowerType = (PowerUpType) power;
	}

	public void OnDisconnectedFromPhoton()
	{
		// Cancels every pending Invoke and InvokeRepeating on this component, including repeating
		// DropTrap or DetectPlayerBehind and delayed PowerUp or Jump calls.
		CancelInvoke ();
	}
}
