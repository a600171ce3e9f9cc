/*
 * Runs one racer in a side-scrolling race, and the same component serves the local human player
 * (tag "Player") and the other racers ("AIPlayer", "Ghost"), branching on tag throughout. Awake
 * loads AI tuning data for non-local racers and subscribes to messenger events. The "StartRace"
 * message calls StartEngine, which sets speed and enables control; Update then reads keyboard and
 * touch input and calls CalculateMovement each frame. Power-ups flow through AssignNewPower into
 * PowerUp, and each timed effect (super run, fattify, time freeze, shield, speech bubble) ends
 * through an Invoke'd method that first cancels its own pending calls. SetPodiumPosition or
 * MovePlayerToFinishLine marks the race finished, after which Update walks the racer to
 * m_vPosition and calls Win or Lose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unity adds a CharacterController whenever this component is attached, so the collision-flag and
/// grounding checks below always have one to read.
/// </summary>
[RequireComponent(typeof(CharacterController))]

[AddComponentMenu("NinjumpDash/PlayerController")]
public class PlayerController : PlatformControllerBase
{
    #region public members
    /// <summary>
    /// Visual body that ResetPrefab detaches at race end; when it is null, ResetPrefab returns
    /// without moving any of the name tag or picture objects.
    /// </summary>
    public GameObject m_Body;
    /// <summary>
    /// Receives a fresh clone of every decision point that AddDecisionPoint accepts, so each racer
    /// keeps its own list of points and decisions.
    /// </summary>
    public List<DecisionMakingPoint> m_LevelDecisionsList = new List<DecisionMakingPoint>();
    /// <summary>
    /// PowerUp returns early while this holds PowerUpType.None and replaces it with a new Power
    /// after each use; AssignNewPower simply overwrites it, discarding any unused power.
    /// </summary>
    public Power m_CurrentPower;
    public GameObject m_RocketPrefab;
    public GameObject m_PortalPrefab;
    public GameObject m_TrapPrefab;
    public GameObject m_FreezeBulletPrefab;
    public GameObject m_ShieldObject;
    public GameObject m_Dodger;
    public EventsTracker m_EventTracker;
    public Transform m_BulletSpawnPoint;
    /// <summary>
    /// Set by StartEngine; until then Update never calls CalculateMovement, so the racer does not
    /// move before the race starts.
    /// </summary>
    public bool m_bStartEngine = false;
    public bool m_bRemotePlayerFinishedRace = false;
    /// <summary>
    /// Per-racer random value: 0.1–0.2 after Start, then re-rolled to 0.2–0.5 in
    /// StopPlayerGradually and passed on as the retain-speed interval.
    /// </summary>
    protected float m_fDecelerationFactor = 0.0f;
    /// <summary>
    /// Marks that Update reset speed because the racer was blocked sideways, so speed is ramped
    /// back exactly once when it gets free.
    /// </summary>
    protected bool m_PlayerStopped = false;
    /// <summary>
    /// Podium target; Update keeps moving the racer until its x reaches this x, then snaps it there
    /// with z forced to -0.5.
    /// </summary>
    public Vector3 m_vPosition;
    public PodiumData m_PodiumData;
    protected tk2dSpriteAnimator m_ShieldSprite;
    /// <summary>
    /// Copied into GameManager.m_PlayerStats.m_iTotalPointsScored when SetPodiumPosition runs for a
    /// "Player" or "AIPlayer" racer.
    /// </summary>
    public int m_iPointsCollected;
    bool m_StartTextMeshAnimation = false;
    /// <summary>
    /// Holds one of "Normal", "SuperRun", "Fatified", "TimeFreezed" or "ShieldActive"; each effect
    /// method overwrites it, so it reflects only the most recent change.
    /// </summary>
    public string m_sPlayerState;
    public string m_sPlayerType;
    /// <summary>
    /// While true and canControl is set, Update runs the podium walk instead of normal movement; it
    /// is cleared when the podium x is reached.
    /// </summary>
    public bool m_bMoveToPodium = false;
    public PowerUpType m_GotHitWithPower = PowerUpType.None;
    /// <summary>
    /// Loaded in Awake only for racers not tagged "Player"; ManagerInitialized reads its decision
    /// lists for every racer, so a "Player" racer depends on the inspector value.
    /// </summary>
    public AiVariables aiVariables;
    #endregion
    #region serialized members
    [SerializeField]
    protected List<Transform> m_TrapJunctionList;
    #endregion
    #region private members
    /// <summary>
    /// Resolved in Awake only for non-"Player" racers outside single-player mode; GetAvatarURL and
    /// SetPostRaceTaunt read the owner's custom properties through it.
    /// </summary>
    public PhotonView photonView;
    /// <summary>
    /// Remaining hits the shield absorbs; ShieldDeactivated decrements it and destroys the shield
    /// at zero or below.
    /// </summary>
    public int _ShieldHits;
    private SkeletonAnimationControl m_Skeleton;
    /// <summary>
    /// Fetched only when the photon view is not owned locally, so only remote copies take their
    /// ping from it.
    /// </summary>
    public NetworkRigidbody m_NetworkRigidBody;
    private GameObject m_PlayerPositionsMarkerContainer;
    private GameObject m_PlayerPositionsMarker;
    /// <summary>
    /// Set elsewhere to label the next trace marker "Jump"; CreatePositionMarker clears it after
    /// using it once.
    /// </summary>
    private bool m_ShowJumpMarker = false;
    /// <summary>
    /// Gates the CreatePositionMarker loop; turning it off ends the loop on its next tick.
    /// </summary>
    public bool m_ShowPlayerPathTrace = false;
    public bool m_DisableUserInputs = false;
    /// <summary>
    /// Two renderers, the bubble itself and its first child, built in Awake only when
    /// m_SpeechBubble exists; show and hide toggle both together.
    /// </summary>
    private Renderer[] m_speechRenderer;
    public FinishPodiumTransform m_PodiumTransform;
    #endregion
    /// <summary>
    /// Null until ManagerInitialized runs, and AddDecisionPoint ignores every point while it is
    /// null.
    /// </summary>
    private Dictionary<ObjectType, DecisionManager> decisionManagers;
    /// <summary>
    /// Each Special* flag mirrors NetManager's value and reads false when NetManager.instance is
    /// null.
    /// </summary>
    public bool SpecialSuperRun
    {
        get
        {
            return null == NetManager.instance ? false : NetManager.instance.SpecialSuperRun;
        }
    }
    public bool SpecialPortal
    {
        get
        {
            return null == NetManager.instance ? false : NetManager.instance.SpecialPortal;
        }
    }
    public bool SpecialRocket
    {
        get
        {
            return null == NetManager.instance ? false : NetManager.instance.SpecialRocket;
        }
    }
    public bool SpecialPunchBox
    {
        get
        {
            return null == NetManager.instance ? false : NetManager.instance.SpecialPunchBox;
        }
    }
    public bool SpecialShield
    {
        get
        {
            return null == NetManager.instance ? false : NetManager.instance.SpecialShield;
        }
    }
    public bool SpecialShuriken
    {
        get
        {
            return null == NetManager.instance ? false : NetManager.instance.SpecialShuriken;
        }

    }

    /// <summary>
    /// Horizontal gap only: positive while the racer is left of the winning point, negative once
    /// past it.
    /// </summary>
    public float DistanceFromWinningPoint
    {
        get
        {
            return WinningPoint.instance.transform.position.x - transform.position.x;
        }
    }

    /// <summary>
    /// Ping in seconds, capped at 1.5; for example 250 ms from PhotonNetwork gives 0.25, while 2000
    /// ms gives 2.0 and is capped to 1.5.
    /// </summary>
    public float m_AveragePing
    {
        get
        {
            float ping = 0.0f;
            // Only remote copies have m_NetworkRigidBody set (see Awake), so local racers fall
            // back to the client's own Photon ping.
            if (null != m_NetworkRigidBody)
            {
                ping = m_NetworkRigidBody.GetAveragePing();
            }
            else
            {
                //ping in milliseconds - convert to seconds
                ping = PhotonNetwork.GetPing() * 0.001f;
            }

            //cap the max ping at about 1.5sec so as to not make prediction too much off ... good for higher pings
            return (ping < 1.5f) ? ping : 1.5f;
        }
    }

    /// <summary>
    /// Tried in order: the local profile picture for "Player", the tutorial player info, then the
    /// photon owner's "av" custom property; empty string otherwise.
    /// </summary>
    public string GetAvatarURL
    {
        get
        {
            if (CompareTag("Player"))
            {
                return PlayerProfile.AvatarPictureURL;
            }
            else if (GameManager.Instance.m_IsPlayingTutorialMap)
            {
                return m_PlayerInfo.m_AvatarURL;
            }
            else if (null != photonView)
            {
                PhotonPlayer player = photonView.owner as PhotonPlayer;
                // The owner cast can yield null, in which case no property is read and the empty
                // string is returned.
                if (null != player)
                {
                    ExitGames.Client.Photon.Hashtable hashtable = player.customProperties;
                    // A null "av" entry falls through to the empty string instead of calling
                    // ToString on null.
                    if (null != hashtable["av"])
                    {
                        return hashtable["av"].ToString();
                    }
                }

                return string.Empty;
            }

            return string.Empty;
        }
    }

    #region overrides

    #region InBuiltMethods
    public void Awake()
    {
        // Base setup must run first; the rest of Awake reads effect objects it relies on.
        base.Awake();

        // Only non-local racers subscribe to "AddDecisionPoint" and load AI tuning data.
        if (!CompareTag("Player"))
        {
            Messenger.AddListener<DecisionMakingPoint>("AddDecisionPoint", AddDecisionPoint);

            // Default resource for non-Ghost racers outside single player; single player replaces
            // it with the resource mapped from the current level number.
            string levelName = "Level5";
            if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
            {
                levelName = AILevelManager.GetAILevelResourceNameFromLevel(LevelManager.GetLevelInfoByLevelNumber(GameManager.Instance.m_CurrentGamePlayLevelNumber));
            }
            else
            {
                photonView = PhotonView.Get(this);
                // Only copies owned by another client read NetworkRigidbody, which m_AveragePing
                // then prefers.
                if (!photonView.isMine)
                {
                    m_NetworkRigidBody = GetComponent<NetworkRigidbody>();
                }
            }
            
            if (CompareTag("Ghost"))
            {
                // Ghost racers always use the "LevelMultiplayer" tuning, whatever the game mode.
                aiVariables = Util.DeSerializeFromResource<AiVariables>("LevelMultiplayer");
            }
            else
            {
                aiVariables = Util.DeSerializeFromResource<AiVariables>(levelName);
            }

            // Pushes the loaded power decision list into GenericAiInterface, so the most recently
            // awoken racer's list is the one it holds.
            GenericAiInterface.PowerDecisionList(aiVariables.m_PowerDecisionList);
        }

        // Registered for every racer and removed again in OnDestroy.
        Messenger.AddListener<GameObject>("StartRace", StartEngine);
        Messenger.AddListener<GameObject>("ManagerInitiated", ManagerInitialized);

        m_Skeleton = GetComponent<SkeletonAnimationControl>();

        // m_ShieldObject, m_SpeedRunEffect and m_SuperSpeedRunEffect must be assigned, or these
        // lookups throw.
        m_ShieldSprite = m_ShieldObject.GetComponent<tk2dSpriteAnimator>();

        m_SpeedTrailRenderer = m_SpeedRunEffect.GetComponent<TrailRenderer>();
        m_SuperSpeedTrailRenderer = m_SuperSpeedRunEffect.GetComponent<TrailRenderer>();

        // Both trails start hidden; SuperRun switches on one of them and DeactivateSuperRun or
        // Fattify turns both off.
        m_SpeedTrailRenderer.enabled = false;
        m_SuperSpeedTrailRenderer.enabled = false;

        if (null != m_SpeechBubble)
        {
            // Index 0 is the bubble and index 1 its first child; ShowSpeechBubble and
            // HideSpeechBubble bail out unless both exist.
            m_speechRenderer = new Renderer[2];
            m_speechRenderer[0] = m_SpeechBubble.renderer;
            m_speechRenderer[1] = m_SpeechBubble.transform.GetChild(0).gameObject.renderer;
        }

    }

    public virtual void Start()
    {
        // Base setup runs before the tag-specific steps.
        BaseStart();
        if (CompareTag("Player"))
        {
            // In single player the local racer announces its spawn and takes the profile username;
            // in multiplayer its AIDodge helper is turned off and its indicator shown.
            if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
            {
                Messenger.Broadcast<GameObject>("PlayerSpawnComplete", gameObject);
                //move the player half a unit towards the screen on the Z axis
                transform.position += (-0.5f * Vector3.forward);
                m_PlayerInfo.m_sUserName = PlayerProfile.Username;
            }
            else
            {
                m_Dodger.GetComponent<AIDodge>().enabled = false;
                m_PlayerIndicator.SetActive(true);
            }
            
            // Pushes a rank that was already assigned before Start so the HUD shows it from the
            // first frame.
            if (null != HUDManager.Instance && m_iPlayerCurrentRank > 0)
            {
                HUDManager.Instance.UpdatePlayerRank(m_iPlayerCurrentRank);
            }
        }

        // Respawn time, platform distance and platform list are copied from the GameManager at
        // start.
        m_fRespawnTime = GameManager.Instance.m_fRespawnTime;
        m_fDistanceOnPlatform = GameManager.Instance.m_fDistanceOnPlatform;
        m_PlatformList = GameManager.Instance.m_CurrentLevelPlatformTransformList;

        m_fDecelerationFactor = Random.Range(0.1f, 0.2f);
        _AudioSourceControl = GetComponent<AudioSource>();

        // The tutorial map shows profile pictures for every racer from the start.
        if (GameManager.Instance.m_IsPlayingTutorialMap)
        {
            //set the profile pics
            m_FacebookPictureSetter.gameObject.SetActive(true);
            ShowFBPic();
        }
    }

    /// <summary>
    /// Picture, frame and speech bubble are wired before display; SetPictureFrame gets true only
    /// for the local "Player".
    /// </summary>
    public void ShowFBPic()
    {
        if (null != m_FacebookPictureSetter)
        {
            string avatarUrl = GetAvatarURL;
            m_FacebookPictureSetter.SetSpeechBubble(m_SpeechBubble);
            m_FacebookPictureSetter.gameObject.SetActive(true);
            m_FacebookPictureSetter.DisplayImage(avatarUrl);
            m_FacebookPictureSetter.SetPictureFrame(CompareTag("Player"));
        }
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<GameObject>("StartRace", StartEngine);
        Messenger.RemoveListener<GameObject>("ManagerInitiated", ManagerInitialized);
    }

    /// <summary>
    /// Handler for the "StartRace" message; AssignGameSpeed(100f) followed by GetToGivenSpeed(1.0f)
    /// is the same pair Update uses to restart a racer that was blocked.
    /// </summary>
    public virtual void StartEngine(GameObject arg1)
    {
        AssignGameSpeed(100f);

        GetToGivenSpeed(1.0f);
        m_bStartEngine = true;
        // Unity's overloaded equality makes a destroyed component compare equal to null, so the
        // tag-specific setup is skipped if the message reaches a destroyed racer.
        if (this != null)
        {
            if (CompareTag("Player"))
            {
                // Swaps the indicator sprite to "arrow" once the race starts.
                int arrowIndex = m_PlayerIndicator.GetComponent<tk2dSprite>().GetSpriteIdByName("arrow");
                m_PlayerIndicator.GetComponent<tk2dSprite>().spriteId = arrowIndex;
                PlayRunningSound();
            }
            else
            {
                //AI player can jump at the start of game
                SendMessage("ActivateObstacleJump", SendMessageOptions.DontRequireReceiver);
            }
        }
        
        // Enables Update's input and movement block.
        canControl = true;

        mPlayerMotor.playerState = PlayerStates.Run;

        if (m_PlayerTrailEffect != null)
        {
            EnablePlayerTrail(true);
        }

        if (m_GroundHitEffect != null)
        {
            // Unparenting leaves the ground hit effect at its world position instead of following
            // the racer.
            m_GroundHitEffect.transform.parent = null;
        }
    }

    private void Update()
    {
        // Input and normal movement run only while canControl is set; the podium walk below has
        // its own gate.
        if (canControl)
        {
            //Input jump using keyboard
            if (Input.GetKeyDown(KeyCode.Space) && canControl && !m_bFinishedRace)
            {
                Jump();
            }

            //Input power up using keyboard
            if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.LeftCommand) || Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightShift))
            {
                PowerUp();
            }

            if (!m_bFinishedRace)
            {
                //Input jump using touch
                for (int i = 0; i < Input.touchCount; i++)
                {

                    // Only touches that begin this frame count, and touches in the top 20% of the
                    // screen or during pause are ignored.
                    if (Input.GetTouch(i).phase == TouchPhase.Began)
                    {
                        int fingerId = Input.GetTouch(i).fingerId;

                        if (Input.GetTouch(i).position.y < Screen.height * 0.8f && GameManager.Instance.m_GameState != GameState.Pause)
                        {
                            // Right 45% jumps and left 45% fires power, leaving a dead zone: with
                            // a width of 1000, x above 550 jumps, x below 450 powers, and 450–550
                            // does nothing.
                            if (Input.GetTouch(i).position.x > Screen.width * 0.55f)
                            {
                                Jump();
                            }
                            if (Input.GetTouch(i).position.x < Screen.width * 0.45f)
                            {
                                PowerUp();
                            }
                        }
                    }
                }
                // Stuck check: horizontal velocity under 0.1 while the collision flags equal
                // exactly Sides (touching ground too does not match) and no speed effect is active
                // resets speed to 100; the next unblocked frame ramps back once.
                if (movement.velocity.x < 0.1f && controller.collisionFlags == CollisionFlags.Sides && !m_bSuperRun && !m_bFreeze && !m_bTimeFreezed)
                {
                    AssignGameSpeed(100f);
                    m_PlayerStopped = true;
                }
                else if (m_PlayerStopped)
                {
                    GetToGivenSpeed(1f);
                    m_PlayerStopped = false;
                }
            }

            // Normal movement waits for StartEngine and stops once the podium walk begins.
            if (m_bStartEngine && !m_bMoveToPodium)
            {
                CalculateMovement();
            }
        }

        // Podium walk: keep moving until x reaches m_vPosition.x, then stop control, disable this
        // component so Update no longer runs, snap to the target and pick the result.
        if (m_bMoveToPodium && canControl)
        {
            CancelRetainSpeed();
            m_ShieldObject.SetActive(false);
            if (m_CachedTransform.position.x >= (m_vPosition.x))
            {
                canControl = false;
                m_bMoveToPodium = false;
                enabled = false;
                _AudioSourceControl.Stop();
                m_CachedTransform.position = new Vector3(m_vPosition.x, m_vPosition.y, -0.5f);
                // Ranks 1–3 take Win and the rest take Lose; RunnerUp is never chosen here.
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
    #endregion //In Built Methods

    private void CreatePositionMarker()
    {
        // Cancels first so only one marker loop is ever scheduled, then reschedules itself every
        // 0.1 seconds.
        CancelInvoke("CreatePositionMarker");
        if (!m_ShowPlayerPathTrace)
            return;
        // While control is off no marker is dropped, but the loop keeps polling.
        if (!canControl)
        {
            Invoke("CreatePositionMarker", 0.1f);
            return;
        }
        GameObject o = (GameObject)Instantiate(m_PlayerPositionsMarker, m_CachedTransform.position, Quaternion.identity);
        o.transform.parent = m_PlayerPositionsMarkerContainer.transform;
        if (m_ShowJumpMarker)
        {
            m_ShowJumpMarker = false;
            o.GetComponentInChildren<tk2dTextMesh>().text = "Jump";
        }
        Invoke("CreatePositionMarker", 0.1f);
    }

    /// <summary>
    /// Ignored while the direction is reversed; the press time goes into jump.lastButtonTime for
    /// the movement code, and the HUD receives the jump count as it was before this press.
    /// </summary>
    public virtual void Jump()
    {
        if (m_bDirectionReversed)
            return;
        if (jump.doubleJump && jump.jumpCount < 2)
        {
            jump.lastTime = 0;
        }
        jump.lastButtonTime = Time.time;
        HUDManager.Instance.JumpButtonClicked(jump.jumpCount);
    }

    public virtual void SuperRun(float superRunTime)
    {
        // Boost speed is the initial speed times the super-run factor, e.g. 10 × 1.5 = 15.
        float superRunSpeed = mPlayerMotor.playerInitialSpeed * m_PlayerAttributes.m_fSuperRunFactor;
        SuperRun(superRunSpeed, superRunTime);
    }

    /// <summary>
    /// Three outcomes: a reversed racer only has the reversal cancelled; a frozen or time-frozen
    /// racer is unfrozen at normal speed with no boost; otherwise the boost runs for superRunTime.
    /// </summary>
    public virtual void SuperRun(float superRunSpeed, float superRunTime)
    {
        if (!m_bFreeze && !m_bTimeFreezed)
        {
            if (m_bDirectionReversed)
            {
                CancelReverseReaction();
                return;
            }

            // Cancelling the pending end first means a second boost restarts the timer from now
            // instead of ending early.
            CancelInvoke("DeactivateSuperRun");
            m_sPlayerState = "SuperRun";
            CancelRetainSpeed();
            if (Settings.IsSoundFxOn)
            {
                _AudioSourceControl.PlayOneShot(m_SpeedRun);
            }
            AssignGameSpeed(superRunSpeed);

            m_bSuperRun = true;

            // Only a duration exactly equal to the attribute's super-run time uses the normal
            // trail; any other duration, such as a special boost, shows the super trail.
            if (superRunTime == m_PlayerAttributes.m_fSuperRunTime)
            {
                m_SpeedTrailRenderer.enabled = true;
            }
            else
            {
                m_SuperSpeedTrailRenderer.enabled = true;
            }
            mPlayerMotor.playerState = PlayerStates.Run;

            Invoke("DeactivateSuperRun", (superRunTime));

        }
        else if (m_bFreeze || m_bTimeFreezed)
        {
            // Frozen branch: the power cures the freeze instead of boosting.
            CancelInvoke("DeactivateSuperRun");

            if (CompareTag("Player"))
            {
                // Only the local player clears an active time freeze through DeactivateTimeFreeze,
                // or otherwise turns off the global slow effect if one is showing.
                if (m_bTimeFreezed)
                    DeactivateTimeFreeze();
                else if (GameManager.Instance.m_TimeFreezeEffectActive)
                    Messenger.Broadcast<bool>("TimeSlowEffect", false);
            }

            if (m_bDirectionReversed)
            {
                CancelReverseReaction();
                return;
            }
            m_bFreeze = false;
            m_bTimeFreezed = false;
            m_sPlayerState = "Normal";
            AssignGameSpeed(mPlayerMotor.playerFreezeSpeed);
            GetToGivenSpeed(1.0f);
            mPlayerMotor.playerState = PlayerStates.Run;
        }
    }

    public virtual void DeactivateSuperRun()
    {
        // Also cancels pending calls so a direct call leaves no late timer running.
        CancelInvoke("DeactivateSuperRun");
        m_sPlayerState = "Normal";
        m_bSuperRun = false;
        GetToGivenSpeed(1.0f);
        mPlayerMotor.playerState = PlayerStates.Run;
        m_SuperSpeedTrailRenderer.enabled = false;
        m_SpeedTrailRenderer.enabled = false;
    }

    /// <summary>
    /// Freezes the racer for m_fFreezeTime; any running super run is dropped, and both trails are
    /// hidden.
    /// </summary>
    public virtual void Fattify()
    {
        CancelInvoke("DeactivateFattify");
        m_sPlayerState = "Fatified";

        if (Settings.IsSoundFxOn)
        {
            _AudioSourceControl.PlayOneShot(m_EggHit);
            // Pitch drops only when sound effects are on, while DeactivateFattify resets it to 1.0
            // either way.
            _AudioSourceControl.pitch = 0.5f;
        }

        CancelRetainSpeed();
        m_fFreezeSaveTime = Time.time;
        m_bFreeze = true;
        m_fFreezeTime = m_PlayerAttributes.m_fFreezeTime;
        m_SpeedTrailRenderer.enabled = false;
        m_SuperSpeedTrailRenderer.enabled = false;
        AssignGameSpeed(mPlayerMotor.playerFreezeSpeed);
        if (m_bSuperRun)
        {
            m_bSuperRun = false;
        }
        mPlayerMotor.playerState = PlayerStates.Freeze;
        Invoke("DeactivateFattify", m_PlayerAttributes.m_fFreezeTime);
    }
    /// <summary>
    /// Speed is restored only if no time freeze is still active; DeactivateTimeFreeze checks
    /// m_bFreeze the same way, so whichever effect ends last restores speed.
    /// </summary>
    public virtual void DeactivateFattify()
    {
        CancelInvoke("DeactivateFattify");
        m_bFreeze = false;
        m_sPlayerState = "Normal";
        if (!m_bTimeFreezed)
        {
            AssignGameSpeed(mPlayerMotor.playerFreezeSpeed);
            GetToGivenSpeed(1.0f);
        }
        mPlayerMotor.playerState = PlayerStates.Run;
        _AudioSourceControl.pitch = 1.0f;
    }

    /// <summary>
    /// Same jump bookkeeping as Jump, without the reversal check or HUD call, then runs
    /// CalculateMovement immediately.
    /// </summary>
    public virtual void Dodge()
    {

        if (jump.doubleJump && jump.jumpCount < 2)
        {
            jump.lastTime = 0;
        }
        jump.lastButtonTime = Time.time;
        CalculateMovement();
    }

    /// <summary>
    /// Records the slide start time, applies a jumper jump of 100 and aims speed at factor 0.1.
    /// </summary>
    public void Slide()
    {
        m_fSlideSavedTime = Time.time;
        m_bSlide = true;
        ApplyJumperJump(100);
        GetToGivenSpeed(0.1f);
    }

    /// <summary>
    /// A smaller rank number means moving ahead: going from 3 to 2 broadcasts {type, 3, 2, name},
    /// while dropping from 2 to 3 sends nothing.
    /// </summary>
    public virtual void SetPlayerRank(int rank)
    {
        if (rank < m_iPlayerCurrentRank)
        {
            object[] positionChangedMessageData = new object[] { m_sPlayerType, m_iPlayerCurrentRank, rank, m_PlayerInfo.m_sCharacterName };
            BroadcastMessage("PositionChanged", positionChangedMessageData, SendMessageOptions.DontRequireReceiver);
        }
        m_iPlayerCurrentRank = rank;
        // The HUD rank stops updating for the local player once the race is finished.
        if ((CompareTag("Player")) && !FinishedRace)
        {
            HUDManager.Instance.UpdatePlayerRank(rank);
        }
    }

    /// <summary>
    /// Only TimeFreeze is handled; it is ignored after finishing or when the racer is already
    /// time-frozen.
    /// </summary>
    public void Neutralize(PowerUpType type)
    {
        if (m_bFinishedRace)
            return;
        if (controller != null)
        {
            if (type == PowerUpType.TimeFreeze && !m_bTimeFreezed)
            {
                // An active shield absorbs the freeze and costs one hit; the deflection stat is
                // counted only if the racer has a stats entry.
                if (m_bShieldActive)
                {
                    ShieldDeactivated(true);
                    if (GameManager.Instance.m_GameStats.ContainsKey(m_PlayerInfo.m_sUserName))
                        GameManager.Instance.m_GameStats[m_PlayerInfo.m_sUserName].shield_deflections += 1;
                    return;
                }

                m_sPlayerState = "TimeFreezed";
               
                _AudioSourceControl.pitch = 0.5f;
                m_bTimeFreezed = true;
                m_TimeFreezeEffect.SetActive(true);
                if (CompareTag("Player") && null != m_PlayerIndicator)
                {
                    m_PlayerIndicator.active = false;
                }
                // Slows to the attributes' time-freeze factor, then restarts the end timer so
                // repeated hits do not stack timers.
                GetToGivenSpeed(m_PlayerAttributes.m_fTimeFreezeTimeFactor);
                CancelInvoke("DeactivateTimeFreeze");
                Invoke("DeactivateTimeFreeze", (float)m_PlayerAttributes.m_TimeFreezeTime);
            }
        }
    }

    public virtual void DeactivateTimeFreeze()
    {
        // The end of a time freeze always broadcasts TimeSlowEffect off and re-enables control,
        // even for racers who never lost it.
        CancelInvoke("DeactivateTimeFreeze");

        Messenger.Broadcast<bool>("TimeSlowEffect", false);

        m_TimeFreezeEffect.SetActive(false);
        // The indicator returns only when the speech bubble is hidden, since ShowSpeechBubble
        // hides it too.
        if (CompareTag("Player") && null != m_PlayerIndicator && !m_speechRenderer[0].enabled)
        {
            m_PlayerIndicator.active = true;
        }
        m_sPlayerState = "Normal";
        m_bTimeFreezed = false;
        canControl = true;
        _AudioSourceControl.pitch = 1.0f;

        // Speed is restored only when no fattify freeze remains.
        if (!m_bFreeze)
        {
            AssignGameSpeed(mPlayerMotor.playerFreezeSpeed);
            GetToGivenSpeed(1.0f);
        }
    }

    public virtual void ShieldActivated()
    {
        // The default shield blocks one hit for the attributes' shield time.
        ShieldActivated(1, m_PlayerAttributes.m_fShieldTime);
    }

    public virtual void ShieldActivated(int numOfHits, float shieldProtectionTime)
    {
        // Re-activating replaces the hit count and restarts the timeout rather than adding to
        // them.
        CancelInvoke("ShieldDestroy");
        _ShieldHits = numOfHits;
        m_fShieldSaveTime = shieldProtectionTime;
        m_bShieldActive = true;
        // More than one hit shows the "SuperShield" animation.
        if (_ShieldHits > 1)
        {
            m_ShieldSprite.Play("SuperShield");
        }
        else
        {
            m_ShieldSprite.Play("Shield");
        }
        Invoke("ShieldDestroy", shieldProtectionTime);
        m_sPlayerState = "ShieldActive";
    }

    /// <summary>
    /// Reached by timeout or by the last hit; in both cases the deflect sound plays if sound
    /// effects are on.
    /// </summary>
    public virtual void ShieldDestroy()
    {
        CancelInvoke("ShieldDestroy");
        m_bShieldActive = false;
        m_sPlayerState = "Normal";
        m_ShieldObject.SetActive(false);
        _ShieldHits = 0;
        if (Settings.IsSoundFxOn)
        {
            _AudioSourceControl.PlayOneShot(m_ShieldDeflect);
        }
    }

    /// <summary>
    /// Each hit costs one: with 2 hits, the first leaves 1 and switches to the normal "Shield"
    /// look, and the second destroys it; break particles play only when gotHit is true.
    /// </summary>
    public virtual void ShieldDeactivated(bool gotHit)
    {
        _ShieldHits--;
        if (_ShieldHits <= 0)
        {
            ShieldDestroy();
            if (gotHit)
            {
                m_ShieldBreakEffect.particleSystem.Play();
            }
        }
        else
        {
            m_ShieldSprite.Play("Shield");
        }
    }

    public virtual void ChangeState(PlayerStates state)
    {
        mPlayerMotor.playerState = state;
    }

    public virtual void ApplySpeedBoost()
    {
        SuperRun(m_PlayerAttributes.m_fSuperRunTime);
    }

    /// <summary>
    /// Fires the held power: tutorial gating first, then a per-type action, then tracking, and
    /// finally the slot is emptied and the HUD is updated.
    /// </summary>
    public virtual void PowerUp()
    {
        //if in tutorial level, powerup use is only allowed once it has been enabled
        if (GameManager.Instance.m_IsPlayingTutorialMap)
        {
            if (CompareTag("Player") && (InGameTutorialMessageHandler.Instance.m_EnablePlayerPowerUpUse == false))
                return; //player power not allowed
            if (CompareTag("Ghost") && (InGameTutorialMessageHandler.Instance.m_EnableAIPowerUpUse == false))
                return;//ai power not allowed
        }
        if (PowerUpType.None == m_CurrentPower.m_PowerType)
        {
            return;
        }
        if (m_CurrentPower.m_PowerType == PowerUpType.SuperRun)
        {
            SuperRun(m_PlayerAttributes.m_fSuperRunTime);
        }
        else if (m_CurrentPower.m_PowerType == PowerUpType.Egg)
        {
            GameObject egg = (GameObject)Instantiate(m_FreezeBulletPrefab, m_BulletSpawnPoint.position, m_BulletSpawnPoint.rotation);
            Physics.IgnoreCollision(egg.collider, gameObject.collider);
            BulletBase b = egg.GetComponent<BulletBase>();
            b.PlayerName = m_PlayerInfo.m_sPlayerName;
            b.m_PowerType = PowerUpType.Egg;
            b.m_vDirection = movement.direction;
            // Egg speed adds the racer's speed to three times the egg speed, e.g. 5 × 3 + 12 = 27.
            b.m_fMoveSpeed = m_PlayerAttributes.m_EggSpeed * 3.0f + GetSpeed();
            b.m_PlayerFiredThisPower = this;
            if (Settings.IsSoundFxOn)
            {
                _AudioSourceControl.PlayOneShot(m_EggThrow);
            }
        }
        else if (m_CurrentPower.m_PowerType == PowerUpType.HomingRocket)
        {
            // NameToLayer gives a layer index and the shift turns it into a mask, e.g. layer 9
            // becomes 512.
            int layerMask = LayerMask.NameToLayer("Ghost");
            int layer = 1 << layerMask;
            RaycastHit hit;

            // The capsule runs from three heights below the controller centre to seven above it
            // and is swept right up to 5000 units to find the first Ghost collider ahead.
            Vector3 p1 = m_CachedTransform.position + controller.center + Vector3.up * -controller.height * 3f;
            Vector3 p2 = p1 + Vector3.up * controller.height * 10;
            Physics.CapsuleCast(p1, p2, controller.radius, Vector3.right, out hit, 5000.0f, layer);

            GameObject egg = (GameObject)Instantiate(m_RocketPrefab, m_BulletSpawnPoint.position, m_BulletSpawnPoint.rotation);
            Physics.IgnoreCollision(egg.collider, gameObject.collider);
            BulletBase b = egg.GetComponent<BulletBase>();
            b.PlayerName = m_PlayerInfo.m_sPlayerName;
            b.m_PowerType = PowerUpType.HomingRocket;
            b.m_fMoveSpeed = m_PlayerAttributes.m_EggSpeed + GetSpeed();
            b.m_InAirSpeed = GetRocketInAirSpeed();
            b.m_PlayerFiredThisPower = this;

            // On a miss the hit has no collider, and the rocket flies along the movement direction
            // with no target.
            if (null != hit.collider)
            {
                b.m_Target = hit.collider.gameObject;
                b.m_vDirection = (b.m_Target.transform.position - m_CachedTransform.position).normalized;
            }
            else
            {
                b.m_vDirection = movement.direction;
            }

            if (Settings.IsSoundFxOn)
            {
                _AudioSourceControl.PlayOneShot(m_RocketLaunch);
            }
        }
        else if (m_CurrentPower.m_PowerType == PowerUpType.PortalGun)
        {
            GameObject egg = (GameObject)Instantiate(m_PortalPrefab, m_BulletSpawnPoint.position, m_BulletSpawnPoint.rotation);
            Physics.IgnoreCollision(egg.collider, gameObject.collider);
            PortalBase b = egg.GetComponent<PortalBase>();
            b.PlayerName = m_PlayerInfo.m_sPlayerName;
            b.m_PlayerPosition = transform.position;
            b.m_vDirection = movement.direction;
            b.m_fMoveSpeed = m_PlayerAttributes.m_PortalSpeed;
            // Portals always get a fixed 6-second lifetime.
            b.m_fDestroyTime = 6.0f;
            b.m_PlayerFiredThisPower = this;
            if (Settings.IsSoundFxOn)
            {
                _AudioSourceControl.PlayOneShot(m_PortalThrow);
            }
        }
        else if (m_CurrentPower.m_PowerType == PowerUpType.Shield)
        {
            ShieldActivated();
            m_ShieldObject.SetActive(true);
            if (Settings.IsSoundFxOn)
            {
                _AudioSourceControl.PlayOneShot(m_ShieldUse);
            }
        }
        else if (m_CurrentPower.m_PowerType == PowerUpType.Trap)
        {
            GameObject trapObject = (GameObject)Instantiate(m_TrapPrefab, m_BulletSpawnPoint.position, m_BulletSpawnPoint.rotation);
            TrapBase trap = trapObject.GetComponentInChildren<TrapBase>();
            // Tells this racer's other components that a trap junction was used.
            gameObject.SendMessage("UsedTrapJunction", SendMessageOptions.DontRequireReceiver);
            trap.m_PlayerName = m_PlayerInfo.m_sPlayerName;
            trap.m_PlayerFiredThisPower = this;
            trap.PunchForce = m_PlayerAttributes.m_PunchForce;
            trapObject.BroadcastMessage("IgnorePlayerCollision", gameObject.GetComponent<PlayerController>(), SendMessageOptions.DontRequireReceiver);
            if (Settings.IsSoundFxOn)
            {
                _AudioSourceControl.PlayOneShot(m_PunchBoxThrow);
            }
        }
        else if (m_CurrentPower.m_PowerType == PowerUpType.TimeFreeze)
        {
            // Time freeze is applied through GameManager.Neutralizer, and the firing racer sets
            // m_bIgnoreTimeScale.
            NeutralizerObject neutralizerobj = new NeutralizerObject();
            neutralizerobj.m_Player = this;
            m_bIgnoreTimeScale = true;
            neutralizerobj.m_PowerType = PowerUpType.TimeFreeze;
            GameManager.Instance.Neutralizer(neutralizerobj);
            if (null != HUDManager.Instance)
            {
                HUDManager.Instance.PlayTimeFreezeEffect();
            }
            CameraControl.instance.PlaySoundEffect(m_TimeFreezeSound);
        }
        

        // Tracks every power used, including types with no branch above.
        m_EventTracker.PowerUsed(m_CurrentPower.m_PowerType);

        // Cancels any PowerUp call queued with Invoke, because the slot is emptied next.
        CancelInvoke("PowerUp");

        if (CompareTag("Player") && PowerUpType.None != m_CurrentPower.m_PowerType)
        {
            HUDManager.Instance.PlayPowerTapAnim();
        }

        m_CurrentPower = new Power();
        if (CompareTag("Player"))
        {
            HUDManager.Instance.PowerChanged(m_CurrentPower.m_PowerType);
        }
    }

    /// <summary>
    /// Requires a GameStats entry under the racer's username; the dictionary indexer throws
    /// otherwise, unlike the ContainsKey check in Neutralize.
    /// </summary>
    public virtual void AssignNewPower(Power power)
    {
        m_CurrentPower = power;
        if (CompareTag("Player"))
        {
            HUDManager.Instance.PowerChanged(power.m_PowerType);
        }
        GameStats stat =  GameManager.Instance.m_GameStats[m_PlayerInfo.m_sUserName];
        stat.total_powers_collected += 1;
        // Each type also bumps its own counter; HomingRocket counts only toward the total.
        switch (power.m_PowerType)
        {
            case PowerUpType.Egg:
                stat.egg_collected += 1;
                break;
            case PowerUpType.PortalGun:
                stat.portal_collected += 1;
                break;
            case PowerUpType.Shield:
                stat.shield_collected += 1;
                break;
            case PowerUpType.SuperRun:
                stat.speedrun_collected += 1;
                break;
            case PowerUpType.TimeFreeze:
                stat.time_freeze_collected += 1;
                break;
            case PowerUpType.Trap:
                stat.punchbox_collected += 1;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Clears the effect flags directly rather than through the Deactivate* methods, then returns
    /// the motor to Run and stops blinking.
    /// </summary>
    public void ResetPlayerState()
    {
        if (m_bSuperRun)
        {
            m_bSuperRun = false;
        }
        if (m_bFreeze)
        {
            m_bFreeze = false;
        }
        if (m_bShieldActive)
        {
            m_bShieldActive = false;
            m_ShieldObject.SetActive(false);
        }
        mPlayerMotor.playerState = PlayerStates.Run;

        StopPlayerBlinking();
    }

    public void SetData(PodiumData data)
    {
        m_PodiumData = data;
    }

    /// <summary>
    /// Win, RunnerUp and Lose share the same steps and differ only in the motor state: multiplayer
    /// detaches the visuals and queues a taunt, and the tutorial detaches the profile picture.
    /// </summary>
    public void Win()
    {
        mPlayerMotor.playerState = PlayerStates.Won;
        if (GameManager.Instance.m_GameMode == GameMode.Multiplayer)
        {
            ResetPrefab();
            SetPostRaceTaunt();
        }
        else if (GameManager.Instance.m_IsPlayingTutorialMap)
        {
            //detach the profile picture
            m_FacebookPictureSetter.transform.parent = null;
            m_FacebookPictureSetter.ShowProfilePicsOnRaceFinish(m_SpeechBubble);
        }

        if (null != m_PlayerTrailEffect)
        {
            EnablePlayerTrail(false);
        }
    }

    public void RunnerUp()
    {
        mPlayerMotor.playerState = PlayerStates.RunnerUp;
        if (GameManager.Instance.m_GameMode == GameMode.Multiplayer)
        {
            ResetPrefab();
            SetPostRaceTaunt();
        }
        else if (GameManager.Instance.m_IsPlayingTutorialMap)
        {
            //detach the profile picture
            m_FacebookPictureSetter.transform.parent = null;
            m_FacebookPictureSetter.ShowProfilePicsOnRaceFinish(m_SpeechBubble);
        }

        if (null != m_PlayerTrailEffect)
        {
            EnablePlayerTrail(false);
        }
    }

    public void Lose()
    {
        mPlayerMotor.playerState = PlayerStates.Lost;

        if (GameManager.Instance.m_GameMode == GameMode.Multiplayer)
        {
            ResetPrefab();
            SetPostRaceTaunt();
        }
        else if (GameManager.Instance.m_IsPlayingTutorialMap)
        {
            //detach the profile picture
            m_FacebookPictureSetter.transform.parent = null;
            m_FacebookPictureSetter.ShowProfilePicsOnRaceFinish(m_SpeechBubble);
        }


        if (null != m_PlayerTrailEffect)
        {
            EnablePlayerTrail(false);
        }
    }

    /// <summary>
    /// Re-stacks the name tag and picture and then unparents them with the body, so they stay in
    /// place at the podium.
    /// </summary>
    private void ResetPrefab()
    {
        if (null == m_Body)
        {
            return;
        }

        // Local player: the picture goes 73 above the indicator and the bubble 50 above the
        // picture, e.g. indicator y 100 gives 173 and 223; the indicator is detached too.
        if (CompareTag("Player") && null != m_PlayerIndicator)
        {
            m_PlayerIndicator.SetActive(true);
            //reset position of shenanigan and run name tag
            Vector3 pos = m_FacebookPictureSetter.transform.localPosition;
            pos.y = m_PlayerIndicator.transform.localPosition.y + 73;
            m_FacebookPictureSetter.transform.localPosition = pos;

            pos = m_SpeechBubble.transform.localPosition;
            pos.y = m_FacebookPictureSetter.transform.localPosition.y + 50;
            m_SpeechBubble.transform.localPosition = pos;
            m_PlayerIndicator.transform.parent = null;
        }
        else
        {
            if (null != m_FacebookPictureSetter)
            {
                //reset position of shenanigan and run name tag
                Vector3 pos = m_FacebookPictureSetter.transform.localPosition;
                // Other racers use fixed local heights of 187 for the picture and 271 for the
                // bubble.
                pos.y = 187.0f;
                m_FacebookPictureSetter.transform.localPosition = pos;
                
                pos = m_SpeechBubble.transform.localPosition;
                pos.y = 271.0f;
                m_SpeechBubble.transform.localPosition = pos;

            }
        }

        m_Body.transform.parent = null;
        m_SpeechBubble.transform.parent = null;

        //detach the profile picture
        m_FacebookPictureSetter.transform.parent = null;
        m_FacebookPictureSetter.ShowProfilePicsOnRaceFinish(m_SpeechBubble);
    }

    public void MakePlayerBlink()
    {
        // Blinking never starts after finishing and is not restarted while already running.
        if (!FinishedRace && !m_Skeleton.m_IsBlinking)
        {
            m_Skeleton.BlinkPlayer();
        }
    }

    public void StopPlayerBlinking()
    {
        if (m_Skeleton.m_IsBlinking)
        {
            m_Skeleton.RemoveBlinking();
        }
    }

    public void StopPlayerGradually()
    {
        // Lower placings start slower, as rank 1 keeps full speed, rank 2 keeps 0.75 and rank 4
        // keeps 0.25, before decaying toward zero at a random interval.
        float factor = 1 - ((m_iPlayerCurrentRank - 1) / 4f);// player stops more if rank is more [{1 - ((Rank-1)/numOfPlayers)} * initialSpeed]  
        AssignGameSpeed(mPlayerMotor.playerInitialSpeed * factor);
        m_fDecelerationFactor = Random.Range(0.2f, 0.5f);
        ChangeRetainInvokeInterval(m_fDecelerationFactor);
        GetToGivenSpeed(0);
    }

    public void ShowSpeechBubble(string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return;
        }
        // Uses a 2-second default duration.
        ShowSpeechBubble(message, 2.0f);
    }

    public void ShowSpeechBubble(string message, float duration)
    {
        // Does nothing unless there is a message and both bubble renderers exist.
        if (string.IsNullOrEmpty(message)
            || null == m_SpeechBubble
            || null == m_speechRenderer
            || m_speechRenderer.Length < 2
            || null == m_speechRenderer[0]
            || null == m_speechRenderer[1])
        {
            return;
        }

        m_speechRenderer[0].enabled = true;
        m_speechRenderer[1].enabled = true;
        if (CompareTag("Player") && null != m_PlayerIndicator)
        {
            // The indicator is hidden only when no profile picture is showing in its place.
            if (null == m_FacebookPictureSetter || !m_FacebookPictureSetter.gameObject.activeInHierarchy)
            {
                m_PlayerIndicator.active = false;
            }
        }

        tk2dTextMesh mesh = m_SpeechBubble.GetComponentInChildren<tk2dTextMesh>();
        if (null != mesh)
        {
            mesh.text = message;
            mesh.Commit();
        }
       
        // HideSpeechBubble cancels every pending hide, so a second message shown 1 second after a
        // 2-second one disappears with the first hide, 1 second later.
        Invoke("HideSpeechBubble", duration);
    }

    public void HideSpeechBubble()
    {
        CancelInvoke("HideSpeechBubble");
        if (null == m_speechRenderer
            || m_speechRenderer.Length < 2
            || null == m_speechRenderer[0]
            || null == m_speechRenderer[1])
        {
            return;
        }

        m_speechRenderer[0].enabled = false;
        m_speechRenderer[1].enabled = false;

        // Restores the local player's indicator that ShowSpeechBubble may have hidden.
        if (CompareTag("Player") && null != m_PlayerIndicator)
        {
            m_PlayerIndicator.active = true;
        }
    }

    public void MoveToPodium()
    {
        // Sets freeze speed and the freeze flag only, without starting the podium walk.
        AssignGameSpeed(mPlayerMotor.playerFreezeSpeed);
        m_bFreeze = true;
    }

    private void SetPostRaceTaunt()
    {
        if (null != NetManager.instance && null != photonView)
        {
            string taunt = string.Empty;
            PhotonPlayer player = photonView.owner as PhotonPlayer;
            ExitGames.Client.Photon.Hashtable hashtable = player.customProperties;

            // Rank 1 uses "tf", rank 2 "ts", and ranks 3 and 4 both use "tl"; other ranks get no
            // taunt, and a null property becomes empty through ??.
            switch (m_iPlayerCurrentRank)
            {
                case 1:
                    taunt = (hashtable["tf"] ?? string.Empty).ToString();
                    break;
                case 2:
                    taunt = (hashtable["ts"] ?? string.Empty).ToString();
                    break;
                case 3:
                    taunt = (hashtable["tl"] ?? string.Empty).ToString();
                    break;
                case 4:
                    taunt = (hashtable["tl"] ?? string.Empty).ToString();
                    break;
            }

            if (!string.IsNullOrEmpty(taunt))
            {
                PostRaceTauntElements elements = new PostRaceTauntElements();
                elements.m_PlayerName = m_PlayerInfo.m_sUserName;
                elements.m_Taunt = taunt;
                elements.m_SpeechBubble = m_SpeechBubble;
                NetManager.instance.m_PostRaceTaunts.Add(elements);
            }

            // Runs after every racer finishes, whether or not this one added a taunt.
            NetManager.instance.ShowPostRaceTaunts();
        }
    }


    //Finish Race
    [RPC]
    public void SetPodiumPosition(float x, float y, float z)
    {

        // Finish handling for a podium position: local and AI racers also reset time-freeze
        // visuals, store points and stop the camera after a delay, while ghosts are only pointed
        // right and sent to the podium.
        if (CompareTag("Player") || CompareTag("AIPlayer"))
        {
            m_vPosition = new Vector3(x, y, z);
            // The state is saved before ResetPlayerState forces Run, because the camera delay
            // depends on it.
            PlayerStates savedState = mPlayerMotor.playerState;
            ResetPlayerState();
            FinishedRace = true;
            m_bMoveToPodium = true;
            // Moves to the podium at twice the freeze speed, with m_bFreeze set.
            AssignGameSpeed(mPlayerMotor.playerFreezeSpeed * 2f);
            m_bFreeze = true;
            m_TimeFreezeEffect.SetActive(false);

            //Reset "time freeze" effects.
            if (m_bTimeFreezed || GameManager.Instance.m_TimeFreezeEffectActive)
            {
                Messenger.Broadcast<bool>("TimeSlowEffect", false);
            }

            m_CurrentPower.m_PowerType = PowerUpType.None;
            CancelInvoke("PowerUp");

            GameManager.m_PlayerStats.m_iTotalPointsScored = m_iPointsCollected;

            CameraControl.instance.m_RaceFinished = true;

            // An airborne finish waits 1.5 seconds before stopping the camera, and a grounded one
            // waits 0.5 seconds.
            if (savedState == PlayerStates.Jump || savedState == PlayerStates.Bounced || !controller.isGrounded)
            {
                Invoke("StopCameraAfterRaceOver", 1.5f);
            }
            else
            {
                Invoke("StopCameraAfterRaceOver", 0.5f);
            }
        }
        else if (CompareTag("Ghost"))
        {
            //ghost
            m_vPosition = new Vector3(x, y, z);
            ResetPlayerState();
            FinishedRace = true;
            m_bMoveToPodium = true;
            movement.direction = Vector3.right;
            // Ghosts also have the last jump press moved far into the past and any direction
            // reversal cleared.
            jump.lastButtonTime = -10;
            m_bDirectionReversed = false;
            AssignGameSpeed(mPlayerMotor.playerFreezeSpeed * 2f);
            m_bFreeze = true;
            m_TimeFreezeEffect.SetActive(false);
            m_CurrentPower.m_PowerType = PowerUpType.None;
            CancelInvoke("PowerUp");
        }
    }

    private void StopCameraAfterRaceOver()
    {
        CancelInvoke("StopCameraAfterRaceOver");
        Messenger.Broadcast<GameObject>("StopCamera", gameObject);
    }

    public void MovePlayerToFinishLine(Vector3 finishPoint)
    {

        // StopCoroutine with a string stops only a coroutine started by that name.
        StopCoroutine("Spawn");
        if (m_bDirectionReversed)
        {
            m_bDirectionReversed = false;
        }
        canControl = true;
        movement.verticalSpeed = 0.0f;
        m_CurrentPower.m_PowerType = PowerUpType.None;

        //Reset "time freeze" effects.
        if (CompareTag("Player") || CompareTag("AIPlayer"))
        {
            if (GameManager.Instance.m_TimeFreezeEffectActive)
            {
                Messenger.Broadcast<bool>("TimeSlowEffect", false);
            }
        }

        // The offset is taken before the teleport so the parallax background can be shifted by the
        // same distance.
        Vector3 offsetPosition = finishPoint - m_CachedTransform.position; //offset between the finish point and the current position
        m_CachedTransform.position = finishPoint;

        if (CompareTag("Player"))
        {
            CameraControl.instance.enabled = true;
            Vector3 cameraPosition = CameraControl.instance.m_ThisTransform.position;
            // The camera x is put half the screen width in pixels left of the finish point, e.g.
            // 640 to the left at a width of 1280.
            cameraPosition.x = (finishPoint.x - (Screen.width * 0.5f));
            cameraPosition.y = finishPoint.y;
            CameraControl.instance.m_ThisTransform.position = cameraPosition;
        }


        // Sets both finish flags but not m_bMoveToPodium, so the podium walk waits for
        // SetPodiumPosition.
        FinishedRace = true;
        ForcedFinishRace = true;
        ResetPlayerState();
        
        AssignGameSpeed(mPlayerMotor.playerFreezeSpeed * 2f);

        if (CompareTag("Player"))
        {
            CameraControl.instance.MoveParallaxBGToFinishLine(offsetPosition);
        }

    }

    public void EnablePlayerTrail(bool isEnabled)
    {
        if (m_PlayerTrailEffect != null)
        {
            m_PlayerTrailEffect.SetActive(isEnabled);
        }
    }

    /// <summary>
    /// Empty virtual hooks for subclasses to override.
    /// </summary>
    public virtual void OnMapLoad()
    {
    }

    public virtual void AiCalculate()
    {
    }

    /// <summary>
    /// Handler for "ManagerInitiated"; Obstacle, JumpPoint and PlatformCheckPoint share the gap
    /// decision list, but each gets its own DecisionManager.
    /// </summary>
    public virtual void ManagerInitialized(GameObject go)
    {

        m_PlatformList = GameManager.Instance.m_CurrentLevelPlatformTransformList;
        decisionManagers = new Dictionary<ObjectType, DecisionManager>()
        {
            {ObjectType.Obstacle,new DecisionManager(aiVariables.m_GapDecisionList)},
            {ObjectType.PowerUp,new DecisionManager(AIManager.instance.m_PowerUpsDecision)},
            {ObjectType.Jumper,new DecisionManager(aiVariables.m_JumperDecisionList)},
            {ObjectType.JumpPoint,new DecisionManager(aiVariables.m_GapDecisionList)},
            {ObjectType.PlatformCheckPoint,new DecisionManager(aiVariables.m_GapDecisionList)},
            {ObjectType.Trap,new DecisionManager(aiVariables.m_TrapDecisionList)},
        };
        // Existing points are fed in now, and later ones arrive through the "AddDecisionPoint"
        // message for non-local racers.
        PopulateDecisionList(gameObject);
        m_TrapJunctionList = AIManager.instance.m_TrapJunction;
    }

    void PopulateDecisionList(GameObject go)
    {
        m_PlatformList = GameManager.Instance.m_CurrentLevelPlatformTransformList;
        AIManager.instance.m_ListofDecisionMakingPoints.ForEach(AddDecisionPoint);
    }

    /// <summary>
    /// Points whose type has no manager are dropped; the rest are cloned so each racer's decision
    /// is made on its own copy.
    /// </summary>
    public void AddDecisionPoint(DecisionMakingPoint point)
    {
        if (decisionManagers != null && decisionManagers.ContainsKey(point.m_ObjectType))
        {
            DecisionMakingPoint clonedPoint = new DecisionMakingPoint(point.m_GlobalPosition, point.m_AssociatedTransform, point.m_ObjectType);

            decisionManagers[clonedPoint.m_ObjectType].TakeDecision(clonedPoint);
            m_LevelDecisionsList.Add(clonedPoint);
        }
    }

    public void PlayRocketHitAnimation(){
        if (Settings.IsSoundFxOn)
        {
            _AudioSourceControl.PlayOneShot(m_RocketHit);
        }

        // Forces an already-active effect through a disable and enable cycle so it plays again
        // from the start.
        if (m_RocketHitEffect.active){
            m_RocketHitEffect.active = false;
        }
        m_RocketHitEffect.active = true;
    }
    #endregion
}
