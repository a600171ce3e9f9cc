/*
 * Runs the multiplayer race lobby. Start picks one of three entry paths (an invite stored in scene
 * attributes, a quick race "q" or a friends race "f"), prepares the podium and card UI, and asks
 * the networking layer to join or create a Photon room. Networking callbacks then refill the
 * podium slots, show each player's chosen cards, and drive the start sequence. The master client
 * opens the room, and StartGameCounter and GameStarting count down through Invoke until NetManager
 * instantiates the players; many methods cancel pending invocations by method-name string, so
 * those strings must match the method names. Every exit goes through BackButtonClicked, which
 * tears the room down with DisconnectFromRoom and pops the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Spine;
using MiniJSON;
using ExitGames.Client.Photon;

public class NetworkController : Photon.MonoBehaviour
{
    /// <summary>
    /// Seconds added to PhotonNetwork.time to form the countdown deadline that StartGameCounter
    /// passes to NetManager; the deadline is 3 seconds shorter once the first countdown reset is at
    /// least 3 seconds old.
    /// </summary>
    private const float COUNTER_TIME_IN_LOBBY = 6f;

	/// <summary>
	/// Remaining ticks of the GameStarting countdown. Each GameStarting call decrements it, and
	/// ResetGameStartCounter sets it back to 5; at 0 player instantiation begins, and
	/// OnMasterClientSwitched reads a value of 0 or less as a finished countdown.
	/// </summary>
	private int m_GameStartCounter = 5;
	/// <summary>
	/// Set only when the local player leaves through BackButtonClicked, so the disconnect callbacks
	/// that follow do not show a disconnect popup.
	/// </summary>
	private bool m_UserTappedBackbutton = false;
	/// <summary>
	/// Set whenever the room is left; OnJuneLobbyJoined will not enter a room again while this is
	/// set and the alert popup is still visible.
	/// </summary>
	private bool m_PlayerGotDisconnected = false;

    /// <summary>
    /// Podium slots in display order. SetCharacter treats slot 0 as the local player's slot until
    /// RefreshPodium assigns the real one.
    /// </summary>
    public List<ConnectedPlayersWidget> m_ConnectedPlayerNames = new List<ConnectedPlayersWidget>();
    public List<GameObject> m_ButtonList;
    public UITexture m_BackgroundTexture;
    public GameObject m_StartGameButton;
    public UILabel m_Status;
    public GameObject m_BackButton;

    public GameObject m_BuyCardsButton;

    public UIGrid m_PlayersGrid;
	public AlertPopupScript m_Popup;
    public CoinsTradePopupScript m_CoinsTradePopup;
    private string m_sStatusText;
	/// <summary>
	/// Level chosen for the room: set by a map button, picked at random when the room is created,
	/// or read back from the room properties in a friends race.
	/// </summary>
	private int m_SelectedLevelNumber;

    /// <summary>
    /// Widget showing the local player. It starts as slot 0 and is replaced by the slot
    /// RefreshPodium gives PhotonNetwork.player; the card handlers write icons into its three power
    /// sprites.
    /// </summary>
    private ConnectedPlayersWidget m_MyPlayerWidget;
    public UIGrid m_BoostCardGrid;
    public UIPanel m_BoostCardPanel;
    public UISprite m_BoostGridLeftArrow;
    public List<LobbyCardItem> m_SpecialPowers;
    /// <summary>
    /// Guards OnSpecialPowerCheckBoxTap against running again while a tap is still being handled.
    /// </summary>
    private bool m_SelectingSpecialPower = false;
    /// <summary>
    /// Length of the start countdown in seconds. GameStarting waits a fifth of it between ticks,
    /// and 0 means no countdown is running: ResetGameStartCounter clears it, and
    /// OnPhotonPlayerDisconnected checks it is above 0 before stopping the countdown.
    /// </summary>
    public double m_GameStartTime = 0f;

    public GameObject m_LobbyCardsAnimationPrefab;
    private GameObject m_LobbyCardsAnimation;
    public GameObject m_Panel;

    public CoinsHudScript m_CoinsHud;
    /// <summary>
    /// Read here to keep a second call to NetManager.InstantiatePlayers from happening once
    /// instantiation is under way.
    /// </summary>
    public bool m_PlayerInstantiationStarted = false;

    /// <summary>
    /// True once Go has been pressed or triggered automatically. Until then a fourth arriving
    /// player calls StartGameClicked; afterwards it calls StartGameCounter directly, and the Go
    /// button is no longer toggled on connect.
    /// </summary>
    private bool m_GameStartInitiated = false;
    /// <summary>
    /// True while the coin-trade popup is open. GetMoreCoinsOnTap then does not leave the lobby
    /// when the player declines, and every purchase outcome clears it.
    /// </summary>
    private bool m_BuyCardCoinsAlertShown = false;

    public GameObject m_SpecialPowersScroll;
    public GameObject m_SpecialPowersScrollContent;

    public GameObject m_MainPlayerContainer;

    public FriendsEditPopupScript m_FriendsPanel;
    public GameObject m_FriendsSelectionContent;

    /// <summary>
    /// Invite read from the scene attributes in Start; its RoomName is passed to room entry and its
    /// SenderName appears in the status text.
    /// </summary>
    public Request GameInvite;
    public bool IsInvitedGame = false;
    public JuneLobbyState m_LobbyState;

    public FriendsCollection _FriendsCollection;
    /// <summary>
    /// Set when the host of a friends room has left, so AlertPopupCallback leaves the lobby even
    /// while the session is still valid.
    /// </summary>
    public bool FriendRoomClosed = false;

    public UILabel m_MapName;
    public UILabel m_DisplayMapName;
    public GameObject m_MapNameAnchor;
    public GameObject m_ChangeMapButton;

    public GameObject m_MapCloseButton;
    public GameObject m_MapSelection;
    public GameObject m_MapSelectionContent;
    public GameObject m_Map1;
    public GameObject m_Map2;
    public GameObject m_Map3;
    public GameObject m_Map4;
    public GameObject m_Map5;
    public GameObject m_Map6;
    public GameObject m_Map7;
    public GameObject m_Map8;
    
    public GameObject m_TauntsGrid;
    public GameObject m_GreetingsTauntButton;
    public GameObject m_BragTauntButton;
    public GameObject m_InsultTauntButton;
    public GameObject m_FarewellTauntButton;
    public GameObject m_MainPlayerSpeechBubble;
    
    public GameObject PurchaseLoading;
    public UILabel PurchaseLoadingLabel;

    public GameObject m_FBIntroPopup;
    public GameObject m_FBIntroLoginButton;
    public GameObject m_FBIntroCloseButton;

    public GameObject m_NoFriendsTutorial;
    public GameObject m_NoFriendsTutorialOkButton;

    public GameObject m_CardSelectPopup;
    public GameObject m_CardSelectOkButton;

    /// <summary>
    /// The next three flags tell BackButtonPressed which popup is open, so the device back key acts
    /// on that popup instead of leaving straight away.
    /// </summary>
    private bool DisconnectionPopupShown = false;
    private bool RoomClosedPopupShown = false;
    private bool CustomServerUnavailablePopupShown = false;

    #region Audio
	public AudioClip m_PlayerSpawnSound;
	public AudioSource m_AudioSource;
    #endregion

    public GameObject m_FBConnectMessage;

    /// <summary>
    /// Seconds spent waiting for other players after the room was opened. It starts at 10 and grows
    /// by 5 on each StartGameCounter retry; at 30 the lobby gives up and disconnects.
    /// </summary>
    private float m_PlayerWaitTime = 0f;

    /// <summary>
    /// Time.time at the first countdown reset; 0 means no reset has happened yet.
    /// </summary>
    private float _FirstPlayerDisconnectedTime = 0f;
    /// <summary>
    /// The getter returns the seconds elapsed since the stored time, or 0 if nothing is stored; for
    /// example, a stored 100 read at Time.time 104 gives 4. The setter ignores the assigned value
    /// and stores the current Time.time only the first time, so later assignments never move the
    /// timestamp.
    /// </summary>
    private float FirstPlayerDisconnectedTime
    {
        get
        {
            return ( _FirstPlayerDisconnectedTime==0f ? 0f : Time.time - _FirstPlayerDisconnectedTime );
        }
        set
        {
            if ( _FirstPlayerDisconnectedTime == 0f )
            {
                _FirstPlayerDisconnectedTime = Time.time;
            }
        }
    }

    /// <summary>
    /// Makes sure room entry is requested only once, even if the lobby-joined event fires again,
    /// for example after a reconnect.
    /// </summary>
    private bool m_EnterRoomCalled = false;

	//------------------------------------------------------------------
	// Standard Events
	//------------------------------------------------------------------
	// Use this for initialization
	void Start()
	{
		// The device back key goes through BackButtonPressed, which closes the topmost popup
		// before it considers leaving the lobby.
		GameManager.SetBackButtonPressedCallback(BackButtonPressed);

        PlayerProfile.StartSessionConflictCheck = true;
        GameManager.Instance.m_IsResultsMismatchedInLastRace = false;

        // Clears the timestamp of the last received player position so that nothing carries over
        // from an earlier race.
        NetworkConnectionStatusScript.m_LastPlayerPositionReceivedTimestamp = 0d;

        // When the server is unavailable, any room is left and the server-unavailable popup is
        // shown before listeners are attached or any UI is prepared.
        if (!CanProceedToGame())
        {
            DisconnectFromRoom();
            ShowCustomServerUnavailablePopup();
            return;
        }

		m_AudioSource = gameObject.GetComponent<AudioSource>();

		GameManager.Instance.m_GameState = GameState.Menu;
		GameManager.Instance.m_GameMode = GameMode.Multiplayer;

		// These listeners are attached here and the networking and session ones are removed in
		// OnDestroy; they have to be in place before the join or create requests below, because
		// those requests report back through them.
		AddEventListeners();

        if (PlayerProfile.IsLeagueUnlocked)
        {
            NinjumpAPI.GetActiveLeague(null);
        }

		// Go stays hidden until this client is master of a room with others in it (see
		// InitializeMultiplayer, OnJuneCreatedRoom and OnPhotonPlayerConnected).
		m_StartGameButton.SetActive (false);

        m_LobbyState = JuneLobbyState.None;
        m_CoinsHud.Refresh();
		m_CoinsHud.m_Coins.text = PlayerProfile.Coins.ToString ();

        // Layout depends on the background texture width, so the grids are sized before the card
        // and taunt setup that lays out inside them.
        AdjustGridPositions();
        CheckUnlockedCards();
        AdjustTauntButtonsScale();
        // Sets m_MyPlayerWidget to slot 0, which has to happen before ShowPlayersGrid's finish
        // callback reads it.
        SetCharacter();

        m_FBConnectMessage.SetActive(false);
        // The Facebook prompt appears when the race total is a multiple of 4 (0, 4, 8 and so on)
        // and the player has no Facebook id; it hides itself after 5 seconds.
        if (PlayerProfile.RacesTotal % 4 == 0 && NinjumpAPI.Player != null && string.IsNullOrEmpty(NinjumpAPI.Player.FacebookId))
        {
            m_FBConnectMessage.SetActive(true);
            Invoke("HideFBConnectMessage", 5f);
        }

        // If it is an invited game.
        if (SceneManager.SceneAttributes.ContainsKey("GameInvite"))
        {
            // An invite takes precedence over the race type. Any race type other than "q" or "f"
            // sets up no lobby path and sends no join request.
            GameInvite = (Request)SceneManager.SceneAttributes["GameInvite"];
            m_LobbyState = JuneLobbyState.InvitedGame;

            // Each path prepares its UI and state first and only then asks the networking manager
            // to join or create, because the callbacks read m_LobbyState and GameInvite.
            InitializeInvitedGame(GameInvite.RoomName);

            JuneNetworkingManager.JoinFriendsRace();
        }
        // If it is a quick race
        else if (GameManager.Instance.m_RaceType == "q")
        {
            InitiateQuickRaceLobby();

            JuneNetworkingManager.JoinQuickRace();
        }
        // if it is a friends race
        else if (GameManager.Instance.m_RaceType == "f")
        {
            InitiateFriendsLobby();

            JuneNetworkingManager.StartFriendsRace();
        }

        NinjumpAPI.Status(null);
	}

	/// <summary>
	/// Cancels any pending timed call first, so a manual call and the 5-second timer do not both
	/// run.
	/// </summary>
	private void HideFBConnectMessage()
    {
		CancelInvoke("HideFBConnectMessage");
        m_FBConnectMessage.SetActive(false);
	}

	/// <summary>
	/// Handles the innermost state first: the add-friend popup, then map selection, then the
	/// disconnect popup (which leaves the scene), then the room-closed popup (which only closes),
	/// then the server-unavailable popup. Only when none of these is open does it leave, and it
	/// passes null, so the exit is logged as ServerDC.
	/// </summary>
	private void BackButtonPressed()
	{
		if (m_FriendsPanel.IsAddFriendPopupShown ()) {
			m_FriendsPanel.CloseAddFriendPopup();
		}
		else if (null != m_MapSelection && m_MapSelection.activeSelf)
		{
			m_MapSelection.SetActive(false);
		}
		else if (DisconnectionPopupShown && m_Popup.gameObject.activeInHierarchy)
		{
			DisconnectionPopupShown = false;
			SceneManager.PopScene(false);
		}
		else if (RoomClosedPopupShown && m_Popup.gameObject.activeInHierarchy)
		{
			RoomClosedPopupShown = false;
			m_Popup.ClosePopup();
		}
        else if (CustomServerUnavailablePopupShown)
        {
            CustomServerUnavailablePopupOkPressed();
        }
        else
		{
			BackButtonClicked(null);
		}
	}

	private void AddEventListeners()
	{
		// Networking events from JuneNetworkingManager report the results of the lobby join, room
		// creation, room join and disconnect requests made in Start.
		JuneNetworkingManager.OnJuneLobbyJoined += OnJuneLobbyJoined;
        JuneNetworkingManager.OnJuneCreatedRoom += OnJuneCreatedRoom;
        JuneNetworkingManager.OnJuneJoinedRoom += OnJuneJoinedRoom;
		JuneNetworkingManager.OnJuneJoinRoomFailed += OnJuneJoinRoomFailed;
        JuneNetworkingManager.OnJuneDisconnected += OnJuneDisconnected;

		UIEventListener.Get (m_BackButton).onClick += BackButtonClicked;
		UIEventListener.Get (m_StartGameButton).onClick += StartGameClicked;
        UIEventListener.Get(m_BuyCardsButton).onClick += BuyCardsButtonClicked;

		UIEventListener.Get (m_ChangeMapButton).onClick += ChangeMapButtonClicked;
        UIEventListener.Get(m_MapCloseButton).onClick += MapCloseButtonClicked;
        // All eight map buttons share MapButtonClicked, which reads the level number from each
        // button's child label.
        UIEventListener.Get(m_Map1).onClick += MapButtonClicked;
        UIEventListener.Get(m_Map2).onClick += MapButtonClicked;
        UIEventListener.Get(m_Map3).onClick += MapButtonClicked;
        UIEventListener.Get(m_Map4).onClick += MapButtonClicked;
        UIEventListener.Get(m_Map5).onClick += MapButtonClicked;
        UIEventListener.Get(m_Map6).onClick += MapButtonClicked;
        UIEventListener.Get(m_Map7).onClick += MapButtonClicked;
        UIEventListener.Get(m_Map8).onClick += MapButtonClicked;

        UIEventListener.Get(m_GreetingsTauntButton).onClick += GreetingsTauntButtonsOnTap;
        UIEventListener.Get(m_FarewellTauntButton).onClick += FarewellTauntButtonsOnTap;
        UIEventListener.Get(m_BragTauntButton).onClick += BragTauntButtonsOnTap;
        UIEventListener.Get(m_InsultTauntButton).onClick += InsultTauntButtonsOnTap;

        UIEventListener.Get(m_FBIntroCloseButton).onClick += FBIntroCloseButtonOnTap;
        UIEventListener.Get(m_FBIntroLoginButton).onClick += FBIntroLoginButtonOnTap;

        UIEventListener.Get(m_CardSelectOkButton).onClick += CardSelectOkButtonOnTap;
        UIEventListener.Get(m_NoFriendsTutorialOkButton).onClick += NoFriendsTutorialOkButtonOnTap;
        
        m_CoinsHud.m_Target = this.gameObject;

        // An expired session leaves the room and shows the disconnect popup through
        // HandleOnSessionExpired.
        NinjumpAPI.OnSessionExpired += HandleOnSessionExpired;
	}

	/// <summary>
	/// Returns false and shows the server-unavailable popup when NinjumpAPI reports the server as
	/// unavailable.
	/// </summary>
	private bool CanProceedToGame()
	{
		if (!NinjumpAPI.IsServerAvailable) {
            ShowCustomServerUnavailablePopup();
			return false;
		}
		return true;
	}

    /// <summary>
    /// Fills in missing CardInfo from the power type, then marks each card: locked cards hide their
    /// count and show their unlock level. When every card is locked (for example 6 of 6), the
    /// buy-cards button is hidden.
    /// </summary>
    private void CheckUnlockedCards()
    {
        int unlockCount = 0;

        foreach (LobbyCardItem card in m_SpecialPowers)
        {
            if (card.m_CardInfo == null)
            {
                card.m_CardInfo = CardManager.GetCardByPowerType(card.m_PowerType);
            }
			
            if (card.m_CardInfo.IsUnlocked)
            {
                card.m_LockedStatus.SetActive(false);
            }
            else
            {
                card.m_CardCount.transform.parent.gameObject.SetActive(false);
                card.m_LockedStatus.SetActive(true);
                card.m_LockedLabel.text = string.Format("{0}", card.m_CardInfo.UnlockLevel);
                unlockCount++;
            }
        }

        if (unlockCount == m_SpecialPowers.Count)
        {
            m_BuyCardsButton.SetActive(false);
        }
    }

    private void ShowCardSelectTutorial()
    {
        m_CardSelectPopup.SetActive(true);
    }

    /// <summary>
    /// Closing the card tutorial starts matchmaking; while the tutorial is open, OnJuneLobbyJoined
    /// does not enter a room.
    /// </summary>
    private void CardSelectOkButtonOnTap(GameObject go)
    {
        m_CardSelectPopup.SetActive(false);

        JuneNetworking.PlayRandomGame();
    }

    /// <summary>
    /// For remote players, a null player or an empty message is ignored. The local path skips that
    /// check and uses m_MyPlayerWidget. When the player has no podium slot, nothing is shown.
    /// </summary>
    public void ShowBubbleMessage(PhotonPlayer player, string message, bool isMyPlayer = false, GameObject tauntButton = null)
    {
        if (!isMyPlayer)
        {
            if (player == null || String.IsNullOrEmpty(message))
            {
                return;
            }
        }

        ConnectedPlayersWidget widget = (isMyPlayer ? m_MyPlayerWidget : GetPlayerWidgetByPhotonPlayer(player));
        if (widget == null) return;

        widget.m_SpeechBubble.ShowSpeechBubble(message, tauntButton);
    }

    /// <summary>
    /// Shows the bubble locally, then sends the taunt to the other lobby clients through NetManager
    /// only while in a room.
    /// </summary>
    private void ShowSpeech(string message, bool isMyPlayer = false, GameObject tauntButton = null)
    {
        ShowBubbleMessage(PhotonNetwork.player, message, isMyPlayer, tauntButton);

        if (PhotonNetwork.inRoom && null != NetManager.instance)
        {
            NetManager.instance.SendTauntForLobby(message, PhotonNetwork.player);
        }
    }

    /// <summary>
    /// Each taunt button logs its event tagged with the race type and shows the matching taunt text
    /// from the player profile, anchored to the tapped button.
    /// </summary>
    private void GreetingsTauntButtonsOnTap(GameObject go)
    {
        GameEvents.LogEvent("Lobby-TauntGreet", new Dictionary<string, string>(){{"VIA", GameManager.Instance.m_RaceType}});
        ShowSpeech(PlayerProfile.TauntGreet.Taunt, true, go);
    }

    private void FarewellTauntButtonsOnTap(GameObject go)
    {
        GameEvents.LogEvent("Lobby-TauntFarewellt", new Dictionary<string, string>(){{"VIA", GameManager.Instance.m_RaceType}});
        ShowSpeech(PlayerProfile.TauntFarewell.Taunt, true, go);
    }

    private void BragTauntButtonsOnTap(GameObject go)
    {
        GameEvents.LogEvent("Lobby-TauntBrag", new Dictionary<string, string>(){{"VIA", GameManager.Instance.m_RaceType}});
        ShowSpeech(PlayerProfile.TauntBrag.Taunt, true, go);
    }

    private void InsultTauntButtonsOnTap(GameObject go)
    {
        GameEvents.LogEvent("Lobby-TauntInsult", new Dictionary<string, string>(){{"VIA", GameManager.Instance.m_RaceType}});
        ShowSpeech(PlayerProfile.TauntInsult.Taunt, true, go);
    }

    //------------------------------------------------------------------
	// Functions
	//------------------------------------------------------------------
    private void OnDestroy()
    {
		JuneNetworkingManager.OnJuneLobbyJoined -= OnJuneLobbyJoined;
        JuneNetworkingManager.OnJuneCreatedRoom -= OnJuneCreatedRoom;
        JuneNetworkingManager.OnJuneJoinedRoom -= OnJuneJoinedRoom;
		JuneNetworkingManager.OnJuneJoinRoomFailed -= OnJuneJoinRoomFailed;
        JuneNetworkingManager.OnJuneDisconnected -= OnJuneDisconnected;

        NinjumpAPI.OnSessionExpired -= HandleOnSessionExpired;
    }

    /// <summary>
    /// Players grid: cell width is the background width divided by 4.2, and x is 5% of that width;
    /// for a width of 1024 that gives cells of about 243.8 and x of 51.2. The tween's from and to x
    /// are set to the same value, so the slide-in only moves on y and z.
    /// </summary>
    private void AdjustGridPositions()
    {
        m_PlayersGrid.cellWidth = m_BackgroundTexture.width / 4.2f;
        m_PlayersGrid.Reposition();
        
        Vector3 gridPos = m_PlayersGrid.transform.localPosition;
        gridPos.x = m_BackgroundTexture.width * 0.05f;
        m_PlayersGrid.transform.localPosition = gridPos;

        TweenPosition gridTweenPos = m_PlayersGrid.GetComponent<TweenPosition>();
        Vector3 tmpV = gridTweenPos.from;
        tmpV.x = gridPos.x;
        gridTweenPos.from = tmpV;

        tmpV = gridTweenPos.to;
        tmpV.x = gridPos.x;
        gridTweenPos.to = tmpV;

        // Card grid: the space between the two arrows (the width minus twice the left arrow's
        // right edge) is split into 6.3 cells. For example, a width of 1024 with the arrow edge at
        // 100 gives 824, so cells are about 130.8 wide.
        float maxWidth = (m_BackgroundTexture.width - (m_BoostGridLeftArrow.transform.localPosition.x + m_BoostGridLeftArrow.width * 0.5f) * 2f);
        m_BoostCardGrid.cellWidth = maxWidth / 6.3f;
        m_BoostCardGrid.Reposition();
    }

    private void AdjustTauntButtonsScale() 
    {
        // Only screens wider than 1024 are scaled, by width/1024; for example, 1536 gives 1.5.
        // Cell width scales by the same factor and cell height by 0.9 of it.
        if ( m_BackgroundTexture.width > 1024  )
        {
            UIGrid grid = m_TauntsGrid.GetComponent<UIGrid>();
            Vector3 t = m_BragTauntButton.transform.localScale;
            float cellWidth = grid.cellWidth;
            float scaleFactor = m_BackgroundTexture.width/1024f;
            t.x = t.y = scaleFactor;
            m_BragTauntButton.transform.localScale = t;
            m_FarewellTauntButton.transform.localScale = t;
            m_InsultTauntButton.transform.localScale = t;
            m_GreetingsTauntButton.transform.localScale = t;
            
            grid.cellWidth = grid.cellWidth * scaleFactor; 
            grid.cellHeight = grid.cellHeight * scaleFactor * 0.9f;

            // cellWidth now holds the width added per cell; the tween target moves right by half
            // of it (a cell going from 100 to 150 moves the target by 25) to keep the scaled row
            // in place.
            cellWidth = grid.cellWidth - cellWidth;

            TweenPosition tp = m_TauntsGrid.GetComponent<TweenPosition>();
            Vector3 t2 = tp.to;
            t2.x = t2.x + (cellWidth*0.5f);
            tp.to = t2;
            grid.Reposition();
        }

        // The taunt row slides in whether or not it was scaled.
        m_TauntsGrid.GetComponent<TweenPosition>().PlayForward();
    }

    /// <summary>
    /// Marks the friend room as closed before leaving, so the popup's OK goes through
    /// AlertPopupCallback and leaves the lobby.
    /// </summary>
    private void ShowRoomClosed()
    {
        FriendRoomClosed = true;

        DisconnectFromRoom();

        RoomClosedPopupShown = true;

        GameEvents.LogEvent("FriendRace-HostLeft", new Dictionary<string, string>(){{"RoomId", GameInvite != null ? GameInvite.RoomName : "NA"}});

        ShowNativePopup("Host_left", "Game Closed", "Host left the game.", "OK", string.Empty, AlertPopupCallback);
    }

    private void ChangeMapButtonClicked(GameObject go)
	{
		m_MapSelection.SetActive(true);
	}

    private void MapCloseButtonClicked(GameObject go)
    {
        m_MapSelection.SetActive(false);
    }

    private void MapButtonClicked(GameObject go)
    {
		// int.Parse throws if the label text is not a whole number. The level goes into the room
		// properties so that every client sees it; the name label changes only in a friends race.
		m_SelectedLevelNumber = int.Parse(go.GetComponentInChildren<UILabel>().text);

        m_MapSelection.SetActive(false);

		NetManager.instance.SetCurrentLevelInRoomProperties( m_SelectedLevelNumber );

		if (m_LobbyState == JuneLobbyState.FriendsRace) {
			m_MapName.text = LevelManager.GetLevelInfoByLevelNumber(m_SelectedLevelNumber).Name ;
		}
	}

    /// <summary>
    /// If no front skeleton exists for the current character, this returns before setting the name,
    /// particles or picture. Otherwise the widget shows the saved color, or the character's default
    /// color when none is saved.
    /// </summary>
    private void SetCharacter()
    {
        m_MyPlayerWidget = m_ConnectedPlayerNames[0];
        SkeletonDataAsset skeletonDataAsset = AssetManager.Instance.GetSkeletonDataForFrontCharacter(PlayerProfile.CurrentCharacter.CharacterAtlas);
        if (skeletonDataAsset == null)
        {
            Util.Log("[NetworkController] Front Skeleton data not found for " + PlayerProfile.CurrentCharacter.CharacterAtlas);
            return;
        }
        SkeletonAnimation skeletonAnimation = m_MyPlayerWidget.m_PlayerCharacter.GetComponent<SkeletonAnimation>();
        skeletonAnimation.skeletonDataAsset = skeletonDataAsset;
        skeletonAnimation.Reset();
        if ( !String.IsNullOrEmpty(PlayerProfile.CurrentCharacterColor) )
        {  
            PlayerProfile.CurrentCharacter.SetCharacterColor(skeletonAnimation.skeleton, Util.GetColorByCode(PlayerProfile.CurrentCharacterColor));
        }
        else
        {
            PlayerProfile.CurrentCharacter.SetCharacterColor(skeletonAnimation.skeleton, Util.GetColorByCode(PlayerProfile.CurrentCharacter.DefaultCharacterColorValue));
        }
        skeletonAnimation.state.SetAnimation(0, "Front", true);
        m_MyPlayerWidget.m_PlayerName.text = PlayerProfile.PlayerName;
        m_MyPlayerWidget.m_Particles.SetActive(false);
        m_MyPlayerWidget.m_fbPic.DisplayImage(PlayerProfile.AvatarPictureURL);
    }

    /// <summary>
    /// Once the grid has slid in, the local slot's idle particles stop and its character-specific
    /// spawn particles start.
    /// </summary>
    private void ShowPlayersGrid()
    {
        TweenPosition tp = m_PlayersGrid.GetComponent<TweenPosition>();
        tp.AddOnFinished(() => {
            DisableParticlesOf(m_MyPlayerWidget.m_Particles);
            EnableParticlesOf(GetCharacterAppearParticles(m_MyPlayerWidget.m_SpawnParticles, PlayerProfile.CurrentCharacter.CharacterAtlas));
        });
        tp.PlayForward();
    }

	private void InitiateQuickRaceLobby()
	{
		// Without a valid session, the no-connection popup is shown and none of the lobby setup
		// runs; its OK leaves the lobby.
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}

		m_CoinsHud.Refresh();
		m_CoinsHud.m_Coins.text = PlayerProfile.Coins.ToString();

		m_LobbyState = JuneLobbyState.QuickRace;

        HideCoinsHud();
        GameManager.Instance.m_RaceType = "q";
		IsInvitedGame = false;
        m_Status.gameObject.SetActive(true);

        ShowPlayersGrid();
        ShowSpeicalPowers();
		
         // The card-select tutorial appears only when arriving from the podium card tutorial, and
         // the marker is cleared so it shows only once.
         if (SceneManager.VIA_SCENE == "PodiumCardTutorial")
        {
            ResetPodium();
            ShowCardSelectTutorial();
            SceneManager.VIA_SCENE = string.Empty;
        }
        
		InitializeMultiplayer();
	}
    
    private void InitiateFriendsLobby()
    {
        GameManager.Instance.m_RaceType = "f";
        // A random level is chosen here only if this client already masters a room; otherwise
        // OnJuneCreatedRoom chooses it after the room exists.
        if (PhotonNetwork.isMasterClient && PhotonNetwork.room != null && null != NetManager.instance)
		{
			m_SelectedLevelNumber = GameManager.Instance.GetRandomLevelToPlay();
			NetManager.instance.SetCurrentLevelInRoomProperties( m_SelectedLevelNumber );
		}
		
        m_CoinsHud.Refresh();
		m_CoinsHud.m_Coins.text = PlayerProfile.Coins.ToString();

		m_LobbyState = JuneLobbyState.FriendsRace;

        HideCoinsHud();

        ShowPlayersGrid();
        ResetPodium();
        // Slots not tagged "Player" are the empty ones, and they get idle particles.
        foreach ( ConnectedPlayersWidget widget in m_ConnectedPlayerNames)
        {
            if ( widget.m_PlayerCharacter.tag != "Player" )
            {
                EnableParticlesOf(widget.m_Particles);
            }
        }
        // Fills and refreshes the friend list before InitializeMultiplayer, which may slide the
        // panel in.
        m_FriendsPanel.PopulateList();
        m_FriendsPanel.RefreshFriendsList ();
        InitializeMultiplayer();
    }

    private void ShowNoFriendsTutorial()
    {
        m_NoFriendsTutorial.SetActive(true);
    }

    private void NoFriendsTutorialOkButtonOnTap(GameObject go)
    {
        m_NoFriendsTutorial.SetActive(false);
    }

    private void FBIntroCloseButtonOnTap(GameObject go)
    {
        m_FBIntroPopup.SetActive(false);
        // Closing the Facebook intro always goes on to the no-friends tutorial.
        ShowNoFriendsTutorial();
    }

    /// <summary>
    /// Every login outcome ends by closing the intro. A found account sets the profile name and
    /// re-initialises the API first. An unlinked login tries to link the Facebook account and
    /// closes the intro whether or not that succeeds. A mismatch logs out and tells the player to
    /// log in from Settings.
    /// </summary>
    private void FBIntroLoginButtonOnTap(GameObject go)
    {
        if (!GameHubManager.Facebook.IsLoggedIn)
        {
            GameHubManager.Facebook.Login( (s) => {
                if (s == GameHubState.Success)
                {
                    FBIntroCloseButtonOnTap(null);
                }
                else if (s == GameHubState.Found)
                {
                    PlayerProfile.SetUserDetails(GameHubManager.Facebook.AssociatedPlayer.Name);
                    NinjumpAPI.Init((status) => {
                        FBIntroCloseButtonOnTap(null);
                    });
                }
                else if (s == GameHubState.Unlinked)
                {
                    NinjumpAPI.UpdateFacebook((status, error) => {
                        if (status)
                        {
                            GameHubManager.Facebook.UpdateState(GameHubState.Success);
                        }
                        FBIntroCloseButtonOnTap(null);
                    } );
                }
                else if (s == GameHubState.LoggedOut)
                {
                    FBIntroCloseButtonOnTap(null);
                }
                else if (s == GameHubState.Mismatch)
                {
                    ShowNativePopup("", "Facebook", "This Facebook Id is already associated with another account. Please login from Settings.", "OK", string.Empty, null);
                    GameHubManager.Facebook.Logout();

                    FBIntroCloseButtonOnTap(null);
                }
                else if (s == GameHubState.Failed)
                {
                    ShowNativePopup("", "Facebook", "Facebook Login failed!", "OK", string.Empty, null);
                    FBIntroCloseButtonOnTap(null);
                }
            });
        }
        else
        {
            FBIntroCloseButtonOnTap(null);
        }
    }

    /// <summary>
    /// Invite path: treated as a friends race ("f") for race type, but its cards show at once,
    /// because an invited player has no friends panel.
    /// </summary>
    private void InitializeInvitedGame(string roomName)
    {
        IsInvitedGame = true;
        m_CoinsHud.Refresh();
        m_CoinsHud.m_Coins.text = PlayerProfile.Coins.ToString();

        GameManager.Instance.m_RaceType = "f";
        m_Status.gameObject.SetActive(true);

        ShowPlayersGrid();
        ShowSpeicalPowers();

        InitializeMultiplayer();
    }

	private void InitializeMultiplayer()
	{
        // NetManager.instance is dereferenced without a null check here, so it must already exist.
        NetManager.instance.RegisterNetworkController(this);

        ResetPodium();

		switch (m_LobbyState) {
			case JuneLobbyState.QuickRace:
				m_Status.text = "Searching for a game...";
				break;
			case JuneLobbyState.InvitedGame:
				if (GameInvite != null)
				{
        			m_Status.text = String.Format("Joining {0}'s room...", GameInvite.SenderName);	
				}
				else
					m_Status.text = string.Empty;
				break;
			case JuneLobbyState.FriendsRace:
                // Shows "Waiting for players" if a room already exists, otherwise "Creating a
                // game".
                m_Status.text = (PhotonNetwork.inRoom ? "Waiting for players..." : "Creating a game...");
				break;
			default:
				break;
		}

        m_Status.gameObject.SetActive(true);
        
        // A friends race whose room already exists reads the level back from the room and shows
        // the friends panel.
        if(PhotonNetwork.room != null && m_LobbyState == JuneLobbyState.FriendsRace)
        {
			m_SelectedLevelNumber = NetManager.instance.GetCurrentLevelNumberFromRoom();
            ShowFriendsPanel();
        }

		// Keeps the screen awake while waiting in the lobby.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
			
		// Reloads every card's info, icon and count and clears its equipped state; cards that are
		// not owned are disabled.
		foreach (LobbyCardItem card in m_SpecialPowers)
		{
			CardInfo cardInfo = CardManager.GetCardByPowerType(card.m_PowerType);
			card.m_CardInfo = cardInfo;
			card.m_CardIcon.spriteName = cardInfo.Icon;
			card.m_CardCount.text = string.Format("{0}", cardInfo.Count);
			card.IsEquipped = false;
			
			if (cardInfo.IsOwned)
			{
			}
			else
			{
			    card.Disable();
			}
		}

        // Every slot except the local player's shows idle particles until a player takes it.
        foreach (ConnectedPlayersWidget widget in m_ConnectedPlayerNames)
        {
                if ( widget != m_MyPlayerWidget )
                {
                    EnableParticlesOf(widget.m_Particles);
                }
        }

        if (PhotonNetwork.room != null)
        {
            RefreshPodium();

            // Inside a room, the master starts at once when 4 or more players are present; with
            // fewer, it gets the Go button.
            if (PhotonNetwork.isMasterClient
                && PhotonNetwork.playerList.Length >= 4)
            {
                StartGameClicked(null);
            }
            else if (PhotonNetwork.isMasterClient)
            {
				m_StartGameButton.SetActive(true);
            }
        }
	}

    private void ShowFriendsPanel()
    {
        // Slides the status label away and bounces in the friend selection; the map name and
        // change-map button also appear.
        m_Status.GetComponent<TweenPosition>().PlayForward();
        m_FriendsSelectionContent.GetComponent<TweenPosition>().method = UITweener.Method.BounceIn;
        m_FriendsSelectionContent.GetComponent<TweenPosition>().PlayForward();

        m_MapNameAnchor.SetActive(true);

        m_ChangeMapButton.GetComponent<TweenPosition>().PlayForward();
		m_MapName.text = NetManager.instance.GetCurrentMapDisplayName();

        // The no-friends tutorial shows once, on the first friends lobby, when the friend list is
        // null or empty; the first-time flag is cleared only in that case.
        if (PlayerProfile.IsFriendsFirstTime)
        {
            if (NinjumpAPI.Friends == null || NinjumpAPI.Friends.Count == 0)
            {
                PlayerProfile.IsFriendsFirstTime = false;
                ShowNoFriendsTutorial();
            }
        }
    }

    /// <summary>
    /// Reverses ShowFriendsPanel's tweens; the friend panel switches to a linear 0.3 s slide-out.
    /// </summary>
    private void HideFriendsPanel()
    {
        m_Status.GetComponent<TweenPosition>().PlayReverse();
        m_FriendsSelectionContent.GetComponent<TweenPosition>().method = UITweener.Method.Linear;
        m_FriendsSelectionContent.GetComponent<TweenPosition>().duration = 0.3f;
        m_FriendsSelectionContent.GetComponent<TweenPosition>().PlayReverse();

        m_ChangeMapButton.GetComponent<TweenPosition>().PlayReverse();
    }

    /// <summary>
    /// Slides in the card row, the buy button and the coins HUD, then enables the owned cards.
    /// </summary>
    private void ShowSpeicalPowers()
    {
        m_SpecialPowersScrollContent.GetComponent<TweenPosition>().PlayForward();
        m_BuyCardsButton.GetComponent<TweenPosition>().PlayForward();
        m_CoinsHud.AnimateIn();

        EnableSpecialPowers();
    }

    private void ShowPurchaseLoading(string message = null) 
    {
        if (string.IsNullOrEmpty(message)) 
        {
            // An empty or null message falls back to the default verification text.
            message = "Verifying Purchase...";
        }
        PurchaseLoadingLabel.text = message;
        PurchaseLoading.SetActive(true);
    }

    private void HidePurchaseLoading()
    {
        PurchaseLoading.SetActive(false);
    }

	/// <summary>
	/// A positive response leaves the lobby only if the session is invalid or the friend room is
	/// closed; otherwise it just dismisses.
	/// </summary>
	private void AlertPopupCallback (bool response)
	{
		if (response) 
		{
            if (NinjumpAPI.IsSessionValid && !FriendRoomClosed )
			{
				return;
			}
			
			BackButtonClicked(null);
		}
	}

	private void DisconnectedPopupCallback(bool status)
	{
		BackButtonClicked(null);
	}

	/// <summary>
	/// Yes opens the coin store through the coins HUD. No leaves the lobby unless the coin-trade
	/// alert was showing. The alert flag is cleared either way.
	/// </summary>
	private void GetMoreCoinsOnTap(bool response)
	{
        Util.Log("GetMoreCoinsOnTap: " + response);
		if (response)
		{
			m_CoinsHud.AddCurrencyButtonOnTap (null);
		}
		else 
		{
            if (!m_BuyCardCoinsAlertShown)
            {
			    BackButtonClicked(null);
            }
		}
        m_BuyCardCoinsAlertShown = false;
	}

	/// <summary>
	/// Runs 2 seconds after a pack purchase: shows the buy button again and refreshes each card's
	/// count.
	/// </summary>
	private void RePopulateCardsGrid()
	{
        m_BuyCardsButton.SetActive(true);

		foreach (LobbyCardItem item in m_SpecialPowers)
		{
			item.RefreshCount();
		}
	}

	private void HideCardsAnimation()
	{
		Destroy (m_LobbyCardsAnimation);
	}

	/// <summary>
	/// Waits the given delay, then plays every TweenScale on the card object.
	/// </summary>
	private IEnumerator AnimateSmallCard(GameObject go, float delay)
	{
		yield return new WaitForSeconds (delay);

		TweenScale[] scales = go.GetComponents<TweenScale> ();

		foreach (TweenScale scale in scales) {
			scale.PlayForward();
		}
	}

	private GameObject GetCardObjectByName(string cardName)
	{
		// Expects a card with this name in m_SpecialPowers whose CardInfo is already loaded.
		return Util.FirstOrDefault (m_SpecialPowers, c => c.m_CardInfo.Name == cardName).gameObject;
	}

	private void MapOnSelect(GameObject go)
	{
		// Builds a map key of the form "Ninjump_" plus the button's label text and looks up the
		// level by that key.
		string map = string.Format("Ninjump_{0}", go.GetComponentInChildren<UILabel>().text);
		LevelInfo mapInfo = LevelManager.GetLevelByMapName(map);
		m_MapName.text = mapInfo.Name;
		m_SelectedLevelNumber = mapInfo.LevelNumber;
	}

    private void DisconnectFromRoom()
    {
        // The master of a friends race with a room name and pending invites withdraws those race
        // requests first, because RoomName is still set at this point.
        if (PhotonNetwork.isMasterClient
            && GameManager.Instance.m_RaceType == "f"
            && !String.IsNullOrEmpty(JuneNetworkingManager.RoomName)
            && m_FriendsPanel.m_InvitedUserNames.Count > 0)
        {
            PhotonChatManager.RemoveRaceRequest(m_FriendsPanel.m_InvitedUserNames, JuneNetworkingManager.RoomName);
        }

        JuneNetworkingManager.LeaveRoom();

        // Destroys the NetManager object so the next lobby starts with a new one.
        GameObject obj = GameObject.Find("NetManager");
        if (obj != null)
        {
            Destroy(obj);
        }

        if (SceneManager.SceneAttributes.ContainsKey("GameInvite"))
        {
            SceneManager.SceneAttributes.Remove("GameInvite");
        }

        // Cancels the countdown and any waiting retry, shows Back, and sets race type "n", so
        // later checks for "f" or "q" no longer match.
        m_PlayerGotDisconnected = true;
        CancelInvoke("GameStarting");
        CancelInvoke("StartGameCounter");
        m_BackButton.SetActive(true);
        GameManager.Instance.m_RaceType = "n";

        // Stops the bot check that OnJuneCreatedRoom may have scheduled.
        CancelInvoke("CheckIfNoPlayersConnected");
    }

	private void BackButtonClicked(GameObject go)
	{
		CancelInvoke ("ShowBackButton");

        // A null go means the exit came from code (popup callbacks, server errors) and is logged
        // as ServerDC; a real button tap is logged as Back. Logging happens before
        // DisconnectFromRoom changes the race type.
        if ( null == go )
        {
            GameEvents.LogEvent("Race-Lobby-Exit", new Dictionary<string, string>(){{"Exit", "ServerDC"}, {"Type", GameManager.Instance.m_RaceType}});
        }
        else
        {
            GameEvents.LogEvent("Race-Lobby-Exit", new Dictionary<string, string>(){{"Exit", "Back"}, {"Type", GameManager.Instance.m_RaceType}});
        }
        if (null != go && GameManager.Instance.m_RaceType == "f")
        {
            GameEvents.LogEvent("FriendRace-LobbyBackTap", new Dictionary<string, string>(){
                {"RoomId", JuneNetworkingManager.RoomName},
                {"InvtOn", m_FriendsPanel.m_InvitedUserNames_Online.Count.ToString()},
                {"InvtOff", m_FriendsPanel.m_InvitedUserNames_Offline.Count.ToString()},
                {"JoinOn", m_FriendsPanel.m_JoinedUserNames_Online.Count.ToString()},
                {"JoinOff", m_FriendsPanel.m_JoinedUserNames_Offline.Count.ToString()}});
        }
		// Set before disconnecting so that the disconnect callbacks treat this as a deliberate
		// exit and show no popup.
		m_UserTappedBackbutton = true;
        m_FriendsPanel.m_Deactivated = true;

		DisconnectFromRoom ();

		SceneManager.PopScene (false);
	}

	/// <summary>
	/// Logs the Go event with race type and player count. A real tap in a friends race also logs
	/// the invite and join counts.
	/// </summary>
	private void StartGameClicked(GameObject go)
	{
        string e = "Race-Lobby-Go";
        Dictionary<string, string> d = new Dictionary<string, string>();
        d.Add("Type", RaceType.RaceTypeFullStringWithType(GameManager.Instance.m_RaceType));
        d.Add("Players", PhotonNetwork.playerList.Length.ToString());
        GameEvents.LogEvent(e, d);
        if (null != go && GameManager.Instance.m_RaceType == "f")
        {
            string e1 = "FriendRace-LobbyRaceTap";
            Dictionary<string, string> d1 = new Dictionary<string, string>();
            d1.Add("RoomId", JuneNetworkingManager.RoomName);
            d1.Add("InvtOn", m_FriendsPanel.m_InvitedUserNames_Online.Count.ToString());
            d1.Add("InvtOff", m_FriendsPanel.m_InvitedUserNames_Offline.Count.ToString());
            d1.Add("JoinOn", m_FriendsPanel.m_JoinedUserNames_Online.Count.ToString());
            d1.Add("JoinOff", m_FriendsPanel.m_JoinedUserNames_Offline.Count.ToString());
            GameEvents.LogEvent(e1, d1);
        }

        m_GameStartInitiated = true;

        // With 4 or more players the countdown starts at once; with fewer, the room opens to
        // others and the countdown is retried after 10 seconds.
        if (PhotonNetwork.playerList.Length >= 4)
        {
            StartGameCounter();
        }
        else
        {
            OpenRoomForOthers();
        }

        // In a friends race, Go swaps the friends panel for the card panel.
        if (m_LobbyState == JuneLobbyState.FriendsRace)
        {
            HideFriendsPanel();
            ShowSpeicalPowers();
        }
	}
	
    private void OpenRoomForOthers()
    {
        // The bot check is cancelled because opening the room sets "ba" itself.
        CancelInvoke("CheckIfNoPlayersConnected");
        PhotonNetwork.room.open = true;
        PhotonNetwork.room.visible = true;

        // Hides Go and Back while waiting; Back comes back through StartGameCounter's retries or
        // ResetGameStartCounter.
        if ( m_BackButton.activeInHierarchy )
        {
            m_StartGameButton.SetActive(false);
            m_Status.gameObject.SetActive(true);
            m_BackButton.SetActive(false);
        }

        Util.Log("Opening room for otehr players and bots - " + PhotonNetwork.playerList.Length);
		ExitGames.Client.Photon.Hashtable roomCustomProperties = PhotonNetwork.room.customProperties;
        // Sets "ba" and "O" to 1 in the room properties; "ba" at 1 makes other clients start the
        // picture-search animation in OnPhotonCustomRoomPropertiesChanged.
        roomCustomProperties["ba"] = 1;
        roomCustomProperties["O"] = 1;
        PhotonNetwork.room.SetCustomProperties(roomCustomProperties);
        m_Status.text = "Waiting for players to join...";
        ShowFBPicSearchAnimation();
        // The first retry is 10 seconds out, and the wait counter starts at 10 to match.
        Invoke("StartGameCounter", 10f);
        m_PlayerWaitTime = 10f;
    }

	/// <summary>
	/// Alone in the room, the wait goes 10 to 15, 20, 25 and 30 on successive retries 5 seconds
	/// apart; a call that finds 30 disconnects, about 30 seconds after the room opened. With others
	/// present, the room is closed to newcomers and the shared countdown deadline is sent through
	/// NetManager.
	/// </summary>
	private void StartGameCounter()
	{
		CancelInvoke ("StartGameCounter");
		if (PhotonNetwork.playerList.Length <= 1) {
            if ( m_PlayerWaitTime >= 30f)
            {
                DisconnectFromRoom();

                DisconnectionPopupShown = true;
                
                ShowNativePopup("DisconnectedIcon", "Disconnected", "Disconnected from Server!", "OK", string.Empty, DisconnectedPopupCallback);
            }
            else
            {
                m_BackButton.SetActive(true);
                m_PlayerWaitTime += 5f;
                Invoke("StartGameCounter", 5f);
            }
		}else {
            // Closes and hides the room so that nobody joins during the countdown.
            PhotonNetwork.room.open = false;
            PhotonNetwork.room.visible = false;

            if (GameManager.Instance.m_RaceType == "f")
            {
                m_FriendsPanel.MinimizePopup();
            }

            // For example, at network time 500 the deadline is 506, or 503 once the first reset is
            // 3 or more seconds old.
            double counterSecs = PhotonNetwork.time + COUNTER_TIME_IN_LOBBY;

            if (FirstPlayerDisconnectedTime >= 3f)
            {
                counterSecs -= 3d;
            }
            Util.Log("[NetworkController] StartGameCounter for: " + (counterSecs - PhotonNetwork.time));

            if (null != NetManager.instance)
            {
                NetManager.instance.ShowGameStartingCountDown(counterSecs);
            }
            	
		}
	}

	/// <summary>
	/// Each tick shows the current number, decrements it and schedules the next tick after
	/// m_GameStartTime/5 seconds; with 5 seconds the player sees 5, 4, 3, 2, 1 one second apart.
	/// The message mentions selecting cards only when the player's level has reached the first
	/// card's unlock level.
	/// </summary>
	public void GameStarting()
	{
		CancelInvoke ("GameStarting");

        // The first tick hides Go and Back; Back returns 5 seconds after the counter reaches 0.
        if ( m_BackButton.activeInHierarchy )
        {
			m_StartGameButton.SetActive(false);
			m_Status.gameObject.SetActive(true);
			m_BackButton.SetActive(false);
        }

		if(m_GameStartCounter > 0)
        {
            if (PlayerLevelManager.GetUnlockLevelForFirstCard() > PlayerLevelManager.CurrentPlayerLevel.Level)
            {
                m_Status.text = string.Format("Game Starting in {0}", m_GameStartCounter );
            }
            else
            {
                m_Status.text = string.Format("Select cards, Game Starting in {0}", m_GameStartCounter );
            }
            m_GameStartCounter--;
            Invoke("GameStarting",(float)m_GameStartTime/5f);

            // When the count reaches 0, the master instantiates the players straight away.
            if (m_GameStartCounter == 0)
            {
                Invoke("ShowBackButton", 5f);
                if (PhotonNetwork.isMasterClient && null != NetManager.instance)
                {
                    NetManager.instance.InstantiatePlayers();
                }
            }
        }

        // Two ticks before the end, buying cards stops and any open alert popup is closed.
        if (m_GameStartCounter == 2)
        {
            m_BuyCardsButton.SetActive(false);

            if (m_Popup.gameObject.activeInHierarchy)
                m_Popup.gameObject.SetActive(false);
        }

        // Because the last tick still schedules one more call, that call finds the counter at 0
        // and schedules this check again; the check cancels its own pending copies when it runs.
        if (m_GameStartCounter == 0)
        {
            Invoke("CheckAndStartPlayerInstantiation", 5f);
        }
	}

    /// <summary>
    /// Fallback for the master: if instantiation has not started and at least 2 players remain, it
    /// starts now. Either way, the stuck timeout is armed for 10 seconds later.
    /// </summary>
    private void CheckAndStartPlayerInstantiation()
    {
        CancelInvoke("CheckAndStartPlayerInstantiation");

        Util.Log("CheckAndStartPlayerInstantiation: " + m_PlayerInstantiationStarted);

        if (PhotonNetwork.isMasterClient && !m_PlayerInstantiationStarted && PhotonNetwork.playerList.Length >= 2 && null != NetManager.instance)
        {
            NetManager.instance.InstantiatePlayers();
        }

        Invoke("CheckIfStuckAndTimeout", 10f);
    }

    /// <summary>
    /// Disconnects and shows the disconnect popup whenever it fires. Only this method cancels it,
    /// so it runs unless the scene changes first and the object is destroyed, which stops its
    /// invocations.
    /// </summary>
    private void CheckIfStuckAndTimeout()
    {
        CancelInvoke("CheckIfStuckAndTimeout");

        DisconnectFromRoom();

        DisconnectionPopupShown = true;

        ShowNativePopup("DisconnectedIcon", "Disconnected", "Disconnected from Server!", "OK", string.Empty, DisconnectedPopupCallback);
    }

	private void ShowBackButton()
	{
		CancelInvoke ("ShowBackButton");
		m_BackButton.SetActive (true);
	}

	/// <summary>
	/// Called when a running countdown is aborted. It cancels the ticks and the delayed Back,
	/// resets the counter to 5 and the duration to 0, and records the first reset time once,
	/// because the property setter ignores later assignments.
	/// </summary>
	public void ResetGameStartCounter()
	{
        Util.Log("[NetworkController] FirstPlayerDisconnectedTime: " + FirstPlayerDisconnectedTime);

        CancelInvoke("GameStarting");
        CancelInvoke ("ShowBackButton");
		m_GameStartCounter = 5;
        m_GameStartTime = 0d;
        
        
        if (FirstPlayerDisconnectedTime == 0f)
        {
            FirstPlayerDisconnectedTime = Time.time;
        }

        m_GameStartInitiated = false;
		m_Status.text = "Waiting for players to join...";
        m_Status.gameObject.SetActive(true);
		m_BackButton.SetActive (true);
		// Only the master reopens the room. In a friends race with fewer than 4 players, it also
		// brings the friends panel back up.
		if (PhotonNetwork.isMasterClient)
		{
			PhotonNetwork.room.open = true;
			PhotonNetwork.room.visible = true;


            if (GameManager.Instance.m_RaceType == "f" 
                && PhotonNetwork.playerList.Length < 4 )
            {
                m_FriendsPanel.MaximizePopup();
            }
		}
	}

    /// <summary>
    /// Activates the object and plays every particle system under it.
    /// </summary>
    private void EnableParticlesOf(GameObject obj)
    {
        obj.SetActive(true);

        ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem particle in particles)
        {
            particle.Play();
        }
    }

    private void DisableParticlesOf(GameObject obj)
    {
        ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem particle in particles)
        {
            particle.Stop();
        }
    }

    /// <summary>
    /// Frees the first slot held by this player's ID: it hides the character, name and indicator,
    /// clears the card icons, resets the avatar and plays the idle particles again. The picture
    /// search restarts only outside friends and invite lobbies, and only for slots not tagged
    /// "Player".
    /// </summary>
    public void RemovePlayerFromPodium(PhotonPlayer player)
    {
        foreach ( ConnectedPlayersWidget widget in m_ConnectedPlayerNames)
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
       
                ParticleSystem[] particles = widget.m_Particles.GetComponentsInChildren<ParticleSystem>();
        
                foreach (ParticleSystem particle in particles)
                {
                    particle.Play();
                }
                widget.m_Power_01.spriteName = null;
                widget.m_Power_02.spriteName = null;
                widget.m_Power_03.spriteName = null;

                widget.m_fbPic.Reset();
                if ( GameManager.Instance.m_RaceType == "f" || m_LobbyState == JuneLobbyState.InvitedGame )
                {
                    widget.m_fbPic.gameObject.SetActive(false);
                }
                else
                {
                    widget.m_fbPic.gameObject.SetActive(true);
                    if ( !widget.m_PlayerCharacter.CompareTag("Player"))
                    {
                        widget.m_fbPic.StartSearch();
                    }
                }
                break;
            }
        }
    }

    public void RefreshPodium()
    {
        // For each Photon player, the slots are scanned from last to first. The last free slot
        // seen is the lowest-numbered free one, and the scan stops early if the player already
        // holds a slot. For example, with slots 0 and 2 held by others, a new player goes to slot
        // 1.
        lock (m_ConnectedPlayerNames)
        {
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                PhotonPlayer playerToAdd = PhotonNetwork.playerList[i];
				
                int availablePosition = 0;
                bool isAlreadyConnected = false;
                for (int j = m_ConnectedPlayerNames.Count - 1; j >= 0; j--)
                {
                    ConnectedPlayersWidget widget = m_ConnectedPlayerNames[j];
                    if (!widget.m_bPodiumOccupied)
                    {
                        availablePosition = j;
                    }
                    else if (widget.sourceObject != null && widget.sourceObject.ID == playerToAdd.ID)
                    {
                        isAlreadyConnected = true;
                        break;
                    }
                }

                if (!isAlreadyConnected)
                {
                    ConnectedPlayersWidget widget = m_ConnectedPlayerNames[availablePosition];
                    ExitGames.Client.Photon.Hashtable customPlayerProperties = playerToAdd.customProperties;
                    // The properties "cr", "pn" and "cl" must be present; "av" is optional and
                    // defaults to an empty string.
                    string cr = customPlayerProperties["cr"].ToString(); // Current Character
                    string pname = customPlayerProperties["pn"].ToString(); // PlayerName
                    string cl = customPlayerProperties["cl"].ToString(); // Current Character Color
                    string av = ( null!= customPlayerProperties["av"] ? customPlayerProperties["av"].ToString() : string.Empty );
                    widget.m_bPodiumOccupied = true;
                    widget.m_PlayerName.text = pname;
                    widget.m_PlayerCharacter.SetActive (true);
                            
                    SkeletonDataAsset skeletonDataAsset = AssetManager.Instance.GetSkeletonDataForFrontCharacter(cr);

                    SkeletonAnimation skeletonAnimation = widget.m_PlayerCharacter.GetComponent<SkeletonAnimation>();
                    skeletonAnimation.skeletonDataAsset = skeletonDataAsset;
                    skeletonAnimation.Reset();
                    skeletonAnimation.state.SetAnimation(0, "Front", true);
                    // Remote characters idle at 0.8 speed. An empty color code falls back to the
                    // character's default color.
                    skeletonAnimation.state.TimeScale = 0.8f;

					Character c = CharacterManager.GetCharacterByAtlas(cr);
					if ( !String.IsNullOrEmpty(cl) )
					{
						c.SetCharacterColor(skeletonAnimation.skeleton, Util.GetColorByCode(cl));
					}
					else
					{
						c.SetCharacterColor(skeletonAnimation.skeleton, Util.GetColorByCode(c.DefaultCharacterColorValue));
					}
                    widget.m_PlayerName.gameObject.SetActive (true);
                    widget.m_PlayerCharacter.gameObject.SetActive (true);
                    widget.sourceObject = playerToAdd;

                    // The local player's slot becomes m_MyPlayerWidget and gets the indicator.
                    // Remote arrivals get their avatar, spawn particles and the spawn sound.
                    if (playerToAdd == PhotonNetwork.player)
                    {
                        m_MyPlayerWidget = widget;
                        m_MyPlayerWidget.m_MyIndicator.SetActive(true);
                    }
                    else
                    {
                        widget.m_Particles.SetActive(true);
                        widget.m_fbPic.gameObject.SetActive(true);
                        widget.m_fbPic.DisplayImage(av);
                        DisableParticlesOf(widget.m_Particles);
                        EnableParticlesOf(GetCharacterAppearParticles(widget.m_SpawnParticles, cr));
                        PlaySound(m_PlayerSpawnSound);
                    }

                    // Shows whatever cards the player had already picked before joining.
                    UpdateSpecialPowersFor(playerToAdd, customPlayerProperties);
                }
            }
        }
    }

    /// <summary>
    /// Uses the entry whose Name matches the character atlas. If there is none, or it has no
    /// animation, the entry named "Default" is used, so that entry must exist.
    /// </summary>
    private GameObject GetCharacterAppearParticles(List<CharacterAppearParticle> go, string characterAtlas)
    {
        GameObject particle = null;

        CharacterAppearParticle c = Util.FirstOrDefault(go, p => { return p.Name == characterAtlas; });

        if (c == null || null == c.ParticleAnimation)
        {
            particle = Util.FirstOrDefault(go, p => { return p.Name == "Default"; }).ParticleAnimation;
        }
        else
        {
            particle = c.ParticleAnimation;
        }

        return particle;
    }

    /// <summary>
    /// Frees every slot and clears its card icons. Slots tagged "Player" keep their character; the
    /// others are hidden, and their picture shows a search animation only outside friends and
    /// invite lobbies. Go is hidden afterwards.
    /// </summary>
    private void ResetPodium()
    {
         foreach ( ConnectedPlayersWidget widget in m_ConnectedPlayerNames)
         {
            if ( widget.m_PlayerCharacter.tag != "Player" )
            {
               widget.m_PlayerCharacter.gameObject.SetActive(false);
               widget.m_PlayerName.gameObject.SetActive(false);
                 widget.m_MyIndicator.SetActive(false);
              if ( GameManager.Instance.m_RaceType == "f" 
                        || m_LobbyState == JuneLobbyState.InvitedGame )
                {
                  widget.m_fbPic.gameObject.SetActive(false);
                }
                else
                {
                    widget.m_fbPic.gameObject.SetActive(true);
                    widget.m_fbPic.StartSearch();
                }
            }
           widget.m_Particles.SetActive(false);
            widget.sourceObject = null;
            widget.m_bPodiumOccupied = false;
            widget.m_Power_01.spriteName = null;
            widget.m_Power_02.spriteName = null;
            widget.m_Power_03.spriteName = null;
         }

        m_StartGameButton.SetActive(false);
    }

    /// <summary>
    /// Shows the searching picture on each free slot not tagged "Player".
    /// </summary>
    private void ShowFBPicSearchAnimation()
    {
         foreach (ConnectedPlayersWidget widget in m_ConnectedPlayerNames)
         {
            if(!widget.m_bPodiumOccupied && !widget.m_PlayerCharacter.CompareTag("Player"))
            {
                widget.m_fbPic.gameObject.SetActive(true);
                widget.m_fbPic.StartSearch();
            }
         }
    }

    /// <summary>
    /// Collects the names of the other players for the friends panel's joined-status update.
    /// </summary>
    private List<string> PhotonPlayerNames()
    {
        List<string> playerNames = new List<string>();

        foreach (PhotonPlayer player in PhotonNetwork.otherPlayers)
        {
            playerNames.Add(player.name);
        }

        return playerNames;
    }

    private void UpdateFriendsStatus()
    {
        List<string> playerNames = PhotonPlayerNames();
        m_FriendsPanel.UpdateJoinedUsersStatus(playerNames);
    }

    private void HideCoinsHud()
    {
        m_CoinsHud.AnimateOut();
    }

    private void SessionInValidPopupCallback(bool status)
    {
        BackButtonClicked(null);
    }

    private void ShowNoConnectionPopup()
	{
        m_Popup.Show("No Connection", "DisconnectedIcon", "Please check your internet connection and try again later.", "OK", string.Empty, SessionInValidPopupCallback);
	}

	/// <summary>
	/// Entry into a room is skipped while the card tutorial is open (its OK starts matchmaking
	/// instead), after a request has already been made, or while a disconnect popup is open. Custom
	/// properties are set before entering, so other players see this player's character as soon as
	/// they join.
	/// </summary>
	private void OnJuneLobbyJoined()
	{
		Util.Log("[NetworkController] - OnJoinedLobby Connected region : " + PhotonNetwork.networkingPeer.MasterServerAddress);

        if (m_CardSelectPopup.activeInHierarchy)
        {
            return;
        }

        if (m_EnterRoomCalled)
        {
            return;
        }

        if (m_PlayerGotDisconnected && m_Popup.gameObject.activeInHierarchy)
        {
            return;
        }

        JuneNetworking.SetMyPlayersCustomProperties();
		JuneNetworking.EnterRoom(m_LobbyState, GameInvite);

        m_EnterRoomCalled = true;
	}

    /// <summary>
    /// The creator is the master, so it picks a random level and writes it to the room. A friends
    /// race shows the friends panel and Go. Other races schedule the bot check after the server's
    /// BotsWaitTime, or 10 seconds when that is 0 or less.
    /// </summary>
    public void OnJuneCreatedRoom()
    {
        Util.Log("[NetworkController] - OnCreatedRoom");		

		RefreshPodium();
        m_Status.text = "Waiting for players to join...";
        m_Status.gameObject.SetActive(true);
		EnableSpecialPowers();
		m_SelectedLevelNumber = GameManager.Instance.GetRandomLevelToPlay();
		if ( null != NetManager.instance )
            NetManager.instance.SetCurrentLevelInRoomProperties(m_SelectedLevelNumber);
		if (m_LobbyState == JuneLobbyState.FriendsRace)
		{
			ShowFriendsPanel();
			m_StartGameButton.SetActive(true);
		}

        SetRaceTauntsForMyPlayer();

        if (GameManager.Instance.m_RaceType != "f")
        {
            int SECONDS_TO_WAIT = (NinjumpAPI.DeviceSettings.BotsWaitTime > 0 ? NinjumpAPI.DeviceSettings.BotsWaitTime : 10);
            Invoke("CheckIfNoPlayersConnected", SECONDS_TO_WAIT);
        }
    }

    /// <summary>
    /// Seats everyone already in the room, shows an invite-specific waiting message, and shows the
    /// map name from the room.
    /// </summary>
    public void OnJuneJoinedRoom()
    {
        Util.Log("[NetworkController] - OnJoinedRoom");

        RefreshPodium();
        if (m_LobbyState == JuneLobbyState.InvitedGame)
        {
            m_Status.text = "Waiting for host to start...";
        }
        else
        {
            m_Status.text = "Waiting for players to join...";
        }
		EnableSpecialPowers();

        if (null != NetManager.instance)
		    m_MapName.text = NetManager.instance.GetCurrentMapDisplayName();

        SetRaceTauntsForMyPlayer();
    }

    /// <summary>
    /// A failed invite join drops the invite and reports the host as gone. Any other failure shows
    /// the disconnect popup, whose OK leaves the lobby.
    /// </summary>
    private void OnJuneJoinRoomFailed()
    {
		Util.Log("[NetworkController] OnJuneJoinRoomFailed");
		if (m_LobbyState == JuneLobbyState.InvitedGame)
		{
      		if (SceneManager.SceneAttributes.ContainsKey("GameInvite"))
            {
                SceneManager.SceneAttributes.Remove("GameInvite");
            }
			ShowRoomClosed();
		}
		else 
		{
            DisconnectionPopupShown = true;

            ShowNativePopup("DisconnectedIcon", "Disconnected", "Disconnected from Server!", "OK", string.Empty, DisconnectedPopupCallback);
		}

    }

	/// <summary>
	/// Shows the message from the networking layer; the popup's OK leaves the lobby.
	/// </summary>
	private void OnJuneDisconnected(string message)
	{
        m_PlayerGotDisconnected = true;

        DisconnectFromRoom();

        ShowNativePopup("DisconnectedIcon", "Disconnected", message, "OK", string.Empty, DisconnectedPopupCallback);
	}

    /// <summary>
    /// Photon calls this and the other OnPhoton/OnMasterClient handlers by method name, so renaming
    /// them stops them from firing. Before Go, the master shows Go from 2 players on, and always in
    /// a friends race. A fourth player starts the race: through StartGameClicked if Go was never
    /// pressed, or straight into the countdown otherwise.
    /// </summary>
    public void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        Util.Log("[NetworkController] - OnPhotonPlayerConnected");
        RefreshPodium();
        UpdateFriendsStatus();

        if (PhotonNetwork.playerList.Length > 0 && PhotonNetwork.isMasterClient)
        {
            if (!m_GameStartInitiated)
            {
                if (PhotonNetwork.playerList.Length <= 1)
                {
                    m_StartGameButton.SetActive(false);
                }
                else
                {
                    m_StartGameButton.SetActive(true);
                }

                if (GameManager.Instance.m_RaceType == "f" && PhotonNetwork.isMasterClient)
                {
                    m_StartGameButton.SetActive(true);
                }
            }
            
            if (PhotonNetwork.playerList.Length >= 4)
            {
                if (!m_GameStartInitiated)
                {
                    StartGameClicked(null);
                }
                else
                {
                    StartGameCounter();
                }
            }
            else if (m_StartGameButton.activeInHierarchy)
            {
                m_Status.text = "Press Go to start the race";
            }
        }
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        Util.Log("[NetworkController] - OnPhotonPlayerDisconnected");
        // In a friends race the room name contains the host's name, so a leaving player whose name
        // appears in it is taken to be the host, and the room is reported closed.
        if (GameManager.Instance.m_RaceType == "f"
            && JuneNetworkingManager.RoomName.Contains(player.name))
        {
            ShowRoomClosed();
        }

        // If the disconnected player is the local one and Back was not tapped, the countdown stops
        // and the disconnect popup appears.
        if (!m_UserTappedBackbutton && player.ID == PhotonNetwork.player.ID)
        {
            m_PlayerGotDisconnected = true;
            CancelInvoke("GameStarting");
            CancelInvoke("StartGameCounter");
            m_BackButton.SetActive(true);

            DisconnectionPopupShown = true;

            ShowNativePopup("DisconnectedIcon", "Disconnected", "Disconnected from Server!", "OK", string.Empty, DisconnectedPopupCallback);
        }
        else 
        {
            RemovePlayerFromPodium(player);
            UpdateFriendsStatus();

            if (PhotonNetwork.playerList.Length <= 1)
            {
                m_Status.text = "Waiting for players to join...";
            }

            if (PhotonNetwork.isMasterClient)
            {
                Util.Log("Call StopGameStartCounter Counter: " + m_GameStartCounter + " m_PlayerInstantiationStarted: " + m_PlayerInstantiationStarted + " FirstPlayerDisconnectedTime: " + FirstPlayerDisconnectedTime);
                // The master stops a running countdown unless instantiation has begun. It keeps
                // the countdown going when the first reset is more than 30 seconds old and at
                // least 2 players remain: for example, with a reset at time 100, a leave at 140
                // with 3 players left does not stop it.
                if (m_GameStartTime > 0d && !m_PlayerInstantiationStarted)
                {
                    bool continueCounter = true;
                    if (FirstPlayerDisconnectedTime > 30f
                        && PhotonNetwork.playerList.Length >= 2)
                    {
                        continueCounter = false;
                    }
                    if (continueCounter && null != NetManager.instance)
                    {
                        NetManager.instance.StopGameStartCounter();
                    }
                }

                if (PhotonNetwork.playerList.Length <= 1)
                {
                    m_StartGameButton.SetActive(false);
                }
                else
                {
                    m_StartGameButton.SetActive(true);
                }

                if (GameManager.Instance.m_RaceType == "f")
                {
                    m_StartGameButton.SetActive(true);
                }
            }
        }

    }

	/// <summary>
	/// Photon passes the player and the changed properties; UpdateSpecialPowersFor reads their "p1"
	/// to "p3" values.
	/// </summary>
	private void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
		PhotonPlayer player = (PhotonPlayer) playerAndUpdatedProps[0];
		ExitGames.Client.Photon.Hashtable customPlayerProperties = (ExitGames.Client.Photon.Hashtable) playerAndUpdatedProps[1];
	
		UpdateSpecialPowersFor(player, customPlayerProperties);
	}

	private void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
        Util.Log("OnPhotonCustomRoomPropertiesChanged");

		// Every room change refreshes the displayed map name. A "ba" value of 1 among the changes
		// starts the picture-search animation on this client.
		if (null != m_DisplayMapName && null != NetManager.instance)
			m_DisplayMapName.text = NetManager.instance.GetCurrentMapDisplayName();

        int mbbi = 0;
        if ( propertiesThatChanged != null && propertiesThatChanged.ContainsKey("ba") )
            mbbi = (int)propertiesThatChanged["ba"];

        if (1 == mbbi)
        {
            ShowFBPicSearchAnimation();
        }
	}

    /// <summary>
    /// An unexpected Photon disconnect stops the countdown, shows Back and the disconnect popup;
    /// after a Back tap it does nothing.
    /// </summary>
    private void OnDisconnectedFromPhoton()
    {
        Util.Log("[NetworkController] - OnDisconnectedFromPhoton");
  		

        if (!m_UserTappedBackbutton)
        {
            m_PlayerGotDisconnected = true;
            CancelInvoke("GameStarting");
            CancelInvoke("StartGameCounter");
            m_BackButton.SetActive(true);

            ShowNativePopup("DisconnectedIcon", "Disconnected", "Disconnected from Server!", "OK", string.Empty, DisconnectedPopupCallback);
        }
    }

    /// <summary>
    /// Runs after the bot wait time in a non-friends room. If the room still has fewer than 4
    /// players, it sets "ba" to 1, but only when the key already exists in the room properties.
    /// </summary>
    private void CheckIfNoPlayersConnected()
    {
        CancelInvoke("CheckIfNoPlayersConnected");
        Util.Log("Checking number of players - " + PhotonNetwork.playerList.Length);

        if (PhotonNetwork.room == null || PhotonNetwork.playerList.Length >= 4)
        {
            return;
        }

        ExitGames.Client.Photon.Hashtable roomCustomProperties = PhotonNetwork.room.customProperties;
        if (roomCustomProperties != null && roomCustomProperties.ContainsKey("ba"))
        {
            roomCustomProperties["ba"] = 1;
            PhotonNetwork.room.SetCustomProperties(roomCustomProperties);
        }
    }

    /// <summary>
    /// A client that becomes master takes over instantiation if the countdown has already finished
    /// and instantiation has not started. Otherwise, with others present, it shows the Go prompt.
    /// </summary>
    private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (newMasterClient == PhotonNetwork.player)
        {
            if (m_GameStartCounter <= 0 && !m_PlayerInstantiationStarted && null != NetManager.instance)
            {
                NetManager.instance.InstantiatePlayers();
            }
            else if (PhotonNetwork.playerList.Length > 1)
            {
                m_Status.gameObject.SetActive(true);
                m_Status.text = "Press Go to start the race";
            }
        }
    }

    private void OnDisconnectedPopupClick()
    {
        BackButtonClicked(null);
    }

    /// <summary>
    /// Runs for the toggle that fired (UIToggle.current). A tap is refused (the toggle unchecked,
    /// the guard cleared) when another tap is being handled, there is no local widget, no toggle,
    /// no card info, or no cards left.
    /// </summary>
    public void OnSpecialPowerCheckBoxTap()
    {
        if (m_SelectingSpecialPower || m_MyPlayerWidget == null || UIToggle.current == null)
        {
            if (UIToggle.current != null)
                UIToggle.current.isChecked = false;
            m_SelectingSpecialPower = false;
            return;
        }
            
        m_SelectingSpecialPower = true;

        LobbyCardItem powerToggle = UIToggle.current.GetComponent<LobbyCardItem>();

        if (powerToggle == null || powerToggle.m_CardInfo == null || powerToggle.m_CardInfo.Count <= 0)
        {
            m_SelectingSpecialPower = false;
            UIToggle.current.isChecked = false;
            return;
        }

        if (null == NetManager.instance)
        {
            return;
        }

        // Debounces the property sync to 0.5 seconds after the last tap, so quick toggles send
        // only one update.
        CancelInvoke("SyncSpecialPowers");
        Invoke("SyncSpecialPowers", 0.5f);

        float cardPositionX = 0f;
        // Slide-in start x is the left arrow's right edge plus one cell per card position, less
        // one cell. For example, with the edge at 100 and cells of 130, Shield gives 100 + 130 −
        // 130 = 100. Doubler, Tripler and Fourplay set only the flag, so they start at −cellWidth.
        float maxWidth = (m_BoostGridLeftArrow.transform.localPosition.x + m_BoostGridLeftArrow.width * 0.5f);
        switch (powerToggle.m_PowerType)
        {
            case PowerUpType.Egg:
                NetManager.instance.SpecialShuriken = UIToggle.current.value;
                cardPositionX = maxWidth;
                break;

            case PowerUpType.Shield:
                NetManager.instance.SpecialShield = UIToggle.current.value;
                cardPositionX = (m_BoostCardGrid.cellWidth + maxWidth);
                break;

            case PowerUpType.Trap:
                NetManager.instance.SpecialPunchBox = UIToggle.current.value;
                cardPositionX = (m_BoostCardGrid.cellWidth * 2f + maxWidth);
                break;
            case PowerUpType.SuperRun:
                NetManager.instance.SpecialSuperRun = UIToggle.current.value;
                cardPositionX = (m_BoostCardGrid.cellWidth * 3f + maxWidth);
                break;
            case PowerUpType.PortalGun:
               NetManager.instance.SpecialPortal = UIToggle.current.value;
                cardPositionX = (m_BoostCardGrid.cellWidth * 4f + maxWidth);
               break;

            case PowerUpType.HomingRocket:
                NetManager.instance.SpecialRocket = UIToggle.current.value;
                cardPositionX = (m_BoostCardGrid.cellWidth * 5f + maxWidth);
                break;

            case PowerUpType.Doubler:
                NetManager.instance.Doubler = UIToggle.current.value;
                break;
            case PowerUpType.Tripler:
                NetManager.instance.Tripler = UIToggle.current.value;
                break;
            case PowerUpType.Fourplay:
                NetManager.instance.Fourplay = UIToggle.current.value;
                break;
        }
        cardPositionX -= m_BoostCardGrid.cellWidth;

        // Unchecking restores the shown count, clears the first of the three slots holding this
        // card's icon, and re-enables the owned cards.
        if (!UIToggle.current.value)
        {
            powerToggle.m_CardCount.text = string.Format("{0}", powerToggle.m_CardInfo.Count);
            powerToggle.IsEquipped = false;

            string strIcon = powerToggle.m_CardInfo.Icon;
            if (!string.IsNullOrEmpty(m_MyPlayerWidget.m_Power_01.spriteName)
                && m_MyPlayerWidget.m_Power_01.spriteName == (strIcon))
            {
                m_MyPlayerWidget.m_Power_01.spriteName = null;
            }
            else if (!string.IsNullOrEmpty(m_MyPlayerWidget.m_Power_02.spriteName)
                     && m_MyPlayerWidget.m_Power_02.spriteName == (strIcon))
            {
                m_MyPlayerWidget.m_Power_02.spriteName = null;
            }
            else if (!string.IsNullOrEmpty(m_MyPlayerWidget.m_Power_03.spriteName)
                     && m_MyPlayerWidget.m_Power_03.spriteName == (strIcon))
            {
                m_MyPlayerWidget.m_Power_03.spriteName = null;
            }
            
			EnableSpecialPowers();
            m_SelectingSpecialPower = false;
            return;
        }

        // Checking fills the first empty slot of the three. The icon slides in from the card's x
        // at height − 300, and the count shows one fewer, while CardInfo.Count itself stays
        // unchanged.
        if (string.IsNullOrEmpty(m_MyPlayerWidget.m_Power_01.spriteName))
        {
            Vector3 tmpPos = m_MyPlayerWidget.m_Power_01.transform.localPosition;
            TweenPosition tp = m_MyPlayerWidget.m_Power_01.gameObject.AddComponent<TweenPosition>();
            tp.from = new Vector3(cardPositionX, m_BackgroundTexture.height - 300, tmpPos.z);
            tp.to = tmpPos;
            tp.duration = 0.5f;
            tp.delay = 0f;
            tp.ResetToBeginning();
            tp.PlayForward();
            SetSpriteWithScale(m_MyPlayerWidget.m_Power_01, powerToggle.m_CardInfo.Icon, 0.4f);
            powerToggle.m_CardCount.text = string.Format("{0}", powerToggle.m_CardInfo.Count - 1);
            powerToggle.IsEquipped = true;
        }
        else if (string.IsNullOrEmpty(m_MyPlayerWidget.m_Power_02.spriteName))
        {
            Vector3 tmpPos = m_MyPlayerWidget.m_Power_02.transform.localPosition;
            TweenPosition tp = m_MyPlayerWidget.m_Power_02.gameObject.AddComponent<TweenPosition>();
            tp.from = new Vector3(cardPositionX, m_BackgroundTexture.height - 300, tmpPos.z);
            tp.to = tmpPos;
            tp.duration = 0.5f;
            tp.delay = 0f;
            tp.ResetToBeginning();
            tp.PlayForward();
            SetSpriteWithScale(m_MyPlayerWidget.m_Power_02, powerToggle.m_CardInfo.Icon, 0.4f);
            powerToggle.m_CardCount.text = string.Format("{0}", powerToggle.m_CardInfo.Count - 1);
            powerToggle.IsEquipped = true;
        }
        else if (string.IsNullOrEmpty(m_MyPlayerWidget.m_Power_03.spriteName))
        {
            Vector3 tmpPos = m_MyPlayerWidget.m_Power_03.transform.localPosition;
            TweenPosition tp = m_MyPlayerWidget.m_Power_03.gameObject.AddComponent<TweenPosition>();
            tp.from = new Vector3(cardPositionX, m_BackgroundTexture.height - 300, tmpPos.z);
            tp.to = tmpPos;
            tp.duration = 0.5f;
            tp.delay = 0f;
            tp.ResetToBeginning();
            tp.PlayForward();
            SetSpriteWithScale(m_MyPlayerWidget.m_Power_03, powerToggle.m_CardInfo.Icon, 0.4f);
            powerToggle.m_CardCount.text = string.Format("{0}", powerToggle.m_CardInfo.Count - 1);
            powerToggle.IsEquipped = true;
            // Filling the third slot disables every unchecked card, so no fourth card can be
            // picked.
            DisableUnUsedSpecialPowers();
        }
        else
        {
            UIToggle.current.isChecked = false;
            DisableUnUsedSpecialPowers();
        }
        m_SelectingSpecialPower = false;
    }

    /// <summary>
    /// Makes the sprite pixel-perfect and then scales it; for example, 100×80 at 0.4 becomes 40×32.
    /// An empty name is assigned without resizing.
    /// </summary>
    private void SetSpriteWithScale(UISprite sprite, string spriteName, float scale)
    {
        if (string.IsNullOrEmpty(spriteName))
        {
            sprite.spriteName = spriteName;
            return;
        }
        sprite.spriteName = spriteName;
        sprite.MakePixelPerfect();
        sprite.width = (int)(sprite.width * scale);
        sprite.height = (int)(sprite.height * scale);
    }

    /// <summary>
    /// Icons that match no card map to PowerUpType.None.
    /// </summary>
    private PowerUpType GetPowerTypeByIconName(string iconName)
	{
        CardInfo card = CardManager.GetCardByPowerIcon(iconName);

        if (card == null)
        {
            return PowerUpType.None;
        }

        return card.PowerType;
	}

    /// <summary>
    /// Power types with no card map to an empty icon, which SetSpriteWithScale shows as a cleared
    /// slot.
    /// </summary>
    private string GetIconNameByPowerType(PowerUpType powerType)
	{
        CardInfo card = CardManager.GetCardByPowerType(powerType);

        if (card == null)
        {
            return string.Empty;
        }

        return card.Icon;
	}

	/// <summary>
	/// Disables every card whose toggle is unchecked.
	/// </summary>
	private void DisableUnUsedSpecialPowers()
	{
		foreach(LobbyCardItem power in m_SpecialPowers)
		{
			UIToggle powerToggle = power.GetComponent<UIToggle>();
			if (!powerToggle.isChecked) 
			{
				power.Disable();
			}
            
		}
	}
    
	/// <summary>
	/// Re-enables every card that has info loaded and is owned.
	/// </summary>
	private void EnableSpecialPowers()
	{
		foreach(LobbyCardItem power in m_SpecialPowers)
		{
			if (power.m_CardInfo != null && power.m_CardInfo.IsOwned) {
				power.Enable();
			}
		}
	}

	/// <summary>
	/// Turns the local widget's three slot icons into power types and writes them to "p1" to "p3",
	/// but only when one differs from the current values; other clients pick the change up in
	/// OnPhotonPlayerPropertiesChanged. Nothing is sent when the player has no custom properties,
	/// and the casts expect all three keys to hold ints.
	/// </summary>
	private void SyncSpecialPowers()
	{
		CancelInvoke ("SyncSpecialPowers");

		PowerUpType powerUp1 = GetPowerTypeByIconName(m_MyPlayerWidget.m_Power_01.spriteName);
		PowerUpType powerUp2 = GetPowerTypeByIconName(m_MyPlayerWidget.m_Power_02.spriteName);
		PowerUpType powerUp3 = GetPowerTypeByIconName(m_MyPlayerWidget.m_Power_03.spriteName);

		ExitGames.Client.Photon.Hashtable customPlayerProperties = PhotonNetwork.player.customProperties;
		
		if (customPlayerProperties == null || customPlayerProperties.Count < 1)
		{
			return;
		}
        
        
        bool hasPowerChanged = false;
        
        if ((int)customPlayerProperties["p1"] != (int)powerUp1
                    ||(int)customPlayerProperties["p2"] != (int)powerUp2
                        ||(int)customPlayerProperties["p3"] != (int)powerUp3)
        {
            hasPowerChanged = true;
        }

		if (hasPowerChanged)
		{
			customPlayerProperties["p1"] = (int)powerUp1;
			customPlayerProperties["p2"] = (int)powerUp2;
			customPlayerProperties["p3"] = (int)powerUp3;
			PhotonNetwork.player.SetCustomProperties (customPlayerProperties);
		}
	}

	/// <summary>
	/// Publishes the player's taunt texts in the player properties under "pr", "tf", "ts" and "tl".
	/// </summary>
	private void SetRaceTauntsForMyPlayer()
	{	
		ExitGames.Client.Photon.Hashtable customPlayerProperties = PhotonNetwork.player.customProperties;
			
		customPlayerProperties ["pr"] = PlayerProfile.TauntLobby.Taunt;
		customPlayerProperties ["tf"] = PlayerProfile.TauntWin.Taunt;
		customPlayerProperties ["ts"] = PlayerProfile.TauntLoss.Taunt;
		customPlayerProperties ["tl"] = PlayerProfile.TauntLoss.Taunt;
		
		PhotonNetwork.player.SetCustomProperties (customPlayerProperties);

	}

    /// <summary>
    /// Same slide start x as in OnSpecialPowerCheckBoxTap, then moved left by podium index: 0 cells
    /// for index 1, 1.5 for 2, 3.5 for 3 and 5 for 4. For example, Trap with edge 100 and cells of
    /// 130 at index 3 gives 230 − 455 = −225. Other indexes get no shift.
    /// </summary>
    private float GetCardXPosition(PowerUpType type, int index)
    {
        float positionX = 0f;
        float maxWidth = (m_BoostGridLeftArrow.transform.localPosition.x + m_BoostGridLeftArrow.width * 0.5f);
        switch (type)
        {
            case PowerUpType.Egg:
                positionX = maxWidth;
                break;

            case PowerUpType.Shield:
                positionX = (m_BoostCardGrid.cellWidth + maxWidth);
                break;

            case PowerUpType.Trap:
                positionX = (m_BoostCardGrid.cellWidth * 2f + maxWidth);
                break;
            case PowerUpType.SuperRun:
                positionX = (m_BoostCardGrid.cellWidth * 3f + maxWidth);
                break;
            case PowerUpType.PortalGun:
                positionX = (m_BoostCardGrid.cellWidth * 4f + maxWidth);
                break;

            case PowerUpType.HomingRocket:
                positionX = (m_BoostCardGrid.cellWidth * 5f + maxWidth);
                break;

            case PowerUpType.Doubler:
                break;
            case PowerUpType.Tripler:
                break;
            case PowerUpType.Fourplay:
                break;
        }
        positionX -= m_BoostCardGrid.cellWidth;

        switch(index)
        {
            case 1: break;
            case 2: positionX -= m_BoostCardGrid.cellWidth * 1.5f; break;
            case 3: positionX -= m_BoostCardGrid.cellWidth * 3.5f; break;
            case 4: positionX -= m_BoostCardGrid.cellWidth * 5.0f; break;
        }

        return positionX;
    }

	/// <summary>
	/// Only players with a podium slot are updated. For each of the three slots, the icon is always
	/// set. It slides in only when the slot was empty, the card is not None, the slot's name
	/// differs from the local player's name, and this client is not the master of a friends race
	/// before Go.
	/// </summary>
	private void UpdateSpecialPowersFor(PhotonPlayer player, ExitGames.Client.Photon.Hashtable customPlayerProperties)
	{
        ConnectedPlayersWidget widget = GetPlayerWidgetByPhotonPlayer(player);

        if (widget == null || widget.sourceObject == null) 
        {
            return;
        }

        PowerUpType type = (customPlayerProperties["p1"] == null ? PowerUpType.None : (PowerUpType)(((int) customPlayerProperties["p1"])));
        bool isAlreadyOccupied = !string.IsNullOrEmpty(widget.m_Power_01.spriteName);
        SetSpriteWithScale(widget.m_Power_01, GetIconNameByPowerType(type), 0.4f);
        bool showAnimation = true;

        if (GameManager.Instance.m_RaceType == "f"
            && PhotonNetwork.isMasterClient 
            && !m_GameStartInitiated)
        {
            showAnimation = false;
        }
        
        if (showAnimation && !isAlreadyOccupied && (int) type!=0 && widget.m_PlayerName.text != m_MyPlayerWidget.m_PlayerName.text)
        {
            float cardPositionX = GetCardXPosition(type, widget.m_Index);
            Vector3 tmpPos = widget.m_Power_01.transform.localPosition;
            TweenPosition tp = widget.m_Power_01.gameObject.AddComponent<TweenPosition>();
            tp.from = new Vector3(cardPositionX, m_BackgroundTexture.height - 300, tmpPos.z);
            tp.to = tmpPos;
            tp.duration = 0.5f;
            tp.delay = 0f;
            tp.ResetToBeginning();
            tp.PlayForward();
            Util.Log("[CARDS] - cardX: " + cardPositionX + " pwx: " + widget.m_PlayerCharacter.transform.localPosition.x + " cw: " + m_BoostCardGrid.cellWidth);
        }

        type = (customPlayerProperties["p2"] == null ? PowerUpType.None : (PowerUpType)(((int) customPlayerProperties["p2"])));
        isAlreadyOccupied = !string.IsNullOrEmpty(widget.m_Power_02.spriteName);
        SetSpriteWithScale(widget.m_Power_02, GetIconNameByPowerType(type), 0.4f);
        if (showAnimation && !isAlreadyOccupied && (int) type!=0 && widget.m_PlayerName.text != m_MyPlayerWidget.m_PlayerName.text)
        {
            float cardPositionX = GetCardXPosition(type, widget.m_Index);
            Vector3 tmpPos = widget.m_Power_02.transform.localPosition;
            TweenPosition tp = widget.m_Power_02.gameObject.AddComponent<TweenPosition>();
            tp.from = new Vector3(cardPositionX, m_BackgroundTexture.height - 300, tmpPos.z);
            tp.to = tmpPos;
            tp.duration = 0.5f;
            tp.delay = 0f;
            tp.ResetToBeginning();
            tp.PlayForward();
        }

        type = (customPlayerProperties["p3"] == null ? PowerUpType.None : (PowerUpType)(((int) customPlayerProperties["p3"])));
        isAlreadyOccupied = !string.IsNullOrEmpty(widget.m_Power_03.spriteName);
        SetSpriteWithScale(widget.m_Power_03, GetIconNameByPowerType(type), 0.4f);
        if (showAnimation && !isAlreadyOccupied && (int) type!=0 && widget.m_PlayerName.text != m_MyPlayerWidget.m_PlayerName.text)
        {
            float cardPositionX = GetCardXPosition(type, widget.m_Index);
            Vector3 tmpPos = widget.m_Power_03.transform.localPosition;
            TweenPosition tp = widget.m_Power_03.gameObject.AddComponent<TweenPosition>();
            tp.from = new Vector3(cardPositionX, m_BackgroundTexture.height - 300, tmpPos.z);
            tp.to = tmpPos;
            tp.duration = 0.5f;
            tp.delay = 0f;
            tp.ResetToBeginning();
            tp.PlayForward();
        }
	}

    /// <summary>
    /// Linear search by Photon player ID; returns null when no slot holds the player.
    /// </summary>
    private ConnectedPlayersWidget GetPlayerWidgetByPhotonPlayer(PhotonPlayer player)
    {
        ConnectedPlayersWidget widgetToReturn = null;
        for (int i = 0; i < m_ConnectedPlayerNames.Count; i++)
        {
            widgetToReturn = m_ConnectedPlayerNames[i];
            if (widgetToReturn.sourceObject == null)
            {
                widgetToReturn = null;
                continue;
            }

            if (widgetToReturn.sourceObject.ID == player.ID)
            {
                break;
            }
            widgetToReturn = null;
        }
        return widgetToReturn;
    }

	/// <summary>
	/// Hides the buy button so the pack cannot be bought twice; failure paths show it again.
	/// </summary>
	private void BuyCardsButtonClicked(GameObject go)
	{
        GameEvents.ViaScreen = "Lobby";
        GameEvents.LogEvent("Race-Lobby-3PackTap");
		m_BuyCardsButton.SetActive(false);

        GameEvents.ViaScreen = "Lobby";
        PurchaseItem(Store.PackOf3Cards, "coin", false, PurchaseCardPackSuccessfull);
    }

    /// <summary>
    /// Needs at least three card ids; anything less shows the button again. The three big cards are
    /// placed a third of the width apart: for a width of 1024 that is −341, 0 and 341. The big
    /// animation is removed at 1.5 seconds, while the small cards pulse and the counts refresh at 2
    /// seconds.
    /// </summary>
    private void PurchaseCardPackSuccessfull(bool status, string[] cardIds, string id)
    {
        if (!status || cardIds == null || cardIds.Length < 3)
        {
            m_BuyCardsButton.SetActive(true);
            return;
        }
        AppEvents.LogEvent("CardPurchase", id);

        // Race-Lobby-3PackSuccess
        GameEvents.LogEvent("Race-Lobby-3PackSuccess");

        List<CardInfo> purchasedCards = CardManager.GetCardsFromIds(cardIds);
        // You got cards animation
        m_LobbyCardsAnimation = Instantiate(m_LobbyCardsAnimationPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        m_LobbyCardsAnimation.transform.parent = m_Panel.transform;
        m_LobbyCardsAnimation.transform.localScale = Vector3.one;

        CardsAnimation ca = m_LobbyCardsAnimation.GetComponent<CardsAnimation>();
        ca.m_Card1Front.mainTexture = AssetManager.Instance.GetCardByName(purchasedCards[0].CardImage);
        ca.m_Card2Front.mainTexture = AssetManager.Instance.GetCardByName(purchasedCards[1].CardImage);
        ca.m_Card3Front.mainTexture = AssetManager.Instance.GetCardByName(purchasedCards[2].CardImage);

        int backgroundWidth = m_BackgroundTexture.width;
        int pos = backgroundWidth / 3;
        int left = pos * -1;
        int center = left + pos;
        int right = center + pos;

        Vector3 leftPos = new Vector3(left, 0, 0);
        Vector3 centerPos = new Vector3(center, 0, 0);
        Vector3 rightPos = new Vector3(right, 0, 0);

        ca.m_Card1.transform.localPosition = leftPos;
        ca.m_Card2.transform.localPosition = centerPos;
        ca.m_Card3.transform.localPosition = rightPos;

        StartCoroutine(AnimateSmallCard(GetCardObjectByName(purchasedCards[0].Name), 2f));
        StartCoroutine(AnimateSmallCard(GetCardObjectByName(purchasedCards[1].Name), 2f));
        StartCoroutine(AnimateSmallCard(GetCardObjectByName(purchasedCards[2].Name), 2f));
        Invoke("RePopulateCardsGrid", 2f);
        Invoke("HideCardsAnimation", 1.5f);

        m_CoinsHud.Refresh();
        m_CoinsHud.m_Coins.text = PlayerProfile.Coins.ToString();

        GameEvents.LogEvent("CardsPurchaseSuccess");
    }

    /// <summary>
    /// Only the "coin" currency type is handled here. The shortfall is the price minus the current
    /// coins; for example, a price of 300 with 120 coins gives 180. If a jade trade item covers the
    /// shortfall, it is put first in the purchase list and the trade popup asks for confirmation;
    /// otherwise the purchase goes straight to the server. An unknown currency reports failure
    /// through the callback.
    /// </summary>
    private void PurchaseItem(string itemId, string currency, bool isOffer, System.Action<bool, string[], string> callback)
    {
        GameElement item = GameElementManager.GetGameElementById(itemId);
        Util.Log("Purchasing Item Id: " + item.Id + " using " + currency);

        if (!string.IsNullOrEmpty(currency))
        {
            GameElementCurrency currencyToPurchaseWith = item.Currency.GetCurrencyByCurrencyType(currency);

            if (currencyToPurchaseWith != null)
            {
                List<Tuple<string, string, bool>> inGameElementsToPurchase = new List<Tuple<string, string, bool>> { 
                    new Tuple<string, string, bool>(itemId, currency, isOffer) 
                };

                if (currencyToPurchaseWith.Type == "coin")
                {
                    int coinsToBuy = Convert.ToInt32(currencyToPurchaseWith.Value) - PlayerProfile.Coins;

                    StoreItem itemToPurchase = CurrencyConvertor.GetCoinConversionUsingInAppItem(coinsToBuy);
                    string itemIdToTrade = CurrencyConvertor.GetCoinConversionUsingJade(coinsToBuy);

                    if (!string.IsNullOrEmpty(itemIdToTrade))
                    {
                        StoreItem storeItem = Store.GetStoreItemById(itemIdToTrade);
                        inGameElementsToPurchase.Insert(0, new Tuple<string, string, bool>(storeItem.Id, "jade", false));
                        string message = string.Format("Trade jade for {0} coins?", storeItem.Quantity);

                        GameEvents.LogEvent("Insufficient-CoinsPopup-Shown", new Dictionary<string, string>(){{"Type", item.Id}, {"Cost", string.Format("{0}Jade", storeItem._DefaultPrice.ToString())}});
                        m_CoinsTradePopup.Show("Not Enough Coins", message, storeItem._DefaultPrice, (status) => {
                            if (status)
                            {
                                // When GetCoinConversionUsingInAppItem returns an item, confirming
                                // the trade sends the player to the jade store instead of
                                // purchasing, after checking that an account is present on the
                                // device.
                                if (itemToPurchase == null)
                                {
                                    PurchaseItem(inGameElementsToPurchase, callback);
                                }
                                else
                                {
                                     GameEvents.LogEvent("Insufficient-JadePopup-Shown", new Dictionary<string, string>(){{"Type", item.Id}, {"Cost", string.Format("{0}Jade", itemToPurchase.Quantity.ToString())}});
                                    message = "Do you want to get more from the store? You will be disconnected from the lobby.";

                                    if (!Etcetera.CheckIfAccountPresent())
                                    {
                                        m_BuyCardsButton.SetActive(true);
                                        HidePurchaseLoading();
                                        Etcetera.ShowAlert("Not Signed In", "Please login to your Google Account to make the purchase" , "Ok");
                                        return;
                                    }

                                    ShowNativePopup("Jade", "NOT ENOUGH JADE", message, "YES", "NO", (nativePopupStatus) => {
                                        if (nativePopupStatus)
                                        {
                                            GameEvents.LogEvent("Insufficient-JadePopup-Ok-Tapped", new Dictionary<string, string>(){{"Type", item.Id}, {"Cost", string.Format("{0}Jade", itemToPurchase.Quantity.ToString())}});
                                            if (itemToPurchase == null)
                                            {
                                                PurchaseItem(inGameElementsToPurchase, callback);
                                            }
                                            else
                                            {
                                                GameManager.StoreType = "Jade";
                                                GetMoreCoinsOnTap(true);
                                            }
                                           
                                        }
                                        else
                                        {
                                             GameEvents.LogEvent("Insufficient-JadePopup-Cancel-Tapped", new Dictionary<string, string>(){{"Type", item.Id}, {"Cost", string.Format("{0}Jade", itemToPurchase.Quantity.ToString())}});
                                             m_BuyCardsButton.SetActive(true);
                                            HidePurchaseLoading();
                                        }
                                    });
                                }
                            }
                            else
                            {
                                m_BuyCardsButton.SetActive(true);
                                HidePurchaseLoading();
                            }
                        });

                        // Set after the popup opens, so GetMoreCoinsOnTap knows a trade alert is
                        // in progress.
                        m_BuyCardCoinsAlertShown = true;
                    }
                    else
                    {
                        PurchaseItem(inGameElementsToPurchase, callback);
                    }
                }
            }
            else
            {
                callback(false, null, "Unknown Id");
            }

        }
        else
        {
            callback(false, null, "Unknown Id");
        }
    }
    
    /// <summary>
    /// Sends only the in-game elements: no in-app product, currency "usd" and cost 0.
    /// </summary>
    private void PurchaseItem(List<Tuple<string, string, bool>> inGameElements, System.Action<bool, string[], string> callback)
    {
        string currency = "usd";
        float cost = 0.0f;
        string inAppReceipt = "<skip-verification-password>";
        MakePurchaseFromServer(null, null, currency, cost, inAppReceipt, inGameElements, callback);
    }
    
    /// <summary>
    /// Shows the loading overlay during the request. Each of the three outcomes hides it, clears
    /// the trade-alert flag and reports through the callback: success with the new card ids, the
    /// error text, or "Partial Purchase".
    /// </summary>
    private void MakePurchaseFromServer(string inAppGameElementId, string inAppProductId, string inAppCurrency, float inAppCost, string inAppReceipt, List<Tuple<string, string, bool>> inGameElements, System.Action<bool, string[], string> callback)
    {
        ShowPurchaseLoading();
        NinjumpAPI.Purchase(inAppGameElementId, inAppProductId, inAppCurrency, inAppCost, inAppReceipt, false, inGameElements, (newIds, newCardIds) => {
                HidePurchaseLoading();
                m_BuyCardCoinsAlertShown = false;
                if (callback != null)
                {
                    callback(true, newCardIds, "Success");
                }
            }, (error) => {
                HidePurchaseLoading();
                m_BuyCardCoinsAlertShown = false;
				if (callback != null)
                {
                    callback(false, null, error);
                }
         }, (failedItems) => {
                HidePurchaseLoading();
                m_BuyCardCoinsAlertShown = false;
				if (callback != null)
                {
                    callback(false, null, "Partial Purchase");
                }
		});
    }

	/// <summary>
	/// Takes the icon first, while m_Popup.Show takes the title first, so this wrapper reorders the
	/// arguments.
	/// </summary>
	private void ShowNativePopup(string icon, string title, string message, string positiveButtonText, string negativeButtonText, System.Action<bool> callback)
    {
        m_Popup.Show(title, icon, message, positiveButtonText, negativeButtonText, callback);
    }

    /// <summary>
    /// An expired session leaves the room and shows the disconnect popup, whose OK leaves the
    /// lobby.
    /// </summary>
    private void HandleOnSessionExpired()
    {
        DisconnectFromRoom();

        ShowNativePopup("DisconnectedIcon", "Disconnected", "Disconnected from Server!", "OK", string.Empty, DisconnectedPopupCallback);
    }

    /// <summary>
    /// Leaves the room, disconnects from Photon, then shows the server-unavailable alert.
    /// </summary>
    private void OnServerNotAvailable(string message)
    {
        DisconnectFromRoom();
        JuneNetworking.Disconnect();
        ShowCustomServerUnavailablePopup();
    }


    private void ShowCustomServerUnavailablePopup()
    {
        Util.Log("[RaceSelection] ShowServerNotAvailabelPopup");
        // Set so that the back key can complete the alert's OK path through BackButtonPressed.
        CustomServerUnavailablePopupShown = true;

        Etcetera.ShowAlert("Can't connect", NinjumpAPI.ServerUnavailableMessage, "OK", (buttonText) => {
            CustomServerUnavailablePopupOkPressed(); 
        });
    }

    /// <summary>
    /// Clears the flag, lets GameManager handle the server-down OK, then leaves the lobby as a
    /// non-button exit.
    /// </summary>
    private void CustomServerUnavailablePopupOkPressed()
    {
        CustomServerUnavailablePopupShown = false;
        
        GameManager.Instance.OnServerDownOnTap("OK");
        BackButtonClicked(null);
    }

	#region Audio
	/// <summary>
	/// Plays the clip only when sound effects are on and the AudioSource found in Start exists.
	/// </summary>
	private void PlaySound(AudioClip clip)
	{
		if (Settings.IsSoundFxOn && null != m_AudioSource ) 
		{
			m_AudioSource.clip = clip;
			m_AudioSource.Play();
		}
	}

	#endregion

}
