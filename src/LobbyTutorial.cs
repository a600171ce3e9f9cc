/*
 * Runs a scripted tutorial lobby that imitates matchmaking against AI opponents. Start puts the
 * local profile plus three randomly named AI players into the shared GameManager lobby list, lays
 * out the podium grid and taunt bar, and shows a searching status. Timed Invoke calls then drive
 * the flow: after three seconds OnJuneLobbyJoined fills podiums from index 1 onward, a second
 * later StartGame begins a one-second countdown, and GameStarting switches GameManager to gameplay
 * on the tutorial level. Lobby list index i is shown on podium widget i, and Start treats widget 0
 * as the local player's. Taunt buttons show the player's chosen taunt, or a fixed fallback, in the
 * local speech bubble.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyTutorial : MonoBehaviour 
{
	#region PublicVariables

	public UITexture m_BackgroundTexture;
	/// <summary>
	/// Name and avatar pairs for AI opponents. Start fills the list and removes each pair as it is
	/// used, so the three opponents get distinct entries.
	/// </summary>
	public List<KeyValuePair<string, string>> m_AIUserDetails;

	public GameObject m_StartGameButton;
    public UILabel m_Status;
	public GameObject m_BackButton;
	public UIGrid m_PlayersGrid;
    /// <summary>
    /// Podium widgets in display order. Widget i shows GameManager.Instance.m_LobbyPlayers[i], so
    /// there must be at least as many widgets as lobby players (four).
    /// </summary>
    public List<ConnectedPlayersWidget> m_ConnectedPlayerNames = new List<ConnectedPlayersWidget>();
    public AlertPopupScript m_Popup;
    #endregion

    #region PrivateVariables  
	/// <summary>
	/// Countdown value shown by GameStarting. Each call displays it and then decrements it, and the
	/// level change fires on the call that brings it to 1.
	/// </summary>
	int m_GameStartCounter = 5;
	string m_sStatusText;
	int m_SelectedLevelNumber;
	bool m_UserTappedBackbutton;

  private ConnectedPlayersWidget m_MyPlayerWidget;

  // Taunt variables
  public GameObject m_TauntsGrid;
  public GameObject m_GreetingsTauntButton;
  public GameObject m_BragTauntButton;
  public GameObject m_InsultTauntButton;
  public GameObject m_FarewellTauntButton;

  public GameObject m_MainPlayerSpeechBubble;
  // Taunt variables

  public double m_GameStartTime;
  public GameObject m_Panel;
  bool m_PlayerInstantiationStarted;

  bool m_GameStartInitiated;
	public JuneLobbyState m_LobbyState;
  public GameObject m_MainPlayerContainer;
	/// <summary>
	/// Set by OnJuneLobbyJoined so that a repeated call neither refills the podiums nor schedules
	/// StartGame a second time.
	/// </summary>
	bool m_EnterRoomCalled = false;
  #endregion

  #region MonoBehaviourMethods
    int TUTORIAL_LEVEL_ID;
  /// <summary>
  /// The call order at the end matters: the lobby list must be complete before
  /// InitiateQuickRaceLobby schedules OnJuneLobbyJoined, which reads it through RefreshPodium.
  /// </summary>
  void Start()
  {
        TUTORIAL_LEVEL_ID = LevelManager.GetTutorialLevel.LevelNumber;
	m_AIUserDetails = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Felix", "BotPic_01"),
                                                       new KeyValuePair<string, string>("Lucas", "BotPic_02"),
                                                       new KeyValuePair<string, string>("Bruce", "BotPic_03"), 
                                                       new KeyValuePair<string, string>("Percy", "BotPic_04"),
                                                       new KeyValuePair<string, string>("Pete", "BotPic_05"), 
                                                       new KeyValuePair<string, string>("Walter", "BotPic_06"),
                                                       new KeyValuePair<string, string>("Rudy", "BotPic_07"), 
                                                       new KeyValuePair<string, string>("Clinton", "BotPic_08"),
                                                       new KeyValuePair<string, string>("Lisa", "BotPic_09") };
        GameManager.Instance.m_CurrentGamePlayLevelNumber = TUTORIAL_LEVEL_ID;
    GameManager.SetBackButtonPressedCallback(BackButtonPressed);
    GameManager.Instance.m_GameState = GameState.Menu;
    GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
    
    AddEventListeners();

    // Clearing first puts the local player at index 0, which matches podium widget 0 used by
    // SetCharacter.
    GameManager.Instance.m_LobbyPlayers.Clear();
    LevelInfo levelInfo = LevelManager.GetLevelInfoByLevelNumber(GameManager.Instance.m_CurrentGamePlayLevelNumber);

    // Add self as first player
    GameManager.Instance.m_LobbyPlayers.Add(new PlayerInfo
    {
      m_sCharacterName = PlayerProfile.CurrentCharacterName,
      m_sCharacterAtlas = PlayerProfile.CurrentCharacterAtlas,
      m_sCharacterColor = PlayerProfile.CurrentCharacterColor,
      m_sUserName = PlayerProfile.Username,
      m_sPlayerName = PlayerProfile.Username,
      m_AvatarURL = PlayerProfile.AvatarPictureURL
    });

	// Add AI Players
	int currentUserIndex = 1;
	string currentUserName = string.Empty;
	string currentUserAvatar = string.Empty;
	// Loops until the lobby holds four players, the local player plus three AI, drawing one name
	// pair per pass.
	while(GameManager.Instance.m_LobbyPlayers.Count < 4)
	{
		int randomUserIndex = UnityEngine.Random.Range(0, m_AIUserDetails.Count-1);

		var randomUser = m_AIUserDetails[randomUserIndex];

		currentUserName = randomUser.Key;
		currentUserAvatar = randomUser.Value;

		// Removing the drawn pair keeps later passes from repeating a name.
		m_AIUserDetails.Remove(randomUser);

      // The AI's character setup comes from the map's AI configuration and is given the current
      // lobby list. Only the displayed name and avatar are overwritten from the drawn pair.
      var player = AILevelManager.GetAIForMap(levelInfo.MapName, GameManager.Instance.m_LobbyPlayers);

		player.m_sPlayerName = currentUserName;
		player.m_AvatarURL = currentUserAvatar;

      GameManager.Instance.m_LobbyPlayers.Add(player);
	}

    // Stays hidden. The countdown is started by StartGame calling StartGameClicked directly.
    m_StartGameButton.SetActive(false);
    m_LobbyState = JuneLobbyState.None;
	AdjustGridPositions();
    SetCharacter();
    InitiateQuickRaceLobby();
    AdjustTauntButtonsScale();
  }

  /// <summary>
  /// Registered with GameManager in Start as the hardware back callback. Unlike BackButtonClicked,
  /// it logs no event.
  /// </summary>
  void BackButtonPressed()
  {
    SceneManager.PopScene();
  }

  void AddEventListeners()
  {
    UIEventListener.Get(m_BackButton).onClick += BackButtonClicked;
    UIEventListener.Get(m_StartGameButton).onClick += StartGameClicked;

    UIEventListener.Get(m_GreetingsTauntButton).onClick += GreetingsTauntButtonsOnTap;
    UIEventListener.Get(m_FarewellTauntButton).onClick += FarewellTauntButtonsOnTap;
    UIEventListener.Get(m_BragTauntButton).onClick += BragTauntButtonsOnTap;
    UIEventListener.Get(m_InsultTauntButton).onClick += InsultTauntButtonsOnTap;
  }

  void ShowSpeech(string message)
  {
    ShowBubbleMessage(m_MyPlayerWidget, message);
  }

	void OnDestroy () 
  {
  }

  #endregion

  void AdjustGridPositions()
  {
	// Fits about four podiums across the background. For example, a width of 1024 gives cells of
	// about 243.8, and x = 1024 * 0.05 = 51.2.
	m_PlayersGrid.cellWidth = m_BackgroundTexture.width/4.2f;
	m_PlayersGrid.Reposition();

	Vector3 playersGridPos = m_PlayersGrid.transform.localPosition;
	playersGridPos.x = m_BackgroundTexture.width * 0.05f;
	m_PlayersGrid.transform.localPosition = playersGridPos;

	// Pinning the tween's from and to x to the computed x means the slide-in moves only along y/z
	// and does not undo the horizontal placement.
	TweenPosition playersGridTween = m_PlayersGrid.GetComponent<TweenPosition>();
	Vector3 fromTweenPos = playersGridTween.from;
	fromTweenPos.x = playersGridPos.x;
	playersGridTween.from = fromTweenPos;
	Vector3 toTweenPos = playersGridTween.to;
	toTweenPos.x = playersGridPos.x;
	playersGridTween.to = toTweenPos;

  }  

  /// <summary>
  /// Binds widget 0 as the local player's podium and dresses it with the current character. If the
  /// front skeleton is missing, it logs and returns before setting the name, avatar or colour.
  /// </summary>
  void SetCharacter()
  {
    m_MyPlayerWidget = m_ConnectedPlayerNames[0];
  
    // Set Main player front animation
    SkeletonDataAsset mySkeletonData = AssetManager.Instance.GetSkeletonDataForFrontCharacter(PlayerProfile.CurrentCharacter.CharacterAtlas);
		if(mySkeletonData == null)
		{
			Util.Log("[LobbyTutorial] Front Skeleton data not found for "+PlayerProfile.CurrentCharacter.CharacterAtlas);
			return;
		}
		
    var mySkeleton = m_MyPlayerWidget.m_PlayerCharacter.GetComponent<SkeletonAnimation>();
    mySkeleton.skeletonDataAsset = mySkeletonData;
    mySkeleton.Reset();

    // Uses the profile's chosen colour code when one is set. Otherwise it uses the character's
    // default colour.
    if (!string.IsNullOrEmpty(PlayerProfile.CurrentCharacterColor))
    {
      PlayerProfile.CurrentCharacter.SetCharacterColor(mySkeleton.skeleton, Util.GetColorByCode(PlayerProfile.CurrentCharacterColor));
    }
    else
    {
      PlayerProfile.CurrentCharacter.SetCharacterColor(mySkeleton.skeleton, Util.GetColorByCode(PlayerProfile.CurrentCharacter.DefaultCharacterColorValue));
    }

    mySkeleton.state.SetAnimation(0, "Front", true);

    m_MyPlayerWidget.m_PlayerName.text = PlayerProfile.Username;
    m_MyPlayerWidget.m_Particles.SetActive(false);
    m_MyPlayerWidget.m_fbPic.DisplayImage(PlayerProfile.AvatarPictureURL);
  }

  void ShowPlayersGrid()
  {
    TweenPosition tweenPos = m_PlayersGrid.GetComponent<TweenPosition>();
    // When the grid finishes sliding in, the local podium's idle particles are stopped and the
    // character's spawn effect is played.
    tweenPos.AddOnFinished(() =>
    {
      DisableParticlesOf(m_MyPlayerWidget.m_Particles);
		EnableParticlesOf(GetCharacterAppearParticles(m_MyPlayerWidget.m_SpawnParticles, PlayerProfile.CurrentCharacter.CharacterAtlas));
        
        return;
    });
    tweenPos.PlayForward();
  }

  void InitiateQuickRaceLobby()
  {
    m_LobbyState = JuneLobbyState.QuickRace;
    GameManager.Instance.m_RaceType = "q";
    m_Status.gameObject.SetActive(true);

    InitializeMultiplayer();
    ShowPlayersGrid();
  }

  /// <summary>
  /// Clears the podiums, shows the searching status and schedules the fake lobby join three seconds
  /// later. The screen is kept awake for the rest of the scene.
  /// </summary>
  void InitializeMultiplayer()
  {
	
    ResetPodium();
    m_Status.text = "Searching for a game...";
    m_Status.gameObject.SetActive(true);

    Invoke("OnJuneLobbyJoined",3f);
    Screen.sleepTimeout = SleepTimeout.NeverSleep;

    // Every podium except the local one shows idle particles as placeholders while searching.
    foreach (ConnectedPlayersWidget player in m_ConnectedPlayerNames)
    {
      if (player != m_MyPlayerWidget)
      {
        EnableParticlesOf(player.m_Particles);
      }
    }
  }

  //JUNE LOBBY
  void BackButtonClicked(GameObject go)
  {
		GameEvents.LogEvent("FirstTime-StartTraining-LobbyBack", false);
    m_UserTappedBackbutton = true;
    SceneManager.PopScene();
  }

  /// <summary>
  /// Also called by StartGame with a null sender, so go must not be relied on here.
  /// </summary>
  void StartGameClicked(GameObject go)
  {
    GameEvents.LogEvent("Tutorial-Init", false);
    m_GameStartInitiated = true;
    GameStarting();
  }

  /// <summary>
  /// With the counter at 5, the calls show 5, 4, 3 and 2. The call that brings the counter to 1
  /// changes the level. A later tick shows 1, and the next finds 0 and does nothing.
  /// </summary>
  public void GameStarting()
  {
    // Cancelling first keeps a direct call from leaving a second pending tick running alongside
    // the scheduled one.
    CancelInvoke("GameStarting");
    if (m_GameStartCounter > 0)
    {
      // The card-selection hint is shown only once the player's level has reached the level that
      // unlocks the first card.
      if (PlayerLevelManager.GetUnlockLevelForFirstCard() > PlayerLevelManager.CurrentPlayerLevel.Level)
      {
        m_Status.text = string.Format("Game Starting in {0}", m_GameStartCounter);
      }
      else
      {
        m_Status.text = string.Format("Select cards, Game Starting in {0}", m_GameStartCounter);
      }

      m_GameStartCounter--;
      Invoke("GameStarting", (float)m_GameStartTime / 5f);


      if (m_GameStartCounter == 1)
      {
        m_PlayerInstantiationStarted = true;
        // The tutorial level, single-player mode and race type "p" are reapplied just before the
        // level change, so they do not depend on anything set earlier.
        GameManager.Instance.m_CurrentGamePlayLevelNumber = TUTORIAL_LEVEL_ID;
        GameManager.Instance.m_RaceType = "p";
        GameManager.Instance.m_GameMode = GameMode.SinglePlayer;

        GameManager.Instance.ChangeGameState(GameState.GamePlay);
        GameManager.Instance.ChangeLevel(GameManager.Instance.m_CurrentGamePlayLevelNumber);
      }
    }
  }

  /// <summary>
  /// Activates the object before playing its child systems. DisableParticlesOf only stops the
  /// systems and leaves the object active.
  /// </summary>
  void EnableParticlesOf(GameObject obj)
  {
    obj.SetActive(true);
    ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();
    foreach (ParticleSystem partical in particles)
    {
      partical.Play();
    }
  }
  void DisableParticlesOf(GameObject obj)
  {
    ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();
    foreach (ParticleSystem partical in particles)
    {
      partical.Stop();
    }
  }

  /// <summary>
  /// Finds the first podium whose source object has the given player's ID, returns it to the empty
  /// searching look and stops. If nothing matches, nothing changes.
  /// </summary>
  public void RemovePlayerFromPodium(PhotonPlayer player)
  {
    foreach (var widget in m_ConnectedPlayerNames)
    {
      if (widget.sourceObject != null && widget.sourceObject.ID == player.ID)
	  {
		  widget.sourceObject = null;
		  widget.m_bPodiumOccupied = false;
		  widget.m_PlayerCharacter.SetActive(false);
		  widget.m_PlayerName.gameObject.SetActive(false);
		  widget.m_PlayerCharacter.gameObject.SetActive(false);
		  widget.m_MyIndicator.SetActive(false);
		  widget.m_Particles.SetActive(true);
		  EnableParticlesOf(widget.m_Particles);
		  var particals = widget.m_Particles.GetComponentsInChildren<ParticleSystem>();
		  foreach (ParticleSystem partical in particals)
		  {
			partical.Play();
		  }
		  widget.m_Power_01.spriteName = null;
		  widget.m_Power_02.spriteName = null;
		  widget.m_Power_03.spriteName = null;

		  widget.m_fbPic.Reset();

		  widget.m_fbPic.gameObject.SetActive(true);

		  // Like ResetPodium, this starts the avatar search animation only on widgets whose
		  // character is not tagged "Player".
		  if (!widget.m_PlayerCharacter.CompareTag("Player"))
	      {
		  widget.m_fbPic.StartSearch();
	      }
		  break;
	  }

    }
  }

  /// <summary>
  /// Starts at index 1 so the local player's podium 0, already set by SetCharacter, is left alone.
  /// Each later lobby player is drawn on the widget with the same index.
  /// </summary>
  public void RefreshPodium()
  {
    lock (m_ConnectedPlayerNames)
    {
      for (int PodiumIndex = 1; PodiumIndex < GameManager.Instance.m_LobbyPlayers.Count; PodiumIndex++)
	  {
		PlayerInfo player = GameManager.Instance.m_LobbyPlayers[PodiumIndex];
		bool characterColorSet = false;

		ConnectedPlayersWidget playerPodium = m_ConnectedPlayerNames[PodiumIndex];
		string characterAtlas = player.m_sCharacterAtlas;
		string playerName = player.m_sPlayerName;
		string characterColor = player.m_sCharacterColor;
		string avatarURL = player.m_AvatarURL;

		playerPodium.m_bPodiumOccupied = true;
		playerPodium.m_PlayerName.text = playerName;
		playerPodium.m_PlayerCharacter.SetActive(true);

		SkeletonDataAsset aiSkeletonData = AssetManager.Instance.GetSkeletonDataForFrontCharacter(characterAtlas);
		SkeletonAnimation aiSkeleton = playerPodium.m_PlayerCharacter.GetComponent<SkeletonAnimation>();
		aiSkeleton.skeletonDataAsset = aiSkeletonData;
		aiSkeleton.Reset();

		aiSkeleton.state.SetAnimation(0, "Front", true);
		// AI characters idle at 0.8 speed.
		aiSkeleton.state.TimeScale = 0.8f;
		Character character = CharacterManager.GetCharacterByAtlas(characterAtlas);
		if (!string.IsNullOrEmpty(characterColor))
		{
			character.SetCharacterColor(aiSkeleton.skeleton, Util.GetColorByCode(characterColor));
		}
		else
		{
      character.SetCharacterColor(aiSkeleton.skeleton, Util.GetColorByCode(character.DefaultCharacterColorValue));
		}

		playerPodium.m_PlayerName.gameObject.SetActive(true);
		playerPodium.m_PlayerCharacter.gameObject.SetActive(true);

		  // A non-AI entry becomes the local widget and shows the indicator. AI entries get an
		  // avatar picture and their character's spawn effect.
		  if(!player.isAIPlayer)
		  {	
		  	m_MyPlayerWidget = playerPodium;
		  	m_MyPlayerWidget.m_MyIndicator.SetActive(true);
		  }
		 else
		 {
			playerPodium.m_Particles.SetActive(true);
			playerPodium.m_fbPic.gameObject.SetActive(true);
			playerPodium.m_fbPic.DisplayImage(avatarURL);
			DisableParticlesOf(playerPodium.m_Particles);

			EnableParticlesOf(GetCharacterAppearParticles(playerPodium.m_SpawnParticles, characterAtlas));
		 }
	 }
  }
  }

  /// <summary>
  /// Returns the spawn effect whose Name equals the character atlas. A match with no
  /// ParticleAnimation falls back as if none were found, so the list needs an entry named "Default"
  /// for that case.
  /// </summary>
  GameObject GetCharacterAppearParticles(List<CharacterAppearParticle> go, string characterAtlas)
  {
    GameObject particle = null; 
    var characterParticle = Util.FirstOrDefault(go, c => c.Name == characterAtlas);
    if (characterParticle == null || null == characterParticle.ParticleAnimation)
    {
      particle = Util.FirstOrDefault(go, c => c.Name == "Default").ParticleAnimation;
    }
    else
    {
      particle = characterParticle.ParticleAnimation;
    }
    return particle;
  }

  /// <summary>
  /// Empties every podium: clears the source object, the occupied flag, the particles and the three
  /// power sprites, and hides the start button. Character, indicator, name and avatar are reset
  /// only on widgets not tagged "Player".
  /// </summary>
  void ResetPodium()
  {
    foreach (ConnectedPlayersWidget player in m_ConnectedPlayerNames)
    {
      if (player.m_PlayerCharacter.tag != "Player")
      {
        player.m_PlayerCharacter.gameObject.SetActive(false);
        player.m_MyIndicator.SetActive(false);
        player.m_PlayerName.gameObject.SetActive(false);

        // The avatar is hidden for race type "f" or an invited game. In this lobby,
        // InitiateQuickRaceLobby sets "q" and QuickRace before this runs, so the search animation
        // starts.
        if (GameManager.Instance.m_RaceType == "f" || m_LobbyState == JuneLobbyState.InvitedGame)
        {
          player.m_fbPic.gameObject.SetActive(false);
        }
        else
        {
          player.m_fbPic.gameObject.SetActive(true);
          player.m_fbPic.StartSearch();
        }
      }

      player.m_Particles.SetActive(false);
      player.sourceObject = null;
      player.m_bPodiumOccupied = false;
      player.m_Power_01.spriteName = null;
      player.m_Power_02.spriteName = null;
      player.m_Power_03.spriteName = null;
    }

    m_StartGameButton.SetActive(false);
  }

  /// <summary>
  /// Starts the avatar search animation on every unoccupied widget not tagged "Player".
  /// </summary>
  void ShowFBPicSearchAnimation()
  {
    foreach (ConnectedPlayersWidget widget in m_ConnectedPlayerNames)
    {
      if (widget.m_bPodiumOccupied == false && widget.m_PlayerCharacter.CompareTag("Player") == false)
      {
        widget.m_fbPic.gameObject.SetActive(true);
        widget.m_fbPic.StartSearch();
      }
    }
  }

  /// <summary>
  /// Runs three seconds after InitializeMultiplayer in place of a real lobby join. It fills the
  /// podiums and schedules StartGame one second later. The log reads PhotonNetwork's master server
  /// address.
  /// </summary>
  void OnJuneLobbyJoined()
  {
    Util.Log("[LobbyTutorial] - OnJoinedLobby Connected region : " + PhotonNetwork.networkingPeer.MasterServerAddress);
    if (m_EnterRoomCalled)
    {
      return;
    }
    m_Status.text = "Waiting for players to join...";
    m_Status.gameObject.SetActive(true);
		int RANDOM_MAP_NUMBER = TUTORIAL_LEVEL_ID;
    m_SelectedLevelNumber = RANDOM_MAP_NUMBER;
    RefreshPodium();
		m_EnterRoomCalled = true;

		Invoke ("StartGame", 1f);
  }

	/// <summary>
	/// Sets a five-second countdown and starts it. A random AI greeting is scheduled one second
	/// later.
	/// </summary>
	void StartGame()
	{
		CancelInvoke ("StartGame");
		m_GameStartTime = 5.0;
		StartGameClicked (null);

		Invoke ("ShowRandomTaunt", 1f);
	}

  string GetCurrentMapDisplayName()
  {
    int level = GameManager.Instance.m_CurrentGamePlayLevelNumber;
    return LevelManager.GetLevelInfoByLevelNumber(level).Name;
  }

  /// <summary>
  /// Ignores a null widget or an empty message. The optional taunt button is passed through to the
  /// bubble.
  /// </summary>
  public void ShowBubbleMessage(ConnectedPlayersWidget playerWidget, string message, GameObject tauntButton = null)
  {
    if (playerWidget == null || string.IsNullOrEmpty(message))
    {
      return;
    }

    playerWidget.m_SpeechBubble.ShowSpeechBubble(message, tauntButton);
  }

  void ShowRandomTaunt()
  {
    CancelInvoke("ShowRandomTaunt");
    // The integer Range excludes its upper bound, so only podium 1 or 2 speaks.
    int playerIndex = UnityEngine.Random.Range(1, 3);
    ConnectedPlayersWidget playerWidget = m_ConnectedPlayerNames[playerIndex];
    ShowBubbleMessage(playerWidget, "Hello fellow ninjas!");
  }


  /// <summary>
  /// Scales the taunt bar up only for backgrounds wider than 1024. For a width of 1536, the factor
  /// is 1.5, so the buttons go to 1.5 and the cell height to 1.5 * 0.9 = 1.35 times its old value.
  /// The slide-in tween is played in every case.
  /// </summary>
  void AdjustTauntButtonsScale()
  {
    if (m_BackgroundTexture.width > 1024)
    {
      UIGrid playerTauntsGrid = m_TauntsGrid.GetComponent<UIGrid>();

      Vector3 globalScale = m_BragTauntButton.transform.localScale;
      float originalTauntGridCellWidth = playerTauntsGrid.cellWidth;

      float flScaleFactor = m_BackgroundTexture.width / 1024.0f;

      globalScale.x = globalScale.y = flScaleFactor;

      m_BragTauntButton.transform.localScale = globalScale;
      m_FarewellTauntButton.transform.localScale = globalScale;
      m_InsultTauntButton.transform.localScale = globalScale;
      m_GreetingsTauntButton.transform.localScale = globalScale;

      playerTauntsGrid.cellWidth = playerTauntsGrid.cellWidth * flScaleFactor;
      playerTauntsGrid.cellHeight = playerTauntsGrid.cellHeight * flScaleFactor * 0.9f;
      // Reused to hold how much the cell width grew. For example, 100 to 150 gives 50, and the
      // tween target moves right by half of that, 25.
      originalTauntGridCellWidth = playerTauntsGrid.cellWidth - originalTauntGridCellWidth;

      //Adjust the tween positions.
      Vector3 toDifference = m_TauntsGrid.GetComponent<TweenPosition>().to;
      toDifference.x = toDifference.x + originalTauntGridCellWidth * 0.5f;

      m_TauntsGrid.GetComponent<TweenPosition>().to = toDifference;

      playerTauntsGrid.Reposition();
    }

    m_TauntsGrid.GetComponent<TweenPosition>().PlayForward();
  }

  /// <summary>
  /// Each taunt button shows the player's selected taunt of its kind, or a fixed fallback taunt
  /// from TauntPackManager when none is selected, in the local player's bubble.
  /// </summary>
  void GreetingsTauntButtonsOnTap(GameObject go)
  {
    string message = string.Empty;
    if (PlayerProfile.TauntGreet != null)
    {
      message = PlayerProfile.TauntGreet.Taunt;
    }
    else
    {
      message = TauntPackManager.GetTauntById("IGT-MGR-001").Taunt;
    }
    
    ShowBubbleMessage(m_MyPlayerWidget, message, go);
  }

  void FarewellTauntButtonsOnTap(GameObject go)
  {
    string message = string.Empty;
    if (PlayerProfile.TauntFarewell != null)
    {
      message = PlayerProfile.TauntFarewell.Taunt;
    }
    else
    {
      message = TauntPackManager.GetTauntById("IGT-MTH-001").Taunt;
    }

    ShowBubbleMessage(m_MyPlayerWidget, message, go);
  }

  void BragTauntButtonsOnTap(GameObject go )
  {
    string message = string.Empty;
    if (PlayerProfile.TauntBrag != null)
    {
      message = PlayerProfile.TauntBrag.Taunt;
    }
    else
    {
      message = TauntPackManager.GetTauntById("IGT-MBR-001").Taunt;
    }

    ShowBubbleMessage(m_MyPlayerWidget, message, go);
  }

  void InsultTauntButtonsOnTap(GameObject go)
  {
    string message = string.Empty;
    if (PlayerProfile.TauntInsult != null)
    {
      message = PlayerProfile.TauntInsult.Taunt;
    }
    else
    {
      message = TauntPackManager.GetTauntById("IGT-MIN-001").Taunt;
    }

    ShowBubbleMessage(m_MyPlayerWidget, message, go);
  }
}
