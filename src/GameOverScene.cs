/*
 * Runs the results screen shown after a race. Start picks the background for the map, saves the
 * real tutorial state and then forces it to complete, wires every button, plays the finisher
 * animations from GameManager.Instance.m_TimeChart, and in multiplayer either reopens or leaves
 * the network room. The results then unfold through a chain of Invoke calls, tween callbacks and
 * coroutines: ShowProfilesAndCardsUsed, ShowPlayerProfile, ShowResultsPanel, ShowSyncedResults, an
 * optional first-place card, ShowXPIncreasing, ShowCoinsTrophiesMedalsAnimation, ShowOffer and
 * AfterFirstPlaceCardShown, which branches into card unlocks, league popups or ShowButtons. A set
 * of bool flags records which popup is open, so BackButtonPressed can close the top one first.
 * Purchases go through the PurchaseItem overloads, which all end in MakePurchaseFromServer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using June.VideoAds;
using UnityEngine;
using Object = UnityEngine.Object;

public class GameOverScene : Photon.MonoBehaviour
{
	public UITexture m_BackgroundTexture;
	public TweenPosition m_MenuMoveTween;
	public GameObject m_ButtonBase;
	public GameObject m_HomeButton;
	public GameObject m_ShopButton;
	public GameObject m_MultiplayerReplayButton;
	public GameObject m_RaceText;
	public UILabel m_RaceOnlineLabel;
	public GameObject[] m_PlayersAnimatedSprite;
	public GameObject[] m_PlayerIndicators;
	public LobbySpeechBubble[] m_PlayerSpeechBubbles;
	public PlayerResultItem[] m_PlayerResultItems;
	public GameObject m_BottomPodiumContainer;
	/// <summary>
	/// Store product identifier. CardPackButtonOnTap uses it to look up the card pack price label,
	/// and CardPackBuyButtonOnTap uses it as the ProductId of the store item it builds.
	/// </summary>
	private const string OFFER_CARD_PACK_ID = "com.june.njdash.offer1";
	bool HasWonCard = false;
	/// <summary>
	/// Set in AfterFirstPlaceCardShown for multiplayer races once leagues are unlocked. It sends
	/// the flow to CallShowLeague unless IsShowJoinLeague takes priority.
	/// </summary>
	bool IsShowLeague = false;
	/// <summary>
	/// Set when the race-end unlocked items contain a specific id. While it is true, the
	/// join-league popups are shown in place of the league standings.
	/// </summary>
	bool IsShowJoinLeague = false;
	public GameObject m_LeagueIntroPopup;
	public GameObject m_LeagueIntroButton;
	public GameObject m_JoinLeaguePopup;
	public GameObject m_JoinLeagueButton;
	public GameObject m_JoinLeagueLoader;
	public GameObject m_MultiplayerRewardsContent;
	public GameObject m_PlayerLevelContent;
	public UILabel m_PlayerName;
	public GameObject m_ResultPlayerNamesContent;
	public GameObject m_MultiplayerRaceCoins;
	public ParticleSystem m_LevelUpParticle;
	public AudioClip m_CoinCounting;
	public AlertPopupScript m_Popup;
	public CoinsTradePopupScript m_CoinsTradePopup;
	public GameObject m_Coins;
	public GameObject m_Trophies;
	public GameObject m_Medals;
	public UILabel m_CoinsLabel;
	public UILabel m_TrophiesLabel;
	public UILabel m_MedalsLabel;
	public UILabel m_Level;
	public UISprite m_LevelCharacter;
	public UISprite m_LevelProgress;
	public UILabel m_TotalCoins;
	public UISprite m_TotalCoinsIcon;
	public UILabel m_TotalJades;
	public GameObject m_CoinsJadesHud;
	public WaitingPopoverScript m_WaitingPopover;
	public AudioClip m_Rank1Sound;
	public AudioClip m_Rank2Sound;
	public AudioClip m_Rank3Sound;
	public AudioClip m_Rank4Sound;
	public AudioClip m_WinCardSound;
	public AudioSource m_AudioSource;
	public GameObject m_WinningLeagueItemPrefab;
	public UIPanel m_PlayersPanel;
	public UIGrid m_PlayersGrid;
	public UIScrollView m_PlayersScrollView;
	public System.Collections.Generic.List<BackgroundImage> m_BackgroundImages;
	public List<GameObject> m_PlayersList;
	public GameObject m_LeagueRank;
	public UISprite m_LeagueIcon;
	public UILabel m_LeagueTitle;
	public UILabel m_TimeRemaining;
	/// <summary>
	/// While true, Update rewrites the league countdown every frame. PopulateLeague sets it only
	/// for a league that has not expired, and LeagueCloseButtonOnTap reads it to choose between
	/// closing the popup and opening the Leagues scene.
	/// </summary>
	bool UpdateTime = false;
	public GameObject m_LeagueCloseButton;
	public GameObject m_CoinsParticle;
	public GameObject m_LeagueSensei;
	public UILabel m_LeagueSenseiMessage;
	/// <summary>
	/// Set by the first-time medal tutorial in CallShowLeague. ShowLeague and PopulateLeague read
	/// it to reset the medals panel depth and show the rank-by-medals sensei message.
	/// </summary>
	bool ShowFirstTimeLeagueMessage = false;
	public GameObject m_TimerControl;
	public GameObject m_LeagueEndedText;
	/// <summary>
	/// Rank and NewRank are 1-based positions in league.Players, taken before and after this race's
	/// medals. PopulatePlayer later overwrites Rank with the row the owner lands on, and
	/// AlignPlayersDragpanel uses that value.
	/// </summary>
	private int Rank;
	private int NewRank;
	/// <summary>
	/// Delay in seconds before each popup or step that AfterFirstPlaceCardShown schedules.
	/// </summary>
	private float TotalRewardsTime = 2f;
	/// <summary>
	/// Makes ShowSyncedResults run at most once, even though both the results message and
	/// ShowResultsPanel can call it.
	/// </summary>
	private bool m_ResultsShown = false;
	public TweenPosition m_ResultPanelTween;
	public GameObject m_FirstPlaceCardSection;
	public UILabel m_RewardsPanelHeading;
	public UITexture m_FirstPlaceCardTexture;
	public ParticleSystem m_FirstPlaceCardParticle;
	public GameObject m_OfferSection;
	public UILabel m_DiscountLabel;
	public List<UILabel> m_XPLabels;
	public RaceEndCallToActionPrefab m_RaceEndCallToActionWidget;
	public GameObject m_ChangeProfilePicButton;
	public GameObject m_SpecialOffersButton_Small;
	public GameObject m_SpecialOffersButton_Big;
	public GameObject m_WatchVideoButton_Small;
	public GameObject m_WatchVideoButton_Big;
	public GameObject m_WatchVideoPracticeButton_Big;
	public GameObject m_WatchVideoPracticeButton_Small;
	public UILabel m_FetchingCoinsMessage;
	public GameObject m_ProfileEditConnectButton;
	public GameObject m_ProfileEditCloseButton;
	public GameObject m_ProfileEditPanel;
	public GameObject m_SharePopup;
	public GameObject m_RateButton;
	public GameObject m_ShareCloseButton;
	public bool IsUserLeveledUp = false;
	public GameObject m_CardPackPanel;
	public GameObject m_CardPackCloseButton;
	public GameObject m_CardPackBuyButton;
	public GameObject m_TauntsGrid;
	public GameObject m_TauntButtons;
	public GameObject m_GreetingsTauntButton;
	public GameObject m_SaveFaceTauntButton;
	public GameObject m_InsultTauntButton;
	public GameObject m_FarewellTauntButton;
	/// <summary>
	/// Index in m_TimeChart of the local player, found in Start. It picks the animated sprite for
	/// the XP and level-up effects and the speech bubble for the player's own taunts.
	/// </summary>
	public int m_PlayerIndex;
	public GameObject m_TutorialCompletetionSection;
	public UILabel m_TutorialCompletetionMessage;
	public GameObject m_SenseiTutorial;
	public GameObject m_SenseiTutorialContent;
	public GameObject m_SenseiTutorialHideButton;
	public UILabel m_SenseiTutorialMessage;
	public GameObject m_BoostCards;
	public GameObject m_BoostCardsContent;
	public GameObject m_BoostCardsOkButton;
	public UITexture m_BoostCard1;
	public UITexture m_BoostCard2;
	public UITexture m_BoostCard3;
	public GameObject m_BuyCards;
	public GameObject m_BuyCardsContent;
	public GameObject m_BuyCardsStep1;
	public GameObject m_BuyCardsStep2;
	public GameObject m_BuyCardsOkButton;
	public UITexture m_BCCard1;
	public UITexture m_BCCard2;
	public UITexture m_BCCard3;
	public UILabel m_BCCard1Count;
	public UILabel m_BCCard2Count;
	public UILabel m_BCCard3Count;
	public UILabel m_BCSenseiMessage;
	public GameObject m_SingleCardUnlock;
	public GameObject m_SingleCardUnlockContent;
	public UITexture m_SCCard;
	public UILabel m_SCCount;
	public UILabel m_SCDescription;
	public UILabel m_SCTitle;
	public GameObject m_SingleCardOkButton;
	public GameObject PurchaseLoading;
	public UILabel PurchaseLoadingLabel;
	private Action<bool> _AlertPopupCallback;
	string _PositiveButtonText = string.Empty; // default value
	string _NegativeButtonText = string.Empty; // default value
	Action SenseiTutorialEndAction = null;
	/// <summary>
	/// Sensei tutorial lines keyed by race count. ShowFirstOnlineRaceTutorial starts key 3, and
	/// SenseiTutorialHideButtonOnTap looks up PlayerProfile.RacesTotal. Only ShowSenseiMessage
	/// replaces the &lt;ninja&gt; token with the player's name.
	/// </summary>
	Dictionary<int, List<String>> SenseiTutorialMessages = new Dictionary<int, List<string>> {
		{ 3, new List<string>
			{
				"Your trophy count will determine\nyour leaderboard rankings.",
				"Keep leveling up to unlock\ncool new stuff as you progress."
			}
		},
		{ 4, new List<string>
			{
				"Well done <ninja>! You're\nready to take your skills online."
			}
		}
	};
	/// <summary>
	/// Index of the next line to show. ShowSenseiMessage and SenseiTutorialHideButtonOnTap share
	/// it, and only Start resets it to 0.
	/// </summary>
	int SenseiTutorialMessageIndex = 0;
	/// <summary>
	/// The local player's 1-based finishing place, set in Start. It stays 0 if no chart entry is
	/// tagged "Player", and it is attached to most analytics events.
	/// </summary>
	int PlayerFinishedPosition = 0;
	float PlayerFinishedTime = 0;
	bool IsShowSingleCardUnlocked = false;
	/// <summary>
	/// Cleared whenever another popup (card unlocks, share, card pack, first league tutorial) has
	/// claimed this visit. CallShowLeague then skips the periodic league popup.
	/// </summary>
	bool m_CanLeaguePopupBeShown = true;
	bool m_IsTutorialComplete = false;
	/// <summary>
	/// These flags track which popup is open. BackButtonPressed checks them in a fixed order and
	/// closes only the first one that is set.
	/// </summary>
	bool CardPurchasePopupShown = false;
	bool SharePopupShown = false;
	bool NoConnectionPopupShown = false;
	bool LeaguePopupShown = false;
	bool LeagueIntroPopupShown = false;
	bool JoinLeaguePopupShown = false;
	bool RaceEndRewardsShown = false;
	bool ProfileEditPopupShown = false;
	bool BuyCardsMenu1Shown = false;
	bool BuyCardsMenu2Shown = false;
	/// <summary>
	/// Analytics tag: "BIG" when the large special offer button is active in the hierarchy,
	/// otherwise "SMALL".
	/// </summary>
	public string SPECIAL_OFFER_SIZE {
		get {
			return m_SpecialOffersButton_Big != null && m_SpecialOffersButton_Big.activeInHierarchy ? "BIG" : "SMALL";
		}
	}
	/// <summary>
	/// Analytics tag: "BIG" when either large video button (race or practice) is active, otherwise
	/// "SMALL".
	/// </summary>
	public string VIDEO_ADS_SIZE {
		get {
			return (m_WatchVideoButton_Big != null && m_WatchVideoButton_Big.activeInHierarchy) || (m_WatchVideoPracticeButton_Big != null && m_WatchVideoPracticeButton_Big.activeInHierarchy) ? "BIG" : "SMALL";
		}
	}

    // Add Friends menu variables
	public UISprite m_AddFriendsButtonIcon;
	public GameObject m_AddFriendsButton1;
	public UISprite m_AddFriendsButton1Icon;
	public GameObject m_AddFriendsButton2;
	public UISprite m_AddFriendsButton2Icon;
	public GameObject m_AddFriendsButton3;
	public UISprite m_AddFriendsButton3Icon;
	public GameObject m_AddFriendsButton4;
	public UISprite m_AddFriendsButton4Icon;
	bool m_AddFriendsButtonsVisible = false;
	/// <summary>
	/// One flag per podium slot. Each is set after a request is sent, or when the player is already
	/// a friend, so the matching button ignores further taps and shows the added icon.
	/// </summary>
	bool m_FriendRequest1Sent = false;
	bool m_FriendRequest2Sent = false;
	bool m_FriendRequest3Sent = false;
	bool m_FriendRequest4Sent = false;
	public GameObject m_SinglePlayerResults;
	public GameObject m_SenseiMessageRaceOnline;
	public GameObject m_RaceEndRewards;
	public GameObject m_RaceEndRewardsContent;
	public GameObject m_Reward1;
	public GameObject m_Reward2;
	public GameObject m_Reward3;
	public UISprite m_Character1;
	public UISprite m_Character2;
	public UISprite m_Character3;
	public GameObject m_AwesomeButton;
    // End of Add Friends menu variables

	bool m_IsLeaguePopupPopulated = false;
	/// <summary>
	/// Set when ShowResultsPanel runs. ShowSyncedResults returns early until then, so a results
	/// message that arrives first is ignored, and ShowResultsPanel reads m_RaceEndRewardsReceived
	/// instead.
	/// </summary>
	bool m_ShowResultsPanelCalled = false;
	/// <summary>
	/// Set at the end of ShowButtons. CallShowLeague and LeagueCloseButtonOnTap check it so the
	/// buttons are not shown twice.
	/// </summary>
	bool m_ShowButtonsCalled = false;

	/// <summary>
	/// Picks the background by matching the current level's MapName against each entry's MapName
	/// text, and falls back to the entry named "Default". If neither entry exists,
	/// backgroundImageClass is null and the next lines throw.
	/// </summary>
	void SetBackgroundForCurrentMap() {

		LevelInfo currentLevelInfo = LevelManager.GetLevelInfoByLevelNumber(GameManager.Instance.m_CurrentGamePlayLevelNumber);

		var backgroundImageClass = m_BackgroundImages.FirstOrDefault((i) => i.MapName.ToString() == currentLevelInfo.MapName) ?? m_BackgroundImages.FirstOrDefault((i) => i.MapName.ToString() == "Default");

		m_BackgroundTexture.material = backgroundImageClass.BackgroundMaterial;
		m_BackgroundTexture.mainTexture = backgroundImageClass.BackgroundTexture;
	}

	/// <summary>
	/// Entry point of the screen. Later steps read the state it sets: the saved tutorial flag,
	/// m_PlayerIndex, PlayerFinishedPosition and the pre-race level bar scale. It ends by
	/// scheduling ShowProfilesAndCardsUsed.
	/// </summary>
	void Start()
	{
		// Set the Image as per the Map
		SetBackgroundForCurrentMap();

		// Store IsTutorial locally
		m_IsTutorialComplete = Tutorial.IsComplete;

		// Set tutorial complete to local complete now so that the rest of this screen
		// becomes aware of the tutorial.
		Tutorial.IsComplete = true;

		// Replaces any AudioSource assigned in the inspector with the one on this object.
		// PlaySound does nothing when this is null.
		m_AudioSource = gameObject.GetComponent<AudioSource>();

		// The device back button is routed to BackButtonPressed while this scene is active.
		GameManager.SetBackButtonPressedCallback(BackButtonPressed);

		Resources.UnloadUnusedAssets();

		// Gives control of screen sleep back to the system setting.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

        if (m_IsTutorialComplete) {
		    GameEvents.ViaScreen = "Podium";
        }

		AdEventListeners();

		// For race type "q" at level 7 and above, a persistent counter counts visits and every
		// fifth one shows an interstitial. For example, a stored 4 becomes 5, 5 % 5 is 0, so the
		// ad shows and 0 is saved.
		if (GameManager.Instance.m_RaceType == "q" && PlayerProfile.Level >= 7) {
			int adDisplayCount = LocalStorage.Instance.GetIntOrDefault("ad_display_counter");
			adDisplayCount++;
			if (adDisplayCount % 5 == 0) {
				adDisplayCount = 0;
				AdHandler.ShowGameInterstitial();
			}
			LocalStorage.Instance.SetInt("ad_display_counter", adDisplayCount);
		}
		m_HomeButton.SetActive(false);
		m_ShopButton.SetActive(false);

		UpdateTime = false;
		SenseiTutorialMessageIndex = 0;

		m_PlayerName.text = PlayerProfile.PlayerName;
		m_LevelCharacter.spriteName = PlayerProfile.CurrentCharacterHeadIcon;
        Util.SetHeadIcon(m_LevelCharacter, PlayerProfile.CurrentCharacterHeadIcon);

		// Single-player and tutorial races show the current level directly, and the tutorial also
		// hides the HUD and level panel. Multiplayer races show the level as it was before this
		// race, so ShowXPIncreasing can animate up to the new value.
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer || !m_IsTutorialComplete)
		{
            if (m_IsTutorialComplete) {
                m_Level.text = string.Format("{0}", PlayerLevelManager.CurrentPlayerLevel.Level);
                m_LevelProgress.transform.localScale = new Vector3(206 * PlayerProfile.LevelCompletionPercentage / 206, 1, 1);
            } else {
                m_CoinsJadesHud.SetActive(false);
                m_PlayerLevelContent.SetActive(false);
            }
			if (m_IsTutorialComplete) {
		        m_MultiplayerRewardsContent.SetActive(false);
            }
			m_TauntButtons.SetActive(false);
		}

		else
		{
			// Pre-race XP is the current XP minus this race's XP, but never below 10. For example,
			// 250 XP with 30 earned gives 220, and 15 XP with 30 earned gives 10.
			int currentXP = Mathf.Max(10, (PlayerProfile.XP - GameManager.m_PlayerStats.m_iXPEarned));
            PlayerLevelInfo levelInfo = PlayerLevelManager.GetPlayerLevelInfoByXP(currentXP);

            float percent = PlayerLevelManager.GetLevelCompletionPercentage(currentXP);
			m_Level.text = string.Format("{0}", levelInfo.Level);
			m_LevelProgress.transform.localScale = new Vector3(206 * percent / 206, 1, 1);
			// Sets the tween start to the pre-race bar width, so the later PlayForward grows the
			// bar from there.
			m_LevelProgress.GetComponent<TweenScale>().from = m_LevelProgress.transform.localScale;
		}

		m_TotalCoins.text = PlayerProfile.Coins.ToString();
		m_TotalJades.text = PlayerProfile.Jades.ToString();

		// Without leagues unlocked, the medals counter stays hidden, and
		// ShowCoinsTrophiesMedalsAnimation also skips it.
		if (!PlayerProfile.IsLeagueUnlocked) {
			m_Medals.SetActive(false);
		}

		if (FindObjectOfType(typeof(GameManager)) != null)
		{
			GameManager.Instance.StartMenuMusic();

			var timeChart = GameManager.Instance.m_TimeChart;

			// Checks four podium slots. Slots past the chart length hide their sprite, and slots
			// past the sprite array are skipped. The hide branch indexes
			// m_PlayersAnimatedSprite[i] directly, so a chart shorter than four needs four
			// sprites.
			for (int i = 0; i < 4; i++)
			{
				if (i < timeChart.Count)
				{
					if (i >= m_PlayersAnimatedSprite.Length) {
						continue;
					}

					PodiumData item = timeChart[i];
					string characterAtlas = item.m_PlayerInfo.m_sCharacterAtlas;
					SetAnimationPrefix(m_PlayersAnimatedSprite[i], item.m_iFinishedPosition, characterAtlas, item.m_PlayerInfo.m_sCharacterColor);

					// The entry tagged "Player" is the local user. Its chart index, finishing
					// place and time are stored for the rest of the screen.
					if (item.m_sPlayerTag == "Player")
					{
						m_PlayerIndex = i;

						PlayerFinishedPosition = item.m_iFinishedPosition;
						PlayerFinishedTime = item.m_fFinishedTime;

						// Places 1 to 4 each play their own clip. Any other value plays nothing.
						switch(PlayerFinishedPosition) {
							case 1: PlaySound(m_Rank1Sound); break;
							case 2: PlaySound(m_Rank2Sound); break;
							case 3: PlaySound(m_Rank3Sound); break;
							case 4: PlaySound(m_Rank4Sound); break;
                            default: break;
						}
					}

				}
				else
				{
					// Unused podium slots are hidden so only real finishers stand on the podium.
					m_PlayersAnimatedSprite[i].gameObject.SetActive(false);
				}
			}
		}

		// Result rows start 0.3 s later, through ShowProfilesAndCardsUsed.
		Invoke("ShowProfilesAndCardsUsed", 0.3f);

		// Multiplayer clean-up. For race type "f", the player's own custom properties are
		// republished and its buffered RPCs removed. A non-master client leaves, while the master
		// resets the room properties, gives it a new id and reopens it. Every other race type just
		// leaves the room.
		if (GameManager.Instance.m_GameMode == GameMode.Multiplayer) {
			if (GameManager.Instance.m_RaceType == "f") {
				JuneNetworking.SetMyPlayersCustomProperties();

				PhotonNetwork.RemoveRPCs(PhotonNetwork.player);

				if (!PhotonNetwork.isMasterClient)
				{
					JuneNetworkingManager.LeaveRoom();
				}
				else if (PhotonNetwork.room != null)
				{
					// The room's existing properties are edited and sent back with "ba" and "O"
					// zeroed and "ri" replaced by a new unique id.
					var hash = PhotonNetwork.room.customProperties;

					hash["ba"] = 0;
					hash["O"] = 0;
					hash["ri"] = JuneNetworking.CreateUniqueRoomID();

					PhotonNetwork.room.SetCustomProperties(hash);
					// Making the room open and visible again lets players join it for another
					// race.
					PhotonNetwork.room.open = true;
					PhotonNetwork.room.visible = true;
				}
			} else {
				JuneNetworkingManager.LeaveRoom();
			}
		}

		// Both sizes depend on m_BackgroundTexture.width, so they are computed after the
		// background is set.
		AdjustPodiumScale();
		AdjustTauntButtonsScale();

		NinjumpAPI.VersionCheck();
		// Single-player races after the first show an interstitial straight away.
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer && PlayerProfile.RacesTotal > 1) {
			ShowInterstitialAd();
		}
    }

	/// <summary>
	/// Cancels any pending Invoke of itself, so a delayed call cannot show a second ad, and
	/// re-enables the replay button's collider before showing the ad.
	/// </summary>
	private void ShowInterstitialAd() {
		CancelInvoke("ShowInterstitialAd");
		m_MultiplayerReplayButton.GetComponent<BoxCollider>().enabled = true;
		AdHandler.ShowGameInterstitial(null);
	}

	/// <summary>
	/// League countdown: shown as "h : m" while at least one hour remains, otherwise as "m : s".
	/// For example, 1 h 5 m shows "1h : 5m" and 0 h 4 m 9 s shows "4m : 9s".
	/// </summary>
	void Update() {
		if (UpdateTime) {
			TimeSpan timeRemaining = NinjumpAPI.League.TimeRemaining;
			if (0 < timeRemaining.Hours) {
				m_TimeRemaining.text = string.Format("{0}h : {1}m", timeRemaining.Hours, timeRemaining.Minutes);
			} else {
				// Once minutes and seconds both reach zero or below, the timer and sensei are
				// swapped for the ended text and updating stops.
				if (0 >= timeRemaining.Minutes && 0 >= timeRemaining.Seconds) {
					m_TimerControl.SetActive(false);
					m_LeagueEndedText.SetActive(true);
					m_LeagueSensei.SetActive(false);
					m_LeagueSenseiMessage.gameObject.SetActive(false);
					UpdateTime = false;
				} else {
					m_TimeRemaining.text = string.Format("{0}m : {1}s", timeRemaining.Minutes, timeRemaining.Seconds);
				}
			}
		}
	}

	/// <summary>
	/// Each press closes one popup, checked in the order of the chain below. With none open, the
	/// scene stack is popped to MainMenu and MainMenu is pushed again.
	/// </summary>
	public void BackButtonPressed()
	{
		if (CardPurchasePopupShown) {
			CardPackCloseButtonOnTap(null);
		}
		else if (RaceEndRewardsShown) {
			AwesomeButtonOnTap(null);
		}
		else if (SharePopupShown) {
			ShareCloseButtonOnTap(null);
		}
		else if (NoConnectionPopupShown) {
			NoConnectionPopupShown = false;
			m_Popup.ClosePopup();
		}
		else if (LeaguePopupShown) {
			LeagueCloseButtonOnTap(null);
		}
		else if (LeagueIntroPopupShown) {
			LeagueIntroButtonOnTap(null);
		}
		else if (JoinLeaguePopupShown) {
			JoinLeagueButtonOnTap(null);
		}
		else if (ProfileEditPopupShown) {
			ProfileEditCloseButtonOnTap(null);
		}
		else if (BuyCardsMenu1Shown) {
			BoostCardsOkButtonOnTap(null);
		}
		else if (BuyCardsMenu2Shown) {
			BuyCardsOkButtonOnTap(null);
		}
		else {
			// Pops to MainMenu and then pushes it, so the player lands on a fresh MainMenu scene.
			SceneManager.PopScenesTill("MainMenu");
			SceneManager.PushScene("MainMenu");
		}
	}

	/// <summary>
	/// Wires every handler. Start calls this once, and a second call would add each click handler
	/// again.
	/// </summary>
	void AdEventListeners()
	{
		Messenger.AddListener<bool>("RACE_END_RESULTS_RECEIVED", ShowSyncedResults);
		UIEventListener.Get(m_HomeButton).onClick += OnHomeClick;
		UIEventListener.Get(m_ShopButton).onClick += OnShopClick;
		UIEventListener.Get(m_MultiplayerReplayButton).onClick += OnPlayAgainClick;
		UIEventListener.Get(m_LeagueCloseButton).onClick += LeagueCloseButtonOnTap;
		UIEventListener.Get(m_GreetingsTauntButton).onClick += GreetingsTauntButtonsOnTap;
		UIEventListener.Get(m_SaveFaceTauntButton).onClick += SaveFaceTauntButtonsOnTap;
		UIEventListener.Get(m_InsultTauntButton).onClick += InsultTauntButtonsOnTap;
		UIEventListener.Get(m_FarewellTauntButton).onClick += FarewellTauntButtonsOnTap;
		UIEventListener.Get(m_JoinLeagueButton).onClick += JoinLeagueButtonOnTap;
		UIEventListener.Get(m_LeagueIntroButton).onClick += LeagueIntroButtonOnTap;
		UIEventListener.Get(m_SenseiTutorialHideButton).onClick += SenseiTutorialHideButtonOnTap;
		UIEventListener.Get(m_BoostCardsOkButton).onClick += BoostCardsOkButtonOnTap;
		UIEventListener.Get(m_BuyCardsOkButton).onClick += BuyCardsOkButtonOnTap;
		UIEventListener.Get(m_SingleCardOkButton).onClick += SingleCardOkButtonOnTap;
		UIEventListener.Get(m_ChangeProfilePicButton).onClick += ChangeProfileButtonOnTap;
		UIEventListener.Get(m_SpecialOffersButton_Small).onClick += SpecialOfferButtonOnTap;
		UIEventListener.Get(m_SpecialOffersButton_Big).onClick += SpecialOfferButtonOnTap;
		UIEventListener.Get(m_WatchVideoButton_Small).onClick += WatchVideoButtonOnTap;
		UIEventListener.Get(m_WatchVideoButton_Big).onClick += WatchVideoButtonOnTap;
		UIEventListener.Get(m_WatchVideoPracticeButton_Big).onClick += WatchVideoOnPracticeModeOnTap;
		UIEventListener.Get(m_WatchVideoPracticeButton_Small).onClick += WatchVideoOnPracticeModeOnTap;
		UIEventListener.Get(m_ProfileEditConnectButton).onClick += ProfileEditConnectButtonOnTap;
		UIEventListener.Get(m_ProfileEditCloseButton).onClick += ProfileEditCloseButtonOnTap;
		UIEventListener.Get(m_ShareCloseButton).onClick += ShareCloseButtonOnTap;
		UIEventListener.Get(m_RateButton).onClick += RateButtonOnTap;
		UIEventListener.Get(m_CardPackBuyButton).onClick += CardPackBuyButtonOnTap;
		UIEventListener.Get(m_CardPackCloseButton).onClick += CardPackCloseButtonOnTap;
		UIEventListener.Get(m_RaceEndCallToActionWidget.gameObject).onClick += CallToActionPrefabOnTap;
		UIEventListener.Get(m_AddFriendsButton1).onClick += AddFriendsButton1OnTap;
		UIEventListener.Get(m_AddFriendsButton2).onClick += AddFriendsButton2OnTap;
		UIEventListener.Get(m_AddFriendsButton3).onClick += AddFriendsButton3OnTap;
		UIEventListener.Get(m_AddFriendsButton4).onClick += AddFriendsButton4OnTap;
		UIEventListener.Get(m_AwesomeButton).onClick += AwesomeButtonOnTap;

		// This is a static event, so OnDestroy removes the same handler; otherwise a destroyed
		// scene would keep receiving chat messages.
		PhotonChatManager.OnPrivateMessageReceived += HandleOnMessageRecevied;
	}

	/// <summary>
	/// Closes the race-end rewards popup. BackButtonPressed calls this with null.
	/// </summary>
	void AwesomeButtonOnTap(GameObject go) {
		m_RaceEndRewards.SetActive(false);
		RaceEndRewardsShown = false;
	}

    // Add Friends Menu Methods
    void ShowAddFriendsButtons() {
		// Shows an add-friend button above every finisher except the local player. Slot i is
		// compared with PlayerFinishedPosition, which assumes entry i of the time chart finished
		// in place i+1.
		CancelInvoke("ShowAddFriendsButtons");
		// Hides the card panel and background of every result row first, so the buttons are not
		// covered.
		foreach (var item in m_PlayerResultItems) {
			item.m_CardPanel.SetActive(false);
			item.m_BG.SetActive(false);
		}
        // Slot 1 has no name-visibility check because at least one finisher always fills it. Slots
        // 2 to 4 appear only when ShowProfilesAndCardsUsed left their name label active.
        if (PlayerFinishedPosition != 1) {
            m_AddFriendsButton1.SetActive(true);
			string username = m_PlayerResultItems[0].m_Username;
			// A player who is already a friend counts as requested, so the button shows the added
			// icon and ignores taps.
			if (NinjumpAPI.Friends != null && NinjumpAPI.Friends.IsFriendsWith(username)) {
				m_FriendRequest1Sent = true;
			}
			if (m_FriendRequest1Sent) {
				m_AddFriendsButton1Icon.spriteName = "friend_added_icon";
				m_AddFriendsButton1Icon.MakePixelPerfect();
			}
            m_AddFriendsButton1.GetComponent<TweenScale>().PlayForward();
        }
        if (PlayerFinishedPosition != 2 && m_PlayerResultItems[1].m_PlayerName.gameObject.activeInHierarchy) {
            m_AddFriendsButton2.SetActive(true);
			string username = m_PlayerResultItems[1].m_Username;
			if (NinjumpAPI.Friends != null && NinjumpAPI.Friends.IsFriendsWith(username)) {
				m_FriendRequest2Sent = true;
			}
			if (m_FriendRequest2Sent) {
				m_AddFriendsButton2Icon.spriteName = "friend_added_icon";
				m_AddFriendsButton2Icon.MakePixelPerfect();
			}
            m_AddFriendsButton2.GetComponent<TweenScale>().PlayForward();
        }
        if (PlayerFinishedPosition != 3 && m_PlayerResultItems[2].m_PlayerName.gameObject.activeInHierarchy) {
            m_AddFriendsButton3.SetActive(true);
			string username = m_PlayerResultItems[2].m_Username;
			if (NinjumpAPI.Friends != null && NinjumpAPI.Friends.IsFriendsWith(username)) {
				m_FriendRequest3Sent = true;
			}
			if (m_FriendRequest3Sent) {
				m_AddFriendsButton3Icon.spriteName = "friend_added_icon";
				m_AddFriendsButton3Icon.MakePixelPerfect();
			}
            m_AddFriendsButton3.GetComponent<TweenScale>().PlayForward();
        }
        if (PlayerFinishedPosition != 4 && m_PlayerResultItems[3].m_PlayerName.gameObject.activeInHierarchy) {
            m_AddFriendsButton4.SetActive(true);
			string username = m_PlayerResultItems[3].m_Username;
			if (NinjumpAPI.Friends != null && NinjumpAPI.Friends.IsFriendsWith(username)) {
				m_FriendRequest4Sent = true;
			}
			if (m_FriendRequest4Sent) {
				m_AddFriendsButton4Icon.spriteName = "friend_added_icon";
				m_AddFriendsButton4Icon.MakePixelPerfect();
			}
            m_AddFriendsButton4.GetComponent<TweenScale>().PlayForward();
        }
		m_AddFriendsButtonsVisible = true;
	}

	/// <summary>
	/// Each of the four tap handlers returns if its request was already sent, then passes the
	/// username from the matching result row.
	/// </summary>
	void AddFriendsButton1OnTap(GameObject go) {
		if (m_FriendRequest1Sent) {
			return;
		}
		var item = m_PlayerResultItems[0];
		SendFriendRequest(item.m_Username, go, 1);
	}

	void AddFriendsButton2OnTap(GameObject go) {
		if (m_FriendRequest2Sent) {
			return;
		}
		var item = m_PlayerResultItems[1];
		SendFriendRequest(item.m_Username, go, 2);
	}

	void AddFriendsButton3OnTap(GameObject go) {
		if (m_FriendRequest3Sent) {
			return;
		}
		var item = m_PlayerResultItems[2];
		SendFriendRequest(item.m_Username, go, 3);
	}

	void AddFriendsButton4OnTap(GameObject go) {
		if (m_FriendRequest4Sent) {
			return;
		}
		var item = m_PlayerResultItems[3];
		SendFriendRequest(item.m_Username, go, 4);
	}

	/// <summary>
	/// The flag is set before the request goes out, so a second tap is ignored at once. The button
	/// shrinks to zero over 0.5 s with a bounce. The request is sent with a null callback, so the
	/// button stays shrunk whether or not the request succeeds.
	/// </summary>
	void SendFriendRequest(string friendUsername, GameObject button, int index) {
		GameEvents.LogEvent("Podium-AddFriendTap", new Dictionary<string, string>() {{"Pos", PlayerFinishedPosition.ToString()}}, false);
		switch (index) {
			case 1:
				m_FriendRequest1Sent = true;
		        // A new TweenScale is added on each send. The request flag makes that happen at
		        // most once per button.
		        TweenScale tweener = m_AddFriendsButton1.AddComponent<TweenScale>();
		        tweener.from = Vector3.one;
		        tweener.to = Vector3.zero;
		        tweener.duration = 0.5f;
		        tweener.method = UITweener.Method.BounceOut;
		        tweener.PlayForward();
			break;
			case 2:
				m_FriendRequest2Sent = true;
		        tweener = m_AddFriendsButton2.AddComponent<TweenScale>();
		        tweener.from = Vector3.one;
		        tweener.to = Vector3.zero;
		        tweener.duration = 0.5f;
		        tweener.method = UITweener.Method.BounceOut;
		        tweener.PlayForward();
			break;
			case 3:
				m_FriendRequest3Sent = true;
		        tweener = m_AddFriendsButton3.AddComponent<TweenScale>();
		        tweener.from = Vector3.one;
		        tweener.to = Vector3.zero;
		        tweener.duration = 0.5f;
		        tweener.method = UITweener.Method.BounceOut;
		        tweener.PlayForward();
			break;
			case 4:
				m_FriendRequest4Sent = true;
		        tweener = m_AddFriendsButton4.AddComponent<TweenScale>();
		        tweener.from = Vector3.one;
		        tweener.to = Vector3.zero;
		        tweener.duration = 0.5f;
		        tweener.method = UITweener.Method.BounceOut;
		        tweener.PlayForward();
			break;
            default: break;			
		}
		// The request is sent after the visual change and its result is not awaited.
		NinjumpAPI.AddFriendRequest(friendUsername, null);
	}

    // End of Add Friends Menu Methods

    void ChangeCostumeButtonOnTap(GameObject go) {
		// Leaves the room, destroys NetManager and drops any pending GameInvite, in the same way
		// as ClearMultiplayerElements. It then marks the source scene and store tab, pops to
		// MainMenu and pushes Store.
		if (!CanProceedToGame()) {
			return;
		}
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}

		// Leaving the room before switching scenes keeps the network session out of the store.
		JuneNetworkingManager.LeaveRoom();
		GameEvents.LogEvent("Podium-AvatarStore");
		var netManager = GameObject.Find("NetManager");
		if(netManager != null)
			Destroy(netManager);

		if (SceneManager.SceneAttributes.ContainsKey("GameInvite")) {
			SceneManager.SceneAttributes.Remove("GameInvite");
		}

		// VIA_SCENE and StoreType must be set before PushScene so the store opens on the right
		// tab.
		SceneManager.VIA_SCENE = "GameOverScene";

		GameManager.StoreType = "Costumes";
		SceneManager.PopScenesTill("MainMenu");
		SceneManager.PushScene("Store");
	}

	/// <summary>
	/// Same navigation as the costume button, but opens the "Offers" tab. The event is logged while
	/// SPECIAL_OFFER_SIZE can still read which button is active.
	/// </summary>
	void SpecialOfferButtonOnTap(GameObject go) {
		if (!CanProceedToGame()) {
			return;
		}
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}
		JuneNetworkingManager.LeaveRoom();

		// The event is logged before the scene changes, because SPECIAL_OFFER_SIZE reads which
		// button is active in the hierarchy.
		GameEvents.LogEvent("Podium-SpecialOffersTap", new Dictionary<string, string>() {{"Pos", PlayerFinishedPosition.ToString()}, {"SIZE", SPECIAL_OFFER_SIZE}}, false);
		var netManager = GameObject.Find("NetManager");
		if(netManager != null)
		Destroy(netManager);

		if (SceneManager.SceneAttributes.ContainsKey("GameInvite")) {
			SceneManager.SceneAttributes.Remove("GameInvite");
		}

		SceneManager.VIA_SCENE = "GameOverScene";

		GameManager.StoreType = "Offers";
		SceneManager.PopScenesTill("MainMenu");
		SceneManager.PushScene("Store");
	}

	/// <summary>
	/// Practice-mode video reward. Audio is paused before the ad and resumed in its callback. A
	/// completed view asks for the reward with position 0, and the total coin label counts up.
	/// </summary>
	void WatchVideoOnPracticeModeOnTap(GameObject go) {
		if (!CanProceedToGame()) {
			return;
		}
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}

		GameEvents.LogEvent("Podium-VideoAdBtnTap", new Dictionary<string, string>() {{"SIZE", VIDEO_ADS_SIZE}, {"Pos", PlayerFinishedPosition.ToString()}}, false);

		if (VideoAdManager.IsReady) {
			Util.Log("[GameOverScene] WatchVideoOnPracticeModeOnTap ");
			// Paused before Show is called, so ad audio does not mix with game audio.
			AudioListener.pause = true;
			VideoAdManager.Show((status) => {
				Util.Log("[GameOverScene] VideoAdManager.Show Callback hasCompleted:" + status);
				AudioListener.pause = false;
				// The big practice button is hidden when no further ad is ready, so it cannot be
				// tapped with nothing to show.
				if (!VideoAdManager.IsReady) {
					m_WatchVideoPracticeButton_Big.SetActive(false);
				}

				if (status) {
					m_FetchingCoinsMessage.gameObject.SetActive(true);
					// While the request is pending, the "fetching" message is shown. An empty
					// currency type means no reward was granted, so only the message is cleared.
					NinjumpAPI.VideoAdWatched(0, (CurrencyType, amount) => {
						// If the player has left the scene by the time the reward arrives,
						// SceneManager.CurrentScene is no longer "WinningScreen" and the UI update
						// is skipped.
						if (SceneManager.CurrentScene != "WinningScreen") return;
						m_FetchingCoinsMessage.gameObject.SetActive(false);
						Util.Log("[GameOverScene] received " + CurrencyType + " : " + amount);
						if (!String.IsNullOrEmpty(CurrencyType)) {
							var scaleAnim = m_TotalCoins.transform.parent.GetComponentInChildren<TweenScale>();
							scaleAnim.AddOnFinished(() =>
							{
								if (scaleAnim.direction == AnimationOrTween.Direction.Forward)
									scaleAnim.PlayReverse();
							});
							scaleAnim.PlayForward();
							// PlayerProfile.Coins already includes the reward here, so the count
							// starts at Coins minus amount. For example, 500 coins with a 20
							// reward counts from 480 to 500.
							var startValue = PlayerProfile.Coins - amount;
							StartCoroutine(UpdateTextValueFrom(m_TotalCoins, startValue, PlayerProfile.Coins));
						}
					});
				}
			});
		}
	}

	/// <summary>
	/// Race video reward. It differs from the practice version in three ways: it sends
	/// PlayerFinishedPosition, pauses audio only when Show reports the ad is playing, and counts up
	/// both the race coin label and the total.
	/// </summary>
	void WatchVideoButtonOnTap(GameObject go) {
		if (!CanProceedToGame()) {
			return;
		}
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}

		GameEvents.LogEvent("Podium-VideoAdBtnTap", new Dictionary<string, string>() {{"SIZE", VIDEO_ADS_SIZE}, {"Pos", PlayerFinishedPosition.ToString()}}, false);
		if (VideoAdManager.IsReady) {

			Util.Log("[GameOverScene] VideoAdButtonOnTap PlayerFinishedPosition: " + PlayerFinishedPosition);
			// Show returns whether an ad started. The callback resumes audio in every case.
			bool isShowingVideo = VideoAdManager.Show((status) => {
				Util.Log("[GameOverScene] VideoAdManager.Show Callback hasCompleted:" + status);
				AudioListener.pause = false;
				if (!VideoAdManager.IsReady) {
					m_WatchVideoButton_Big.SetActive(false);
					m_WatchVideoButton_Small.SetActive(false);
				}

				if (status) {
					m_FetchingCoinsMessage.gameObject.SetActive(true);
					// The server reward depends on the finishing position passed here.
					NinjumpAPI.VideoAdWatched(PlayerFinishedPosition, (CurrencyType, amount) => {
						if (SceneManager.CurrentScene != "WinningScreen") return;
						m_FetchingCoinsMessage.gameObject.SetActive(false);
						Util.Log("[GameOverScene] received " + CurrencyType + " : " + amount);
						if (!String.IsNullOrEmpty(CurrencyType)) {
							m_Coins.SetActive(true);
							var scaleAnim = m_Coins.GetComponentInChildren<TweenScale>();
							scaleAnim.AddOnFinished(() =>
							{
								if (scaleAnim.direction == AnimationOrTween.Direction.Forward)
									scaleAnim.PlayReverse();
							});
							// Reads the race coin label back as a number. UpdateTextValueFrom
							// leaves whole values there in "0.##" format, for example "25", which
							// Convert.ToInt32 parses.
							int startValue = Convert.ToInt32(m_CoinsLabel.text);
							StartCoroutine(UpdateTextValueFrom(m_CoinsLabel, startValue, startValue + amount));
							// Total coins again count from Coins minus amount, because the profile
							// already holds the reward.
							startValue = PlayerProfile.Coins - amount;
							StartCoroutine(UpdateTextValueFrom(m_TotalCoins, startValue, PlayerProfile.Coins));
						}
					});
				}
			});

			// Audio is paused only after Show reports the ad is playing, so a failed Show does not
			// leave the game muted.
			if (isShowingVideo) {
				AudioListener.pause = true;
			}
		}
	}

	/// <summary>
	/// Goes to the Leagues scene from the bottom of the stack at MainMenu.
	/// </summary>
	void ViewResultsButtonOnTap(GameObject go) {
		SceneManager.PopScenesTill("MainMenu");
		SceneManager.PushScene("Leagues");
	}

	/// <summary>
	/// Removes the chat handler added in AdEventListeners.
	/// </summary>
	void OnDestroy()
	{
		PhotonChatManager.OnPrivateMessageReceived -= HandleOnMessageRecevied;
	}

	bool CanProceedToGame() {
		return true;
	}

	/// <summary>
	/// Adds up the quantities of race-end gifts whose game element type is "card". Unknown ids are
	/// skipped. For example, gifts {A: 2 (card), B: 100 (coin)} give 2.
	/// </summary>
	int GetRewardCardCount() {
		int cardsEarned = 0;
		if (GameManager.Instance.m_RaceEndGifts != null && GameManager.Instance.m_RaceEndGifts.Count > 0) {
			foreach(var gift in GameManager.Instance.m_RaceEndGifts) {
				GameElement ge = GameElementManager.GetGameElementById(gift.Key);
				if (ge != null && ge.Type == "card") {
					cardsEarned += gift.Value;
				}
			}
		}
		return cardsEarned;
	}

	/// <summary>
	/// Counts unlocked item ids that contain "IGA". This counts entries, not quantities.
	/// AfterFirstPlaceCardShown branches on the result being 3 or 1.
	/// </summary>
	int GetUnlockCardCount() {
		int cardsEarned = 0;
		if (GameManager.Instance.m_RaceEndUnlockedItems != null && GameManager.Instance.m_RaceEndUnlockedItems.Count > 0) {
			foreach(var unlock in GameManager.Instance.m_RaceEndUnlockedItems) {
				// A substring match, so any id with "IGA" anywhere counts.
				if (unlock.Contains("IGA")) {
					cardsEarned++;
				}
			}
		}
		return cardsEarned;
	}

	/// <summary>
	/// Any answer to the disconnected popup sends the player home.
	/// </summary>
	void DisconnectedPopupCallback(bool status) {
		OnHomeClick(null);
	}

	/// <summary>
	/// Receives taunts from other finishers. Messages carrying the "GOTNT:" marker are shown, minus
	/// the marker, in the sender's bubble, looked up by finishing position.
	/// </summary>
	void HandleOnMessageRecevied(string user, string message)
	{
		if(!String.IsNullOrEmpty(user))
		{
			// Contains and Replace act on every occurrence, so the marker is stripped wherever it
			// appears in the text.
			if (message.Contains("GOTNT:")) {
				int playerIndex = GetPlayerIndexByName(user);
				if(playerIndex > -1) {
					m_PlayerSpeechBubbles[playerIndex].ShowSpeechBubble(message.Replace("GOTNT:", string.Empty));
				}
			}
		}
	}

	/// <summary>
	/// Case-insensitive search of the time chart. It returns the finishing place minus one, so a
	/// sender who finished 3rd maps to index 2. It returns -1 for an unknown name or for the local
	/// user.
	/// </summary>
	int GetPlayerIndexByName(string username) {
		foreach (var item in GameManager.Instance.m_TimeChart) {
			// The local username is excluded, so the player's own echoed message never maps to a
			// bubble.
			if (item.m_PlayerInfo.m_sUserName.ToLower() == username.ToLower() && item.m_PlayerInfo.m_sUserName.ToLower() != PlayerProfile.Username.ToLower()) {
				return item.m_iFinishedPosition-1;
			}
		}
		return -1;
	}

	/// <summary>
	/// Shows the taunt in the player's own bubble at m_PlayerIndex, then sends it by private chat
	/// to every other finisher, prefixed with "GOTNT:" so HandleOnMessageRecevied can find it.
	/// </summary>
	void ShowSpeech(string message, GameObject tauntButton) {
		SetSpeechForPlayer(m_PlayerIndex, message, tauntButton);
		// Skips null entries, missing names and an empty message, and compares usernames without
		// case so the player never messages themselves.
		foreach (var item in GameManager.Instance.m_TimeChart) {
			if (item != null &&
				item.m_PlayerInfo != null &&
				!String.IsNullOrEmpty(item.m_PlayerInfo.m_sUserName) &&
				!String.IsNullOrEmpty(message) &&
				string.Compare(PlayerProfile.Username, item.m_PlayerInfo.m_sUserName, true) != 0) {
				PhotonChatManager.SendMessage(item.m_PlayerInfo.m_sUserName.ToLower(), string.Format("GOTNT:{0}", message));
			}
		}
	}

	/// <summary>
	/// Passing the tapped button lets the bubble react to it.
	/// </summary>
	void SetSpeechForPlayer(int playerIndex, string message, GameObject tauntButton) {
		m_PlayerSpeechBubbles[playerIndex].ShowSpeechBubble(message, tauntButton);
	}

	/// <summary>
	/// Each taunt handler logs the tap with the race type and then speaks the taunt only when the
	/// profile has one set for that slot.
	/// </summary>
	void GreetingsTauntButtonsOnTap(GameObject go) {
		GameEvents.LogEvent("Podium-TauntGreet", new Dictionary<string, string>() {{"VIA", GameManager.Instance.m_RaceType}}, false);
		if (PlayerProfile.TauntGreet != null) {
			ShowSpeech(PlayerProfile.TauntGreet.Taunt, go);
		}
	}

	/// <summary>
	/// Sends a brag taunt when the player is at chart index 0, otherwise a save-face taunt.
	/// </summary>
	void SaveFaceTauntButtonsOnTap(GameObject go) {
		GameEvents.LogEvent("Podium-TauntBrag", new Dictionary<string, string>() {{"VIA", GameManager.Instance.m_RaceType}}, false);
		// Chart index 0 is taken as the winner.
		if (m_PlayerIndex == 0) {
			if (PlayerProfile.TauntBrag != null) {
				ShowSpeech(PlayerProfile.TauntBrag.Taunt, go);
			}
		} else {
			if (PlayerProfile.TauntSaveFace != null) {
				ShowSpeech(PlayerProfile.TauntSaveFace.Taunt, go);
			}
		}
	}

	void InsultTauntButtonsOnTap(GameObject go) {
		GameEvents.LogEvent("Podium-TauntInsult", new Dictionary<string, string>() {{"VIA", GameManager.Instance.m_RaceType}}, false);
		if (PlayerProfile.TauntInsult != null) {
			ShowSpeech(PlayerProfile.TauntInsult.Taunt, go);
		}
	}

	void FarewellTauntButtonsOnTap(GameObject go) {
		GameEvents.LogEvent("Podium-TauntFarewellt", new Dictionary<string, string>() {{"VIA", GameManager.Instance.m_RaceType}}, false);
		if (PlayerProfile.TauntFarewell != null) {
			ShowSpeech(PlayerProfile.TauntFarewell.Taunt, go);
		}
	}

	/// <summary>
	/// Pops the scene stack back to MainMenu.
	/// </summary>
	void LoadMainMenu()
	{
		SceneManager.PopSceneTo("MainMenu");
	}

	/// <summary>
	/// First online race tutorial. It counts the finish, marks the tutorial shown so ShowButtons
	/// will not trigger it again, opens the key-3 sensei lines and raises the rewards panel above
	/// the others.
	/// </summary>
	void ShowFirstOnlineRaceTutorial() {
        Util.Log("[GameOverScene] - ShowFirstOnlineRaceTutorial - RacesTotal: " + PlayerProfile.RacesTotal);
		// Increments the stored count of finished first-race tutorials.
		PlayerInteractionEvents.IncrementTutorialQuickrace1FinishedCount();
		Tutorial.FirstRaceTutorialShown = true;
		ShowSenseiMessage(3);
		BringPanelFront(m_MultiplayerRewardsContent, true);

		// With no end action, the last hide tap only closes the sensei.
		SenseiTutorialEndAction = null;
	}

	/// <summary>
	/// Shows the line at SenseiTutorialMessageIndex and then advances the index. A missing key
	/// throws. &lt;ninja&gt; becomes PlayerName, or Username when PlayerName is empty.
	/// </summary>
	void ShowSenseiMessage(int messageKey) {
		m_SenseiTutorial.SetActive(true);
		List<string> messages = SenseiTutorialMessages[messageKey];
		// Post-increment, so the next tap on the hide button shows the following line.
		m_SenseiTutorialMessage.text = messages[SenseiTutorialMessageIndex++].Replace("<ninja>", string.IsNullOrEmpty(PlayerProfile.PlayerName) ? PlayerProfile.Username : PlayerProfile.PlayerName);
	}

	/// <summary>
	/// Tutorial ending. The button bar is replaced by a single replay button labelled "RACE
	/// ONLINE", and the completion message appears only after the menu slide tween finishes.
	/// </summary>
	void ShowNextRaceButton() {
		m_ButtonBase.SetActive(false);
		m_MultiplayerReplayButton.SetActive(true);
		m_MultiplayerRaceCoins.SetActive(false);
		m_RaceText.SetActive(false);
		m_RaceOnlineLabel.text = "RACE ONLINE";
		m_RaceOnlineLabel.gameObject.SetActive(true);
		// Added before PlayForward so the completion message waits for the slide to end.
		m_MenuMoveTween.AddOnFinished(() =>
		{
			m_TutorialCompletetionSection.SetActive(true);
			m_TutorialCompletetionMessage.text = string.Format("{0} your training is now complete", PlayerProfile.Username);
		});
		m_MenuMoveTween.PlayForward();
	}

	void SenseiTutorialHideButtonOnTap(GameObject go) {
		List<string> messages = null;
		if (SenseiTutorialMessages.ContainsKey(PlayerProfile.RacesTotal)) {
			messages = SenseiTutorialMessages[PlayerProfile.RacesTotal];
		}
		// At three races the focus moves from the rewards panel to the level panel, to match the
		// second key-3 line.
		if (PlayerProfile.RacesTotal == 3) {
			BringPanelFront(m_MultiplayerRewardsContent, false);
			BringPanelFront(m_PlayerLevelContent, true);
		}
		// Lines shown here are not passed through the <ninja> replacement.
		if (messages != null && SenseiTutorialMessageIndex < messages.Count) {
			m_SenseiTutorialMessage.text = messages[SenseiTutorialMessageIndex++];
		} else {
			m_SenseiTutorial.SetActive(false);
			if (SenseiTutorialEndAction != null) {
				SenseiTutorialEndAction();
			}
		}
	}

	/// <summary>
	/// Starts a single-player race after dropping the network objects. It passes level 8 when
	/// RacesTotal is 0 and 9 otherwise.
	/// </summary>
	void StartPracticeRace() {
		ClearMultiplayerElements();
		GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
		GameManager.Instance.ChangeGameState(GameState.GamePlay);
		// ChangeGameState runs before ChangeLevel, so gameplay state is set before the level
		// loads.
		GameManager.Instance.ChangeLevel(PlayerProfile.RacesTotal == 0 ? 8 : 9);
	}

	/// <summary>
	/// Depth 10 brings a panel in front and depth 3 sends it back. ShowLeague resets the medals
	/// panel to 4 instead.
	/// </summary>
	void BringPanelFront(GameObject panelGO, bool status) {
		UIPanel panel = panelGO.GetComponent<UIPanel>();
		panel.depth = status ? 10 : 3;
	}

	/// <summary>
	/// Runs when three cards were unlocked. It congratulates the player, raises both panels and
	/// chains ShowBuyCards as the end action.
	/// </summary>
	void ShowLevel3Message() {
		CancelInvoke("ShowLevel3Message");
		m_SenseiTutorial.SetActive(true);
		string message = "Well done <ninja>! You just\nreached a new level.";
		m_SenseiTutorialMessage.text = message.Replace("<ninja>", string.IsNullOrEmpty(PlayerProfile.PlayerName) ? PlayerProfile.Username : PlayerProfile.PlayerName);
		BringPanelFront(m_MultiplayerRewardsContent, true);
		BringPanelFront(m_PlayerLevelContent, true);

		// Runs when the sensei is dismissed with no lines left.
		SenseiTutorialEndAction = ShowBuyCards;
	}

	/// <summary>
	/// Opens the first card step and shows the first three unlocked "IGA" cards. It needs at least
	/// three such ids, each in CardManager.CardIdList, or the lookups below throw.
	/// </summary>
	void ShowBuyCards() {
		BringPanelFront(m_MultiplayerRewardsContent, false);
		BringPanelFront(m_PlayerLevelContent, false);
		m_BoostCards.SetActive(true);
		BuyCardsMenu1Shown = true;

		// Unlocked ids are kept in list order, so the first three fill the three slots.
		List<CardInfo> unlockedCards = new List<CardInfo>();
		foreach (var unlocked in GameManager.Instance.m_RaceEndUnlockedItems) {
			if (unlocked.Contains("IGA")) {
				unlockedCards.Add(CardManager.CardIdList[unlocked]);
			}
		}

		// The indices are fixed, so a fourth unlocked card would not be shown.
		m_BoostCard1.mainTexture = AssetManager.Instance.GetCardByName(unlockedCards[0].CardImage);
		m_BoostCard2.mainTexture = AssetManager.Instance.GetCardByName(unlockedCards[1].CardImage);
		m_BoostCard3.mainTexture = AssetManager.Instance.GetCardByName(unlockedCards[2].CardImage);
		m_BoostCardsContent.GetComponent<TweenScale>().PlayForward();
	}

	/// <summary>
	/// Moves from the first card step to the second: the flags switch, the boost panel hides and
	/// the buy panel opens at its first part.
	/// </summary>
	void BoostCardsOkButtonOnTap(GameObject go) {
		BuyCardsMenu1Shown = false;
		BuyCardsMenu2Shown = true;
		m_BoostCards.SetActive(false);
		m_BuyCards.SetActive(true);
		m_BuyCardsContent.GetComponent<TweenScale>().PlayForward();
		m_BuyCardsStep1.SetActive(true);
		m_BuyCardsStep2.SetActive(false);
		m_BCSenseiMessage.text = "Cards give you the extra edge\nyou need in races. Buy some.";
	}

	/// <summary>
	/// Two-stage button driven by its own label text. While the label reads "buy free" (any case),
	/// a tap reveals the rewarded cards and relabels the button "NEXT". The next tap no longer
	/// matches and goes to a race.
	/// </summary>
	void BuyCardsOkButtonOnTap(GameObject go) {
		BuyCardsMenu2Shown = false;
		// The label text is the state. Changing the text in the scene changes which branch runs.
		if (m_BuyCardsOkButton.GetComponentInChildren<UILabel>().text.ToLower() == "buy free") {
			m_BuyCardsStep1.SetActive(false);
			m_BuyCardsStep2.SetActive(true);
			m_BuyCardsOkButton.GetComponentInChildren<UILabel>().text = "NEXT";

			var unlockedItems = GameManager.Instance.m_RaceEndUnlockedItems;
			var giftItems = GameManager.Instance.m_RaceEndGifts;
			Util.Log("Buy Cards: " + unlockedItems.Count + " unlocked " + giftItems.Count + " rewarded");

			List<CardInfo> rewardedCards = new List<CardInfo>();
			int[] rewardedCardCount = new int[giftItems != null ? giftItems.Count : 0];
			int index = 0;

			// Builds one card entry per gift key from CardManager.CardIdList, with the gift's
			// quantity stored at the same index.
			foreach (var gift in giftItems) {
				bool found = false;
				for (int i=0; i<rewardedCards.Count; i++) {
					if (rewardedCards[i].Name == gift.Key) {
						rewardedCardCount[i]++;
						found = true;
					}
				}

				if (!found) {
					rewardedCards.Add(CardManager.CardIdList[gift.Key]);
					rewardedCardCount[index] = gift.Value;
				}

				index++;
			}

			// Fills up to the three fixed slots in order. More than three rewarded cards would run
			// past these lists.
			List<UITexture> cardTextures = new List<UITexture>{m_BCCard1, m_BCCard2, m_BCCard3};
			List<UILabel> countLabels = new List<UILabel>{m_BCCard1Count, m_BCCard2Count, m_BCCard3Count};
			int k=0;
			foreach (var item in rewardedCards) {
				cardTextures[k].mainTexture = AssetManager.Instance.GetCardByName(item.CardImage);
				countLabels[k].text = string.Format("{0}", rewardedCardCount[k]);
				k++;
			}

			m_BCSenseiMessage.text = "You're now well equipped to\nchallenge any Ninja.";
		} else {
			SceneManager.VIA_SCENE = "PodiumCardTutorial";
			GoToQuickRace();
		}
	}

	/// <summary>
	/// Shows the first unlocked "IGA" card with its gift quantity, or 2 when no gift matches. There
	/// must be such an id in CardManager.CardIdList, or the lookup below throws.
	/// </summary>
	void ShowSingleCardUnlock() {
		CancelInvoke("ShowSingleCardUnlock");
		m_SingleCardUnlock.SetActive(true);
		m_SingleCardUnlockContent.GetComponent<TweenScale>().PlayForward();

		// Stops at the first match, so only one card is shown even if more were unlocked.
		string cardId = string.Empty;;
		foreach (var unlocked in GameManager.Instance.m_RaceEndUnlockedItems) {
			if (unlocked.Contains("IGA")) {
				cardId = unlocked;
				break;
			}
		}

		// Fallback count when no gift carries the unlocked card's id.
		int count = 2;
		if (GameManager.Instance.m_RaceEndGifts != null) {
			foreach (var gift in GameManager.Instance.m_RaceEndGifts) {
				if (gift.Key == cardId) {
					count = gift.Value;
					break;
				}
			}
		}

		// The title, description and image all come from the same CardInfo.
		CardInfo unlockedCard = CardManager.CardIdList[cardId];
		m_SCCard.mainTexture = AssetManager.Instance.GetCardByName(unlockedCard.CardImage);
		m_SCCount.text = string.Format("{0}", count);
		m_SCDescription.text = unlockedCard.ShortDescription;
		m_SCTitle.text = unlockedCard.Name;
	}

	/// <summary>
	/// Resumes the chain after the single-card popup: join league first, then the league after 0.3
	/// s, otherwise the buttons.
	/// </summary>
	void SingleCardOkButtonOnTap(GameObject go) {
		m_SingleCardUnlock.SetActive(false);
		if (IsShowJoinLeague) {
			ShowJoinLeague();
		}
		else if (IsShowLeague) {
			Invoke("CallShowLeague", 0.3f);
		} else {
			ShowButtons();
		}
	}

	/// <summary>
	/// Needs a valid session. It drops the network objects, sets race type "q" in multiplayer mode
	/// and opens Lobby from MainMenu.
	/// </summary>
	void GoToQuickRace() {
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}

		ClearMultiplayerElements();
		GameManager.Instance.m_RaceType = "q";
        GameManager.Instance.m_GameMode = GameMode.Multiplayer;
		SceneManager.PopScenesTill("MainMenu");
		SceneManager.PushScene("Lobby");
	}

	/// <summary>
	/// Cancels any pending Invoke of itself, so the scheduled call and a direct call open the intro
	/// only once.
	/// </summary>
	void ShowJoinLeague() {
		CancelInvoke("ShowJoinLeague");
		m_LeagueIntroPopup.SetActive(true);
		LeagueIntroPopupShown = true;
		TweenScale tweener = m_LeagueIntroPopup.GetComponentInChildren<TweenScale>();
		tweener.PlayForward();
	}

	/// <summary>
	/// Swaps the league intro for the join popup and updates both flags, so the back button closes
	/// the right one.
	/// </summary>
	void LeagueIntroButtonOnTap(GameObject go) {
		m_LeagueIntroPopup.SetActive(false);
		m_JoinLeaguePopup.SetActive(true);
		JoinLeaguePopupShown = true;
		LeagueIntroPopupShown = false;
		GameEvents.LogEvent("JoinLeague-PopUp");
		TweenScale tweener = m_JoinLeaguePopup.GetComponentInChildren<TweenScale>();
		tweener.PlayForward();
	}

	/// <summary>
	/// Hides the button and shows the loader so it cannot be tapped twice, then goes home when
	/// CreateLeague calls back, whatever league value it returns.
	/// </summary>
	void JoinLeagueButtonOnTap(GameObject go) {
		m_JoinLeagueButton.SetActive(false);
		m_JoinLeagueLoader.SetActive(true);
		JoinLeaguePopupShown = false;
		// The popup flag is already cleared, so the back button during loading falls through to
		// the next open popup or MainMenu.
		NinjumpAPI.CreateLeague((league) => {
			OnHomeClick(null);
		});
	}

	/// <summary>
	/// Keeps race type "f", sets any other type to "q", and replays.
	/// </summary>
	void AutoReplayForBot() {
		CancelInvoke("AutoReplayForBot");
		if (GameManager.Instance.m_RaceType != "f") {
			GameManager.Instance.m_RaceType = "q";
		}
		OnPlayAgainClick(null);
	}

	/// <summary>
	/// Sizes the podium to 36% of the background width against a base of 393 units. For example,
	/// 1280 wide gives 460.8 / 393, a scale of about 1.17.
	/// </summary>
	void AdjustPodiumScale() {
		var width = m_BackgroundTexture.width * 0.36f;
		var scala = width/393;
		Vector3 scale = m_BottomPodiumContainer.transform.localScale;
		scale.x = scale.y = scala;
		m_BottomPodiumContainer.transform.localScale = scale;
	}

	/// <summary>
	/// Above a 1024-wide background, scales the taunt buttons and grid cells with the width and
	/// moves the slide-in target by half the extra cell width. The slide tween plays at every
	/// width.
	/// </summary>
	void AdjustTauntButtonsScale() {
		if (m_BackgroundTexture.width > 1024) {
			UIGrid tauntGrid = m_TauntsGrid.GetComponent<UIGrid>();
			Vector3 scale = m_SaveFaceTauntButton.transform.localScale;
			float initWidth = tauntGrid.cellWidth;
			// For example, width 1536 gives a scale of 1.5.
			scale.x = scale.y = m_BackgroundTexture.width / 1024f;
			m_SaveFaceTauntButton.transform.localScale = scale;
			m_FarewellTauntButton.transform.localScale = scale;
			m_InsultTauntButton.transform.localScale = scale;
			m_GreetingsTauntButton.transform.localScale = scale;
			// Cell width grows by the full scale; cell height grows by 90% of it.
			tauntGrid.cellWidth = tauntGrid.cellWidth * scale.x;
			tauntGrid.cellHeight = tauntGrid.cellHeight * scale.x * 0.9f;
			// initWidth now holds the added width, for example 150 - 100 = 50, so the tween target
			// moves 25 units right.
			initWidth = tauntGrid.cellWidth-initWidth;
			Vector3 tweenTo = m_TauntsGrid.GetComponent<TweenPosition>().to;
			tweenTo.x += initWidth * 0.5f;
            m_TauntsGrid.GetComponent<TweenPosition>().to = tweenTo;
			tauntGrid.Reposition();
		}
		// Plays whether or not the buttons were rescaled.
		m_TauntsGrid.GetComponent<TweenPosition>().PlayForward();
	}

	/// <summary>
	/// Waits 0.5 s, shows the coins counter, counts the race coins up from 0 and counts the total
	/// from its pre-race value.
	/// </summary>
	IEnumerator UpdateCoins(int value)
	{
		yield return new WaitForSeconds(0.5f);
		m_Coins.SetActive(true);

        // When the scale tween finishes going forward, it plays in reverse, giving a pop. A new
        // handler is added on every call.
        TweenScale scaleAnim = m_Coins.GetComponentInChildren<TweenScale>();
        scaleAnim.AddOnFinished(() =>
        {
            if (scaleAnim.direction == AnimationOrTween.Direction.Forward)
                scaleAnim.PlayReverse();
        });

        // Race coins are read from GameManager.m_PlayerStats, not from the argument.
        StartCoroutine(UpdateTextValueFrom(m_CoinsLabel, 0, GameManager.m_PlayerStats.m_iCoinsEarned));

		// The profile already includes the race coins, so the total counts from Coins minus
		// earned. For example, 900 with 100 earned counts from 800 to 900.
		int startValue = PlayerProfile.Coins - GameManager.m_PlayerStats.m_iCoinsEarned;
		StartCoroutine(UpdateTextValueFrom(m_TotalCoins, startValue, PlayerProfile.Coins));
	}

	/// <summary>
	/// Same pattern as UpdateCoins for trophies, with no total label.
	/// </summary>
	IEnumerator UpdateTrophies(int value)
	{
		yield return new WaitForSeconds(0.5f);
		m_Trophies.SetActive(true);

        TweenScale scaleAnim = m_Trophies.GetComponentInChildren<TweenScale>();
        scaleAnim.AddOnFinished(() =>
        {
            if (scaleAnim.direction == AnimationOrTween.Direction.Forward)
                scaleAnim.PlayReverse();
        });
        StartCoroutine(UpdateTextValueFrom(m_TrophiesLabel, 0, GameManager.m_PlayerStats.m_iTrophiesEarned));
	}

	/// <summary>
	/// Same pattern for medals. It is only started when leagues are unlocked.
	/// </summary>
	IEnumerator UpdateMedals(int value)
	{
		yield return new WaitForSeconds(0.5f);
		m_Medals.SetActive(true);

        TweenScale scaleAnim = m_Medals.GetComponentInChildren<TweenScale>();
        scaleAnim.AddOnFinished(() =>
        {
            if (scaleAnim.direction == AnimationOrTween.Direction.Forward)
                scaleAnim.PlayReverse();
        });
        StartCoroutine(UpdateTextValueFrom(m_MedalsLabel, 0, GameManager.m_PlayerStats.m_iMedalsEarned));
	}

	/// <summary>
	/// Counts a label from 1 to value in 15 steps about 1/30 s apart, then writes the exact value
	/// and reverses the parent's tween. For example, 30 steps by 2. Values below 1 skip straight to
	/// the end.
	/// </summary>
	IEnumerator UpdateTextValue(GameObject parent, UILabel label, int value) {
		float seconds = 0.5f,
			  fps     = 30f;

		// 30 fps times 0.5 s gives 15 steps. The delay works out to 1/30 s.
		float increement = value/(fps * seconds);
		float delay      = seconds/(fps * seconds);

        float i = 1;
		while (i <= value) {
			yield return new WaitForSeconds(delay);
			int toPrint = Convert.ToInt32(i);
			label.text  = toPrint.ToString();
			i += increement;
		}

		// The exact value is written at the end because the float steps can stop short of it.
		label.text = value.ToString();
        parent.GetComponent<TweenScale>().PlayReverse();
	}

	/// <summary>
	/// Counts a label from startValue to endValue in 15 steps about 1/30 s apart. For example, 100
	/// to 130 shows 100, 102, ... 130. If endValue is not above startValue it jumps straight to the
	/// end.
	/// </summary>
	IEnumerator UpdateTextValueFrom(UILabel label, float startValue, float endValue) {
		float seconds = 0.5f,
			  fps     = 30f;

		// The step is (end - start) / 15. Result rows also use this for finish times.
		float increement = (endValue - startValue) / (fps * seconds);
		float delay      = seconds / (fps * seconds);

		// Only upward counts animate. A zero or negative step would otherwise never end or never
		// run.
		if (increement > 0) {
			float i = startValue;
			while (i <= endValue) {
				yield return new WaitForSeconds(delay);
				int toPrint = Convert.ToInt32(i);
				label.text  = toPrint.ToString();
				i += increement;
			}
		}

		// The final text keeps up to two decimals, so 12.5 shows "12.5" and 30 shows "30". The
		// steps before it show whole numbers.
		label.text = string.Format("{0:0.##}", endValue);
	}

	/// <summary>
	/// Decides whether the league popup shows. The first time, a medals tutorial runs and opens the
	/// league when it closes. After that, the popup shows on every fifth visit that is still
	/// allowed, and otherwise the buttons show.
	/// </summary>
	void CallShowLeague() {
		CancelInvoke("CallShowLeague");
		// Show Tutorial for the Quickrace medals earned
		if (!PlayerProfile.LeagueFirstRaceTutorialShown) {
			// Saved to the profile, so this tutorial shows once per player.
			PlayerProfile.LeagueFirstRaceTutorialShown = true;
			m_SenseiTutorial.SetActive(true);
			string message = "When you're in a league you also\nwin medals.";
			m_SenseiTutorialMessage.text = message.Replace("<ninja>", string.IsNullOrEmpty(PlayerProfile.PlayerName) ? PlayerProfile.Username : PlayerProfile.PlayerName);
			BringPanelFront(m_Medals, true);
			m_CanLeaguePopupBeShown = false;
			ShowFirstTimeLeagueMessage = true;

			// ShowLeague runs when the sensei is dismissed.
			SenseiTutorialEndAction = ShowLeague;
		} else {
			// The counter persists in the profile. With count 4 it becomes 5, the popup shows and
			// the counter resets to 1, so the next popup is four visits later.
			PlayerProfile.PodiumLeaguePopupShownCount++;
			// Another popup claiming this visit blocks the league popup even when the counter is
			// due.
			if (m_CanLeaguePopupBeShown && PlayerProfile.PodiumLeaguePopupShownCount % 5 == 0) {
				PlayerProfile.PodiumLeaguePopupShownCount = 1;
				ShowLeague();
			}
			else if (!m_ShowButtonsCalled) {
				ShowButtons();
			}
		}
	}

	/// <summary>
	/// Closes any sensei, computes the player's old and new league rank from this race's finishers,
	/// and fills the standings. Without a league it shows the buttons.
	/// </summary>
	void ShowLeague() {
		if (m_SenseiTutorial.activeInHierarchy) {
			m_SenseiTutorial.SetActive(false);
		}
		// Returns the medals panel, which the first-time tutorial raised to depth 10, to depth 4.
		if (ShowFirstTimeLeagueMessage) {
			UIPanel panel = m_Medals.GetComponent<UIPanel>();
			panel.depth = 4;
		}
		Util.Log("Show League:  League object is null: " + (null == NinjumpAPI.League));
		if (NinjumpAPI.League != null) {
			League league = NinjumpAPI.League;
			// OwnerRank is read before UpdatedMedalsAndGetRank, so Rank holds the pre-race
			// standing.
			Rank = league.OwnerRank;
			var playerNames = Util.Select<PodiumData, string>(GameManager.Instance.m_TimeChart, (pd) => { return pd.m_PlayerInfo.m_sUserName; });
			// The names of all finishers are passed so the league can apply this race's medals and
			// return the owner's new 1-based rank.
			NewRank = league.UpdatedMedalsAndGetRank(playerNames);
			PopulateLeague(league);
		} else {
			ShowButtons();
		}
	}

	/// <summary>
	/// Opens the league standings only for level 4 and above with a league. A popup built earlier
	/// is reshown rather than rebuilt.
	/// </summary>
	void CallToActionPrefabOnTap(GameObject go) {
		if (NinjumpAPI.League == null || PlayerProfile.Level < 4) {
			return;
		}
		GameEvents.LogEvent("Podium-LeagueMore", new Dictionary<string, string>() {{"Pos", PlayerFinishedPosition.ToString()}}, false);
		// Reusing the built popup avoids adding a second set of rows to the grid.
		if (m_IsLeaguePopupPopulated) {
			m_LeagueRank.SetActive(true);
		} else if (NinjumpAPI.League != null) {
			ShowLeague();
		}
	}

	/// <summary>
	/// Builds the league standings with the owner's row moved from the old rank to the new one. For
	/// example, with 10 players, Rank 5 and NewRank 2, index 4 is removed and inserted at index 1.
	/// Rank and NewRank must both be within the player list.
	/// </summary>
	void PopulateLeague(League league)
	{
		if (league == null) {
			return;
		}
		// Set first so the back button can close the popup while it fills.
		LeaguePopupShown = true;
		m_LeagueRank.SetActive(true);
		m_LeagueIcon.spriteName = league.Type.ToLower();
		m_LeagueTitle.text = string.Format("{0} LEAGUE", league.Type.ToUpper());

		// The owner is taken from their pre-race index, and oldRank is kept because PopulatePlayer
		// overwrites Rank.
		LeaguePlayer ownerPlayer = league.Players[(Rank-1)];
		int oldRank = Rank;

		// A copy is reordered, so league.Players is left as it was.
		List<LeaguePlayer> orderedList = new List<LeaguePlayer>(league.Players);
		orderedList.RemoveAt((Rank-1));
		orderedList.Insert((NewRank-1), ownerPlayer);

		for(int i=0; i<orderedList.Count; i++) {
			// Rows are built from orderedList. PopulatePlayer sets Rank to the
			// index where the owner row lands.
			LeaguePlayer player = orderedList[i];
			GameObject item = Instantiate(m_WinningLeagueItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			item.transform.parent = m_PlayersGrid.transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;
			PopulatePlayer(player, item, (i+1));
			if(m_PlayersList != null)
				m_PlayersList.Add(item);
			// The grid is repositioned after each row, so rows stack in order.
			m_PlayersGrid.GetComponent<UIGrid>().Reposition();
		}

		// Scrolls the list to the owner's row, using the Rank set by PopulatePlayer.
		AlignPlayersDragpanel();

		// An expired league shows the ended text and leaves UpdateTime false, so the close button
		// opens the Leagues scene.
		if (league.HasExpired) {
			m_TimerControl.SetActive(false);
			m_LeagueEndedText.SetActive(true);
		} else {
			// Only the first matching sensei message below is shown: first-time medals, rank gain,
			// first race in the league, first podium visit this session, then ending soon.
			UpdateTime = true;
			if (ShowFirstTimeLeagueMessage) {
				m_LeagueSensei.SetActive(true);
				m_LeagueSenseiMessage.text = "Your rank in a league is\ndetermined by your medals.";
			} else if (NewRank < oldRank) {
				m_LeagueSensei.SetActive(true);
				m_LeagueSenseiMessage.text = "Well done!! You just moved\nup the ranks.";
			} else if (PlayerProfile.ShowLeagueFirstRaceMessage) {
				PlayerProfile.ShowLeagueFirstRaceMessage = false;
				m_LeagueSensei.SetActive(true);
				m_LeagueSenseiMessage.text = "This is your current standing\nin your new League.";
			} else if (!GameManager.Instance.PodiumLeagueVisited) {
				GameManager.Instance.PodiumLeagueVisited = true;
				m_LeagueSensei.SetActive(true);
				m_LeagueSenseiMessage.text = "Keep coming back to retain\nyour League ranking.";
			} else if (league.TimeRemaining.TotalMinutes < 30) {
				if (league.TimeRemaining.Minutes > 0) {
					m_LeagueSensei.SetActive(true);
					m_LeagueSenseiMessage.text = "This league ends soon. Only\nthe top 3 make it to the next.";
				}
			}
		}

		// Marks the rows as built for CallToActionPrefabOnTap.
		m_IsLeaguePopupPopulated = true;
	}

	/// <summary>
	/// Fills one standings row. Rows 1 to 3 are green, rows 10 and above are red and the rest
	/// brown. The owner's row adds "_Selected", for example "Green_Selected" at row 2, and gets the
	/// you-icon and outlined name.
	/// </summary>
	public void PopulatePlayer(LeaguePlayer player, GameObject go, int index)
	{
		WinningLeagueItemPrefab item = go.GetComponent<WinningLeagueItemPrefab>();
		string bg = "Brown";

		// index is the 1-based row number.
		if(index <= 3) {
			bg = "Green";
		} else if(index >= 10) {
			bg = "Red";
		}

		// Only the owner's row sets Rank, which AlignPlayersDragpanel then reads.
		if(player.IsOwner) {
			bg = string.Format("{0}_Selected", bg);
			Rank = index;
			item.m_YouIcon.SetActive(true);
			item.m_PlayerName.color = Util.GetColorByCode("F3D9C1");
			item.m_PlayerName.effectStyle = UILabel.Effect.Outline;
			item.m_PlayerName.effectColor = Util.GetColorByCode("610000");
			item.m_PlayerName.effectDistance = new Vector2(1.5f,1.5f);
		} else {
			item.m_YouIcon.SetActive(false);
		}

		item.m_Rank.text = index.ToString();
		item.m_BG.spriteName = bg;
		item.m_PlayerName.text = player.PlayerStat.Name;
		item.m_LeaguePlayer = player;
		// Sprite names come from the lowercased shield type and from the reward type plus "_icon".
		item.m_LeagueIcon.spriteName = player.PlayerStat.ShieldType.ToLower();
		item.m_Medals.text = string.Format("{0}", player.Medals);

		item.m_RewardsIcon.spriteName = string.Format("{0}_icon", player.RewardType);
		item.m_Rewards.text = player.RewardValue.ToString();
	}

	/// <summary>
	/// Moves the scroll view so the owner's row is in view, 80 units per rank, treating ranks 1 to
	/// 3 as 3. For example, rank 7 gives y 560 and a clip y of -550.
	/// </summary>
	void AlignPlayersDragpanel() {
		// Clamped so the top three rows do not scroll above the list start.
		int actualRank = (Rank <= 3) ? 3 : Rank;
		Vector3 scrollPos = m_PlayersScrollView.gameObject.transform.localPosition;
		// The clip centre moves opposite to the content, so the visible window stays over the row.
		scrollPos = new Vector3 (scrollPos.x, actualRank * 80, scrollPos.z);
		m_PlayersScrollView.gameObject.transform.localPosition = scrollPos;
		Vector4 panelClipRange = m_PlayersPanel.clipRange;
		// Offset by 10 units from the content position.
		panelClipRange.y = (scrollPos.y - 10) * -1;
		m_PlayersPanel.clipRange = panelClipRange;
	}

	/// <summary>
	/// Waits delay seconds, then moves the scroll view by amount.
	/// </summary>
	IEnumerator ApplyScroll(Vector3 amount, float delay) {
		yield return new WaitForSeconds(delay);
		m_PlayersScrollView.MoveRelative(amount);
	}

	/// <summary>
	/// Returns the standings row whose league player is the owner, or null.
	/// </summary>
	GameObject GetOwnerObject() {
		for(int i = 0; i < m_PlayersList.Count; i++) {
			if (m_PlayersList[i].GetComponent<WinningLeagueItemPrefab>().m_LeaguePlayer.IsOwner) {
				return m_PlayersList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// UpdateTime is false when the league expired, so closing goes to the Leagues scene. Otherwise
	/// the popup hides and the buttons show if they have not yet.
	/// </summary>
	void LeagueCloseButtonOnTap(GameObject go) {
		LeaguePopupShown = false;
		// UpdateTime stays false when the league expired or was never filled.
		if (!UpdateTime) {
			ClearMultiplayerElements();
			GameManager.Instance.ChangeGameState(GameState.Menu);
			SceneManager.PopScenesTill("MainMenu");
			SceneManager.PushScene("Leagues");
		} else {
			m_LeagueRank.SetActive(false);
			if (!m_ShowButtonsCalled) {
				ShowButtons();
			}
		}
	}

	void OnRateUsClick(GameObject go)
	{
		ShareManager.ShowRateUs();
	}

	/// <summary>
	/// Leaves any network room, logs the finishing place, switches to menu state and pops to
	/// MainMenu.
	/// </summary>
	void OnHomeClick(GameObject go)
	{
		ClearMultiplayerElements();
		GameEvents.LogEvent("Podium-Home", new Dictionary<string, string>() {{"Pos", PlayerFinishedPosition.ToString()}}, false);
		GameManager.Instance.ChangeGameState(GameState.Menu);
		// The second argument is passed to SceneManager.PopSceneTo for this navigation.
		SceneManager.PopSceneTo("MainMenu", true);
	}

	/// <summary>
	/// Drops multiplayer leftovers before leaving: the NetManager object found by name, any pending
	/// GameInvite attribute, and the room.
	/// </summary>
	void ClearMultiplayerElements() {
		GameObject netManager = GameObject.Find("NetManager");
		if (netManager != null) {
			Destroy(netManager);
		}
		if (SceneManager.SceneAttributes.ContainsKey("GameInvite")) {
			SceneManager.SceneAttributes.Remove("GameInvite");
		}
		JuneNetworkingManager.LeaveRoom();
	}

	/// <summary>
	/// Needs a valid session, then clears the network objects and opens Store from MainMenu.
	/// </summary>
	void OnShopClick(GameObject go)
	{
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}

		ClearMultiplayerElements();
		GameEvents.LogEvent("Podium-Shop", "Pos", PlayerFinishedPosition.ToString());
		GameManager.Instance.ChangeGameState(GameState.Menu);
		SceneManager.PopScenesTill("MainMenu");
		SceneManager.PushScene("Store", true);
	}

	/// <summary>
	/// Replay. During the tutorial it returns to MainMenu. In single player it returns to MainMenu
	/// up to the first race and goes to race selection after. In multiplayer it asks NetManager to
	/// replay.
	/// </summary>
	void OnPlayAgainClick(GameObject go)
	{
		// m_IsTutorialComplete holds the state from before Start forced the tutorial complete.
		if (!m_IsTutorialComplete) {
			GameEvents.LogEvent("Tutorial-RaceOnlineTap", new Dictionary<string, string>() {{"Pos", PlayerFinishedPosition.ToString()}, {"Time", PlayerFinishedTime.ToString("0.00")}}, false);
			LoadMainMenu();
			return;
		}

		GameEvents.LogEvent("Podium-RaceAgain", "Pos", PlayerFinishedPosition.ToString());

		// RacesTotal of 1 or less returns to MainMenu; a higher count goes to RaceSelection.
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			if (PlayerProfile.RacesTotal <= 1) {
				SceneManager.PopSceneTo("MainMenu", true);
			} else {
				ProceedToNext();
			}
		}
		else
		{
            // Without NetManager.instance there is no session to replay, so the tap only logs.
            if (null == NetManager.instance)
            {
                Util.Log("NetManager Instance is null");
                return;
            }

            NetManager.instance.Replay();
		}
	}

	/// <summary>
	/// Acts only for race type "p": it clears the lobby players and returns to MainMenu.
	/// </summary>
	void OnNextClick(GameObject go)
	{
        if (FindObjectOfType(typeof(GameManager)) != null)
        {
            Util.Log("[GameOverScene] OnNextClick ");
            // Lobby players are cleared before the state change, so MainMenu starts with an empty
            // lobby.
            if (GameManager.Instance.m_RaceType == "p") {
                //Kill PracticeRace and Goto Main Menu
                GameManager.Instance.m_LobbyPlayers.Clear();
                GameManager.Instance.ChangeGameState(GameState.Menu);
                SceneManager.PopSceneTo("MainMenu", true);
            }
        }
	}

	/// <summary>
	/// Cancels any pending Invoke of itself, then pops the stack to RaceSelection.
	/// </summary>
	void ProceedToNext()
	{
		CancelInvoke("ProceedToNext");
		SceneManager.PopSceneTo("RaceSelection", true);
	}

    /// <summary>
    /// Loads the front-facing skeleton for the character atlas, resets the animation and applies
    /// the given colour code, or the character's default colour when it is empty.
    /// </summary>
    public void SetAnimationPrefix(GameObject playerGameObject, int pos, string characterAtlas, string characterColor)
	{
		playerGameObject.SetActive(true);
		SkeletonDataAsset skeltonData= AssetManager.Instance.GetSkeletonDataForFrontCharacter(characterAtlas);
		SkeletonAnimation skeAnim = playerGameObject.GetComponent<SkeletonAnimation>();
		skeAnim.skeletonDataAsset = skeltonData;
		skeAnim.Reset();

		Character characterInfo = CharacterManager.GetCharacterByAtlas(characterAtlas);

		// An empty colour code falls back to DefaultCharacterColorValue.
		if (!String.IsNullOrEmpty(characterColor)) {
			characterInfo.SetCharacterColor(skeAnim.skeleton, Util.GetColorByCode(characterColor));
		} else {
			characterInfo.SetCharacterColor(skeAnim.skeleton, Util.GetColorByCode(characterInfo.DefaultCharacterColorValue));
		}

		if (pos > 0 && pos < 4)
		{
			skeAnim.state.SetAnimation(0, "Front", true);
		}
		else
		{
			skeAnim.state.SetAnimation(0, "Front", true);
		}
	}

	/// <summary>
	/// Called by Photon when the master client changes. If this player becomes master, the replay
	/// button shows.
	/// </summary>
	void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		if (newMasterClient == PhotonNetwork.player)
		{
			m_MultiplayerReplayButton.SetActive(true);
		}
	}

	/// <summary>
	/// A positive answer opens the store through OnShopClick.
	/// </summary>
	void GetMoreCoinsOnTap(bool response) {
		if (response) {
			OnShopClick(null);
		}
	}

	/// <summary>
	/// Sets the flag so the back button closes this popup.
	/// </summary>
	void ShowNoConnectionPopup() {
		m_Popup.Show("No Connection", "DisconnectedIcon", "Please check your internet connection and try again later.", "OK", string.Empty, SessionInValidPopupCallback);
		NoConnectionPopupShown = true;
	}

	void SessionInValidPopupCallback(bool status) {

	}

    /// <summary>
    /// Buys Store.PileOfCoins with jade through the in-game purchase path.
    /// </summary>
    void BuyCoinsFirstPack() {
        PurchaseItem(Store.PileOfCoins, "jade", false, PurchaseCoinsPackSuccessfull);
    }

	/// <summary>
	/// On success, logs the purchase and refreshes both totals from the profile.
	/// </summary>
	void PurchaseCoinsPackSuccessfull(bool status, string[] coinIds, string id) {
		Util.Log("PurchaseCoinsPackSuccessfull: " + status);
		if (status) {
			AppEvents.LogEvent("CoinPurchase", id);
			Util.Log("PurchaseCoinsPackSuccessfull: " + PlayerProfile.Coins);
			m_TotalCoins.text = PlayerProfile.Coins.ToString();
			m_TotalJades.text = PlayerProfile.Jades.ToString();
		}
	}

	/// <summary>
	/// With a store item, runs the platform purchase. A cancel, failure or empty receipt hides the
	/// loader and shows a popup; otherwise the receipt goes to the server with the in-game
	/// elements. Without a store item, only the in-game elements are sent.
	/// </summary>
	void PurchaseItem(StoreItem inAppItem, List<Tuple<string,string, bool>> inGameElements, Action<bool, string[], string> callback) {
		if (inAppItem != null) {
			ShowPurchaseLoading();
			GameManager.Instance.m_IsDoingInAppPurchase = true;
			// Purchase state is raised before the platform call and cleared as soon as it answers.
			PurchaseManager.Instance.PurchaseProduct(inAppItem.ProductId, inAppItem.Id, (purchaseStatus, receipt) => {
				Util.Log("[StoreScene] PurchaseItem: " + purchaseStatus);
				GameManager.Instance.m_IsDoingInAppPurchase = false;
				// An empty receipt counts as a failed purchase, even when the status reports
				// success.
				if (purchaseStatus == PurchaseStatus.Cancelled ||
					purchaseStatus == PurchaseStatus.Failure ||
					String.IsNullOrEmpty(receipt))
				{
					HidePurchaseLoading();
					ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
					return;
				}

				// The default price is sent as the cost in "usd".
				MakePurchaseFromServer(inAppItem.Id, inAppItem.ProductId, "usd", (float)inAppItem._DefaultPrice, receipt, true, inGameElements, callback);
			});
		} else {
			string inAppGameElementId = inAppItem == null ? null : inAppItem.Id;
			string inAppProductId = inAppItem == null ? null : inAppItem.ProductId;
			string inAppCurrency = "usd";
			float inAppCost = inAppItem == null ? 0 : (float)inAppItem._DefaultPrice;
			string inAppReceipt = "SKIP_INAPP_VERIFICATION_PUHLEESE!!!";
			MakePurchaseFromServer(inAppGameElementId, inAppProductId, inAppCurrency, inAppCost, inAppReceipt, true, inGameElements, callback);
		}
	}

	/// <summary>
	/// Buys one in-game element with the given currency. An empty currency, or an element with no
	/// price in that currency, calls back false with "Unknown Id". When CurrencyConvertor returns a
	/// jade-to-coin item id for the current coin balance, a trade popup comes first; otherwise the
	/// purchase goes ahead.
	/// </summary>
	void PurchaseItem(string itemId, string currency, bool isOffer, Action<bool, string[], string> callback) {
		// The id must resolve, because gameElement is used without a null check.
		GameElement gameElement = GameElementManager.GetGameElementById(itemId);
		Util.Log("Purchasing Item Id: " + gameElement.Id + " using " + currency);

		// The element must have a price in this currency to be bought.
		if (!String.IsNullOrEmpty(currency)) {
			GameElementCurrency element = gameElement.Currency.GetCurrencyByCurrencyType(currency);
			if (element != null) {
				var inGameElementsToPurchase = new List<Tuple<string, string, bool>>{new Tuple<string, string, bool>(itemId, currency, isOffer)};
				int coins         = PlayerProfile.Coins;
				StoreItem inAppItem   = CurrencyConvertor.GetCoinConversionUsingInAppItem(coins);
				string coinItemId = CurrencyConvertor.GetCoinConversionUsingJade(coins);
				Util.Log("coinItemId: " + coinItemId + " inAppItem " + inAppItem);
				// A non-empty conversion id means the trade popup shows first.
				if (!String.IsNullOrEmpty(coinItemId)) {
					StoreItem storeItem = Store.GetStoreItemById(coinItemId);
					string message = String.Format("Trade jade for {0} coins?", storeItem.Quantity);
					GameEvents.LogEvent("Insufficient-CoinsPopup-Shown", new Dictionary<string, string>(){{"Type",  gameElement.Id},{"Cost", String.Format("{0}Jade", storeItem._DefaultPrice.ToString())}}, false);
					// Confirming buys the element when no in-app item is needed. Otherwise it
					// offers the jade store. Declining hides the loader.
					m_CoinsTradePopup.Show("Not Enough Coins", message, storeItem._DefaultPrice, (status) => {
						if (status) {
							// No in-app item means the trade alone covers the cost.
							if (inAppItem == null) {
								PurchaseItem(inGameElementsToPurchase, callback);
							} else {
								message = "Do you want to get more from the store?";
								GameEvents.LogEvent("Insufficient-JadePopup-Shown", new Dictionary<string, string>(){{"Type",  gameElement.Id},{"Cost", String.Format("{0}Jade", inAppItem.Quantity.ToString())}}, false);
								// Without a device account, an alert explains and the flow stops
								// there.
								if (!Etcetera.CheckIfAccountPresent()) {
									HidePurchaseLoading();
									Etcetera.ShowAlert("Not Signed In", "Please login to your Google Account to make the purchase", "Ok");
									return;
								}
								ShowNativePopup("Jade", "NOT ENOUGH JADE", message, "YES", "NO", (nativePopupStatus) => {
									if (nativePopupStatus) {
										GameEvents.LogEvent("Insufficient-JadePopup-Ok-Tapped", new Dictionary<string, string>(){{"Type",  gameElement.Id},{"Cost", String.Format("{0}Jade", inAppItem.Quantity.ToString())}}, false);
										GameManager.StoreType = "Jade";
										GetMoreCoinsOnTap(true);
									} else {
										GameEvents.LogEvent("Insufficient-JadePopup-Cancel-Tapped", new Dictionary<string, string>(){{"Type",  gameElement.Id},{"Cost", String.Format("{0}Jade", inAppItem.Quantity.ToString())}}, false);
										HidePurchaseLoading();
									}
								});
							}
						} else {
							HidePurchaseLoading();
						}
					});
				} else {
					PurchaseItem(inGameElementsToPurchase, callback);
				}
			} else {
				// Both failure paths report false with "Unknown Id" and no card ids.
				callback(false, null, "Unknown Id");
			}
		} else {
			callback(false, null, "Unknown Id");
		}
	}

	/// <summary>
	/// In-game-only purchase: no in-app id, product or cost, and the offer flag false.
	/// </summary>
	void PurchaseItem(List<Tuple<string,string,bool>> inGameElements, Action<bool, string[], string> callback) {
		string inAppGameElementId = null;
		string inAppProductId = null;
		string inAppCurrency = "usd";
		float inAppCost = 0;
		string inAppReceipt = "SKIP_INAPP_VERIFICATION_PUHLEESE!!!";
		MakePurchaseFromServer(inAppGameElementId, inAppProductId, inAppCurrency, inAppCost, inAppReceipt, false, inGameElements, callback);
	}

	/// <summary>
	/// Sends the purchase to the server and maps its three outcomes onto (status, cardIds,
	/// message). Success returns true with the card ids and "Success", an error returns false with
	/// its message, and a partial purchase returns false with "Partial Purchase". The loader hides
	/// on every path, and a null callback is allowed.
	/// </summary>
	void MakePurchaseFromServer(string inAppGameElementId, string inAppProductId, string inAppCurrency, float inAppCost, string inAppReceipt, bool inAppIsOffer, List<Tuple<string,string,bool>> inGameElements, Action<bool, string[], string> callback) {
		ShowPurchaseLoading();
		// Each handler hides the loader before calling back, so the caller can show its own UI.
		NinjumpAPI.Purchase(inAppGameElementId, inAppProductId, inAppCurrency, inAppCost, inAppReceipt, inAppIsOffer, inGameElements, (ids, cardIds) => {
			HidePurchaseLoading();
			if (callback != null) {
				callback(true, cardIds, "Success");
			}
		}, (errorMessage) => {
			HidePurchaseLoading();
			if (callback != null) {
				callback(false, null, errorMessage);
			}
		}, (ids) => {
			HidePurchaseLoading();
			if (callback != null) {
				callback(false, null, "Partial Purchase");
			}
		});
	}

	/// <summary>
	/// An empty or null message falls back to "Verifying Purchase...".
	/// </summary>
	void ShowPurchaseLoading(string message = null) {
		if (String.IsNullOrEmpty(message)) {
			message = "Verifying Purchase...";
		}
		PurchaseLoadingLabel.text = message;
		PurchaseLoading.SetActive(true);
	}

	void HidePurchaseLoading() {
		PurchaseLoading.SetActive(false);
	}

	/// <summary>
	/// Forwards to GameManager.Instance.ShowNativePopup.
	/// </summary>
	void ShowNativePopup(string icon, string title, string message, string positiveButtonText, string negativeButtonText, Action<bool> callback) {
		GameManager.Instance.ShowNativePopup(icon, title, message, positiveButtonText, negativeButtonText, callback);
	}

	/// <summary>
	/// Fills the four result rows: name, picture, the cards each racer used (multiplayer only) and
	/// the finish time, each revealed after a delay set by finishing place. It needs four
	/// m_PlayerResultItems.
	/// </summary>
	void ShowProfilesAndCardsUsed() {
		CancelInvoke("ShowProfilesAndCardsUsed");
		var timeChart = GameManager.Instance.m_TimeChart;
	    float playerDelay = 0f;
	    // Rows past the chart length are hidden. Rows past the sprite array are skipped and stay
	    // as they are.
	    for (int i = 0; i < 4; i++) {
	        PlayerResultItem resultItem = m_PlayerResultItems[i];
	        if (i < timeChart.Count) {
				if (i >= m_PlayersAnimatedSprite.Length) {
					continue;
				}
	            PodiumData item = timeChart[i];
	            // An empty player name falls back to the character atlas name.
	            resultItem.m_PlayerName.text = string.IsNullOrEmpty(item.m_PlayerInfo.m_sPlayerName) ? item.m_PlayerInfo.m_sCharacterAtlas : item.m_PlayerInfo.m_sPlayerName;
	            resultItem.ShowFacebookPicture(item.m_PlayerInfo.m_AvatarURL, item.m_sPlayerTag == "Player");
				if (GameManager.Instance.m_GameMode == GameMode.Multiplayer) {
					CardInfo ci  = null;
					// Slots are cleared first, so unused powers leave empty sprites.
					resultItem.m_CardUsed_01.spriteName = string.Empty;
					resultItem.m_CardUsed_02.spriteName = string.Empty;
					resultItem.m_CardUsed_03.spriteName = string.Empty;

					// Each used power's card icon is drawn at 30% of its pixel-perfect size.
					if (item.m_SpecialPower_01 != PowerUpType.None) {
		                ci = CardManager.GetCardByPowerType(item.m_SpecialPower_01);
						SetSpriteWithScale(resultItem.m_CardUsed_01, ci.Icon, 0.3f);
		            }

					if (item.m_SpecialPower_02 != PowerUpType.None) {
		                ci = CardManager.GetCardByPowerType(item.m_SpecialPower_02);
						SetSpriteWithScale(resultItem.m_CardUsed_02, ci.Icon, 0.3f);
		            }

					if (item.m_SpecialPower_03 != PowerUpType.None) {
		                ci = CardManager.GetCardByPowerType(item.m_SpecialPower_03);
						SetSpriteWithScale(resultItem.m_CardUsed_03, ci.Icon, 0.3f);
		            }
				} else {
					// Single-player races hide the card slots.
					resultItem.m_CardUsed_01.transform.parent.gameObject.SetActive(false);
					resultItem.m_CardUsed_02.transform.parent.gameObject.SetActive(false);
					resultItem.m_CardUsed_03.transform.parent.gameObject.SetActive(false);
				}

	            // 1st shows at once, 2nd after 0.3 s, 4th after 0.9 s.
	            playerDelay = (item.m_iFinishedPosition - 1) * 0.3f;
	            StartCoroutine(ShowPlayerProfile(resultItem, (i+1), playerDelay, item.m_fFinishedTime));
	        } else {
	            // Empty slots hide the whole row.
	            resultItem.gameObject.SetActive(false);
	        }
	    }
	}

	/// <summary>
	/// Reveals one row after its delay and counts its time up. The row for the last chart index
	/// then starts the results panel, directly during the tutorial or after the panel tween and
	/// another 0.3 s.
	/// </summary>
	IEnumerator ShowPlayerProfile(PlayerResultItem resultItem, int rank, float delay, float finishTime) {
	    yield return new WaitForSeconds(delay);
	    resultItem.gameObject.SetActive(true);
	    StartCoroutine(UpdateTextValueFrom(resultItem.m_PlayerTime, 0, finishTime));
	    // rank is the chart index plus one, so this matches the last chart entry.
	    if (rank == GameManager.Instance.m_TimeChart.Count) {
	        //Animating Result Panel
	        if (m_IsTutorialComplete) {
	            // The handler is added before PlayForward so ShowResultsPanel waits for the tween.
	            m_ResultPanelTween.AddOnFinished(() =>
	            {
	                Invoke("ShowResultsPanel", 0.3f);
	            });
	            m_ResultPanelTween.PlayForward();
	        } else {
	            ShowResultsPanel();
	        }

	    }
	}

	/// <summary>
	/// Marks the panel as reached. In multiplayer it shows the synced results, or waits for them
	/// with a popover. In single player it refreshes the coins, shows the offer buttons and shows
	/// the buttons after 0.6 s. During the tutorial it goes to the next-race button.
	/// </summary>
	void ShowResultsPanel() {
		CancelInvoke("ShowResultsPanel");
		// Set before anything else, so a results message arriving during this call is accepted.
		m_ShowResultsPanelCalled = true; 

	    if (m_IsTutorialComplete) {
			// Results may already be in GameManager. Otherwise the RACE_END_RESULTS_RECEIVED
			// message calls ShowSyncedResults later.
			if (GameManager.Instance.m_GameMode == GameMode.Multiplayer) {
				// Result panel with rewards
				if (GameManager.Instance.m_RaceEndRewardsReceived) {
					// Passes the stored failure flag as the status argument.
					ShowSyncedResults(GameManager.Instance.m_RaceEndResultFailed);
				} else {
		            m_WaitingPopover.Show("Waiting for results from all players...");
		        }
				// Adjust X Position for race-text
				Vector3 raceTextPos = m_RaceText.transform.localPosition;
				// The race text is centred horizontally in both modes.
				raceTextPos.x = 0;
				m_RaceText.transform.localPosition = raceTextPos;
				m_MultiplayerRaceCoins.SetActive(false);
			} else {
				// Adjust X Position for race-text
				Vector3 raceTextPos = m_RaceText.transform.localPosition;
				raceTextPos.x = 0;
				m_RaceText.transform.localPosition = raceTextPos;

	            // Single-player totals come from the profile, with no count-up.
	            m_TotalCoins.text = PlayerProfile.Coins.ToString();
	            // Clears the race stats held in GameManager.Instance.m_GameStats.
	            GameManager.Instance.m_GameStats = null;
				m_MultiplayerRaceCoins.SetActive(false);
				ShowOfferButtonsForCurrentUser();
				m_OfferSection.SetActive(true);
				Invoke("ShowButtons", 0.6f);
	        }
	    } else {
            ShowNextRaceButton();
	    }
	}

	/// <summary>
	/// Meeting point for synced results. It runs once and only after ShowResultsPanel. A false
	/// status shows a disconnected popup that sends the player home; true continues to the
	/// first-place card or the XP animation.
	/// </summary>
	void ShowSyncedResults(bool status) {
		Util.Log(string.Format("[GameOverScene] ShowSyncedResults RacesTotal: {0} XP: {1} Status: {2}", PlayerProfile.RacesTotal, GameManager.m_PlayerStats.m_iXPEarned, status));
		// Both guards are needed: the message can arrive before the panel, and both paths can call
		// this.
		if (m_ResultsShown || !m_ShowResultsPanelCalled) { 
			return; 
		}
		m_WaitingPopover.Hide();
		m_ResultsShown = true;
		// The popover hides first in both branches.
		if (!status) {
			ShowNativePopup("DisconnectedIcon", "Disconnected", "Disconnected from Server!", "OK", string.Empty, DisconnectedPopupCallback);
		} else {
			// Show FirstPlace Card if Won
			if (ISFirstPlaceCardWon()) {
				// Invoke with 0 s runs ShowFirstPlaceCard through Unity's Invoke mechanism.
				Invoke("ShowFirstPlaceCard", 0f);
			} else {
				ShowXPIncreasing();
			}
		}
	}

	/// <summary>
	/// True only for a first place with a gift whose id contains "IGA" and is not also an unlocked
	/// item.
	/// </summary>
	bool ISFirstPlaceCardWon() {
		if (GameManager.Instance.m_RaceEndGifts != null && PlayerFinishedPosition == 1) {
			foreach (var gift in GameManager.Instance.m_RaceEndGifts) {
				// Gifts that are unlocks are left to the unlock popups.
				if (gift.Key.Contains("IGA") && !GameManager.Instance.m_RaceEndUnlockedItems.Contains(gift.Key)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Swaps the offer area for the first-place card and picks the same gift that
	/// ISFirstPlaceCardWon found. The XP animation waits for the heading's scale tween to finish.
	/// </summary>
	void ShowFirstPlaceCard() {
		m_OfferSection.SetActive(false);
		m_FirstPlaceCardSection.SetActive(true);
		m_RewardsPanelHeading.text = "1st Place Reward";
		PlaySound(m_WinCardSound);
		string cardId = string.Empty;
	    // The first matching gift wins, as in ISFirstPlaceCardWon.
	    foreach (var gift in GameManager.Instance.m_RaceEndGifts) {
	        if (gift.Key.Contains("IGA") && !GameManager.Instance.m_RaceEndUnlockedItems.Contains(gift.Key)) {
	            cardId = gift.Key;
	            break;
	        }
	    }
		m_FirstPlaceCardTexture.mainTexture = AssetManager.Instance.GetCardById(cardId);
		m_FirstPlaceCardParticle.gameObject.SetActive(true);
		// Sorting order 10 draws the particles at that sorting order.
		m_FirstPlaceCardParticle.renderer.sortingOrder = 10;
		TweenScale rewardTextScale = m_RewardsPanelHeading.GetComponent<TweenScale>();
		// The chain continues only when the heading tween finishes.
		rewardTextScale.AddOnFinished(() =>
			{
				ShowXPIncreasing();
			});
	}

	/// <summary>
	/// Works out the new XP and the amount gained, flies XP labels from the player to the level
	/// bar, and animates the bar. A level-up fills the bar, bursts particles, then grows it again
	/// from the new level.
	/// </summary>
	void ShowXPIncreasing() {
		int updatedXP = PlayerProfile.XP;
		int xpGained = GameManager.m_PlayerStats.m_iXPEarned;

	    // After the tutorial, the profile already holds the new XP once race-end rewards arrive.
	    // Otherwise the earned XP is added here.
	    if (m_IsTutorialComplete) {
			if (!GameManager.Instance.m_RaceEndRewardsReceived) {
				updatedXP = PlayerProfile.XP + GameManager.m_PlayerStats.m_iXPEarned;
				xpGained = GameManager.m_PlayerStats.m_iXPEarned;
			}
	    } else {
			// The first race shows only its own XP. Later tutorial races add Tutorial.Race1XP, and
			// negative totals are clamped to 0.
			if (PlayerProfile.RacesTotal == 1) {
				updatedXP = GameManager.m_PlayerStats.m_iXPEarned;
				xpGained = GameManager.m_PlayerStats.m_iXPEarned;
			} else {
				updatedXP = Tutorial.Race1XP + GameManager.m_PlayerStats.m_iXPEarned;
				xpGained = Tutorial.Race1XP + GameManager.m_PlayerStats.m_iXPEarned;
			}
			if (0 > updatedXP) {
				updatedXP = 0;
			}
		}
		// No XP skips the labels and goes straight to coins.
		if (xpGained > 0) {
			Vector3 currentPlayerPos = m_PlayersAnimatedSprite[m_PlayerIndex].transform.position;
			Vector3 originalXPPos = m_LevelProgress.transform.position;
			// Labels start just above and right of the player's sprite and fly to just right of
			// the bar.
			currentPlayerPos.x += 0.1f;
	        currentPlayerPos.y += 0.45f;
	        originalXPPos.x += 0.2f;

			// Splits the gain across the labels, with the remainder on the last one. For 23 XP
			// over five labels, four show 4 and the last shows 4 + 3 = 7.
			for (int i=0; i<m_XPLabels.Count; i++) {
				UILabel xpLabel = m_XPLabels[i];
				xpLabel.text = string.Format("{0} xp", (int)(xpGained/5));
				if (i == m_XPLabels.Count-1) {
					xpLabel.text = string.Format("{0} xp", (int)(xpGained/5)+xpGained%5);
				}
				xpLabel.cachedTransform.position = currentPlayerPos;
				xpLabel.gameObject.SetActive(true);

				TweenColor colorTween = xpLabel.gameObject.GetComponent<TweenColor>();
				// Each label fades in, then fades back out over 0.2 s after a 0.5 s pause.
				colorTween.AddOnFinished(() => {
					if (colorTween.direction == AnimationOrTween.Direction.Forward) {
						colorTween.duration = 0.2f;
						colorTween.delay = 0.5f;
						colorTween.PlayReverse();
					}
				});
				colorTween.delay = 0.2f * i;
				// Labels leave 0.2 s apart and take 1 s each. iTween calls OnXPLabelAnimComplete
				// on this object with the label when each arrives.
				iTween.MoveTo(xpLabel.gameObject, iTween.Hash("x", originalXPPos.x, "y", originalXPPos.y, "time", 1f, "delay", (0.2f*i), "oncomplete", "OnXPLabelAnimComplete", "oncompletetarget", gameObject, "easetype", iTween.EaseType.easeOutCubic, "oncompleteparams", xpLabel.gameObject));
			}
		} else {
			ShowCoinsTrophiesMedalsAnimation();
		}

	    // The TweenScale's from was set in Start to the pre-race width.
	    TweenScale scaleAnim = m_LevelProgress.GetComponent<TweenScale>();

		// The level-up check compares XP before and after this race's earned XP.
		if (PlayerLevelManager.HasLeveledUp((updatedXP - GameManager.m_PlayerStats.m_iXPEarned), updatedXP)) {
			IsUserLeveledUp = true;
			scaleAnim.to = new Vector3(1,1,1);
			scaleAnim.AddOnFinished(() =>
			{
				// to.x is 1 only on the first finish, so the level-up work runs once and the
				// second play does not repeat it.
				if (scaleAnim.to.x == 1) {
					m_LevelUpParticle.gameObject.SetActive(true);
					m_LevelUpParticle.renderer.sortingOrder = 10;
					Vector3 newLevelUpParticalPos = m_PlayersAnimatedSprite[m_PlayerIndex].transform.position;

					m_LevelUpParticle.transform.position = newLevelUpParticalPos;
					m_LevelUpParticle.Play(true);

		            PlayerLevelInfo playLevellevelInfo = PlayerLevelManager.GetPlayerLevelInfoByXP(updatedXP);
		            m_Level.text = string.Format("{0}", playLevellevelInfo.Level);
		            scaleAnim.to = new Vector3(206 * PlayerLevelManager.GetLevelCompletionPercentage(updatedXP) / 206, 1, 1);
					scaleAnim.PlayForward();
				}
			});
			scaleAnim.PlayForward();
		} else {
			// With no level-up the bar grows straight to the new fraction and the level text
			// updates.
			scaleAnim.to = new Vector3(206 * PlayerLevelManager.GetLevelCompletionPercentage(updatedXP) / 206, 1, 1);
			scaleAnim.PlayForward();
		     PlayerLevelInfo playLevellevelInfo = PlayerLevelManager.GetPlayerLevelInfoByXP(updatedXP);
		     m_Level.text = string.Format("{0}", playLevellevelInfo.Level);
		}
	}

	/// <summary>
	/// Hides each label as it arrives. Only the last label continues the chain.
	/// </summary>
	void OnXPLabelAnimComplete(object obj) {
		GameObject xpLabelGO = obj as GameObject;
		xpLabelGO.SetActive(false);
		// Compared by GameObject, so the order of arrival does not matter.
		if (xpLabelGO == m_XPLabels[m_XPLabels.Count-1].gameObject) {
			ShowCoinsTrophiesMedalsAnimation();
		}
	}

	/// <summary>
	/// Starts the coin and trophy counters, and medals when leagues are unlocked, then calls
	/// ShowOffer after 1 s.
	/// </summary>
	void ShowCoinsTrophiesMedalsAnimation() {
		CancelInvoke("ShowCoinsTrophiesMedalsAnimation");
		StartCoroutine(UpdateCoins(GameManager.m_PlayerStats.m_iCoinsEarned));
		StartCoroutine(UpdateTrophies(GameManager.m_PlayerStats.m_iTrophiesEarned));
		// Medals count up only when leagues are unlocked.
		if (PlayerProfile.IsLeagueUnlocked) {
			StartCoroutine(UpdateMedals(GameManager.m_PlayerStats.m_iMedalsEarned));
		}
		// The 1 s delay lets the 0.5 s counters finish first.
		Invoke("ShowOffer", 1.0f);
	}

	/// <summary>
	/// Shows the offer buttons, swaps the first-place card back to the offer area with a reverse
	/// fade when it is showing, calls AfterFirstPlaceCardShown, and drops in any call-to-action
	/// widget.
	/// </summary>
	void ShowOffer() {
		CancelInvoke("ShowOffer");
		ShowOfferButtonsForCurrentUser();
		// A visible card fades out first, so the next step waits 0.5 s.
		if (m_FirstPlaceCardTexture.gameObject.activeInHierarchy) {
	        TweenScale rewardTextScale = m_RewardsPanelHeading.GetComponent<TweenScale>();
	        TweenScale cardTextureScale = m_FirstPlaceCardTexture.GetComponent<TweenScale>();
	        TweenAlpha scoreboardAlpha = m_FirstPlaceCardSection.GetComponent<TweenAlpha>();
	        // The offer area replaces the card section only when the fade-out ends.
	        scoreboardAlpha.AddOnFinished(() => {
	            m_FirstPlaceCardSection.SetActive(false);
	            m_OfferSection.SetActive(true);
	        });

	        rewardTextScale.PlayReverse();
	        cardTextureScale.PlayReverse();
	        scoreboardAlpha.PlayReverse();
		    // The delay matches the fade-out, so the next popup does not overlap it.
		    Invoke("AfterFirstPlaceCardShown", 0.5f);
		} else {
			m_FirstPlaceCardSection.SetActive(false);
			m_OfferSection.SetActive(true);
			AfterFirstPlaceCardShown();
		}
		//Lay Down Call To Action Widget if Call to action available
		if (GameManager.Instance.m_RaceCallToAction != null) {
			// The widget is filled from the stored call to action, which is then cleared so it
			// shows once.
			m_RaceEndCallToActionWidget.gameObject.SetActive(true);
			m_RaceEndCallToActionWidget.PopulateLeague(GameManager.Instance.m_RaceCallToAction);
			GameManager.Instance.m_RaceCallToAction = null;
		}
	}

	/// <summary>
	/// Picks which promo button to show. Players with a linked Facebook id get big buttons; others
	/// get small ones plus the change-profile button. With an offer and a ready ad, a roll picks
	/// video or offer; otherwise a ready ad shows the video button.
	/// </summary>
	void ShowOfferButtonsForCurrentUser() {
		bool isFacebookAccountLinked = false;
		if (NinjumpAPI.Player != null && !String.IsNullOrEmpty(NinjumpAPI.Player.FacebookId)) {
			isFacebookAccountLinked = true;
		}
		// Offers count only from the first-card unlock level, and only when at least one offer
		// exists.
		bool isOfferAvailable = false;
		bool isAdReady = VideoAdManager.IsReady;
		int unlockLevelForFirstCard = PlayerLevelManager.GetUnlockLevelForFirstCard();
		// Compares the player's current level with the first-card unlock level.
		if (PlayerLevelManager.CurrentPlayerLevel.Level >= unlockLevelForFirstCard && NinjumpAPI.Offers != null && NinjumpAPI.Offers.Count > 0) {
			isOfferAvailable = true;
		}
		if (isFacebookAccountLinked) {
			if (isOfferAvailable) {
				// Random.Range with int bounds returns 1 to 9, so 1 to 5 gives the video five
				// times in nine.
				int randomNumber = UnityEngine.Random.Range(1, 10);
				if (randomNumber <= 5 && isAdReady) {
					if (GameManager.Instance.m_GameMode == GameMode.Multiplayer) {
						m_WatchVideoButton_Big.SetActive(true);
						GameEvents.LogEvent("Podium-VideoAdBtnShown", new Dictionary<string, string>() {{"SIZE", "BIG"}, {"Pos", PlayerFinishedPosition.ToString()}}, false);
					} else {
						m_WatchVideoPracticeButton_Big.SetActive(true);
						GameEvents.LogEvent("Podium-VideoAdBtnShown", new Dictionary<string, string>() {{"SIZE", "BIG"}, {"Pos", PlayerFinishedPosition.ToString()}}, false);
					}
				} else {
					m_SpecialOffersButton_Big.SetActive(true);
					GameEvents.LogEvent("Podium-SpecialOfferBtnShown", new Dictionary<string, string>() {{"SIZE", "BIG"}, {"Pos", PlayerFinishedPosition.ToString()}}, false);
				}
			} else if (isAdReady) {
				if (GameManager.Instance.m_GameMode == GameMode.Multiplayer) {
					m_WatchVideoButton_Big.SetActive(true);
					GameEvents.LogEvent("Podium-VideoAdBtnShown", new Dictionary<string, string>() {{"SIZE", "BIG"}, {"Pos", PlayerFinishedPosition.ToString()}}, false);
				} else {
					m_WatchVideoPracticeButton_Big.SetActive(true);
					GameEvents.LogEvent("Podium-VideoAdBtnShown", new Dictionary<string, string>() {{"SIZE", "BIG"}, {"Pos", PlayerFinishedPosition.ToString()}}, false);
				}
			}
		} else {
			// Unlinked players are also offered a profile change.
			m_ChangeProfilePicButton.SetActive(true);
			if (isOfferAvailable) {
				int randomNumber = UnityEngine.Random.Range(1, 10);
				if (randomNumber <= 5 && isAdReady) {
					if (GameManager.Instance.m_GameMode == GameMode.Multiplayer) {
						m_WatchVideoButton_Small.SetActive(true);
						GameEvents.LogEvent("Podium-VideoAdBtnShown", new Dictionary<string, string>() {{"SIZE", "SMALL"}, {"Pos", PlayerFinishedPosition.ToString()}}, false);
					} else {
						m_WatchVideoPracticeButton_Small.SetActive(true);
						GameEvents.LogEvent("Podium-VideoAdBtnShown", new Dictionary<string, string>() {{"SIZE", "SMALL"}, {"Pos", PlayerFinishedPosition.ToString()}}, false);
					}
				} else {
					m_SpecialOffersButton_Small.SetActive(true);
					GameEvents.LogEvent("Podium-SpecialOfferBtnShown", new Dictionary<string, string>() {{"SIZE", "SMALL"}, {"Pos", PlayerFinishedPosition.ToString()}}, false);
				}
			} else if (isAdReady) {
				if (GameManager.Instance.m_GameMode == GameMode.Multiplayer) {
					m_WatchVideoButton_Small.SetActive(true);
					GameEvents.LogEvent("Podium-VideoAdBtnShown", new Dictionary<string, string>() {{"SIZE", "SMALL"}, {"Pos", PlayerFinishedPosition.ToString()}}, false);
				} else {
					m_WatchVideoPracticeButton_Small.SetActive(true);
					GameEvents.LogEvent("Podium-VideoAdBtnShown", new Dictionary<string, string>() {{"SIZE", "SMALL"}, {"Pos", PlayerFinishedPosition.ToString()}}, false);
				}
			}
		}
	}

	/// <summary>
	/// Decides what follows the rewards. During the tutorial it schedules the first online
	/// tutorial. Otherwise three unlocked cards lead to the buy-card tutorial and one to the
	/// single-card popup, and other cases may show a race-end rewards popup before scheduling join
	/// league, league or buttons.
	/// </summary>
	void AfterFirstPlaceCardShown() {
		CancelInvoke("AfterFirstPlaceCardShown");
		m_FirstPlaceCardTexture.gameObject.SetActive(false);
		// Uses the pre-race tutorial state saved in Start.
		if (!m_IsTutorialComplete) {
			Util.Log("[GameOverScene] - Showing FirstTimeReward");
			Invoke("ShowFirstOnlineRaceTutorial", TotalRewardsTime);
		} else {
			Util.Log("[GameOverScene] - Not Tutorial, showing rewards");
			// League follow-up only in multiplayer, once leagues are unlocked.
			if (GameManager.Instance.m_GameMode == GameMode.Multiplayer && PlayerProfile.IsLeagueUnlocked) {
				Util.Log("[GameOver] - Setting IsShowLeague");
				IsShowLeague = true;
			}

			// Either gifts or unlocks count as rewards.
			if ((GameManager.Instance.m_RaceEndGifts != null && GameManager.Instance.m_RaceEndGifts.Count > 0) ||
				(GameManager.Instance.m_RaceEndUnlockedItems != null && GameManager.Instance.m_RaceEndUnlockedItems.Count > 0)) {
				Util.Log("[GameOver] - Rewards Available - Gifts: " + (GameManager.Instance.m_RaceEndGifts != null ? GameManager.Instance.m_RaceEndGifts.Count : 0) + " UnlockedItems: " + (GameManager.Instance.m_RaceEndUnlockedItems != null ? GameManager.Instance.m_RaceEndUnlockedItems.Count : 0));
				// Determine if Cards were unlocked
				int unlockCardCount = GetUnlockCardCount();
				// A specific unlocked id switches the flow to joining a league.
				if (GameManager.Instance.m_RaceEndUnlockedItems != null && GameManager.Instance.m_RaceEndUnlockedItems.Count > 0) {
					foreach(var unlock in GameManager.Instance.m_RaceEndUnlockedItems) {
						if (unlock == "GFL-001") {
							IsShowJoinLeague = true;
						}
					}
				}
				// Exactly three or exactly one unlocked card picks its popup. Any other count
				// continues below.
				if (unlockCardCount == 3) {
					m_CanLeaguePopupBeShown = false;
					Invoke("ShowLevel3Message", TotalRewardsTime);
				} else if (unlockCardCount == 1) {
					// Also blocks the periodic league popup.
					IsShowSingleCardUnlocked = true;
					m_CanLeaguePopupBeShown = false;
					Invoke("ShowSingleCardUnlock", TotalRewardsTime);
				} else {
					Util.Log("[GameOver] - No Cards Unlocked IsShowLeague: " + IsShowLeague);
					// The rewards popup shows only on a level-up with gifts.
					if (IsUserLeveledUp && GameManager.Instance.m_RaceEndGifts != null) {
						int awesomeButtonVisibleForRewards = 0;
						Dictionary<string, int> rewards = new Dictionary<string, int>();


						// Groups gifts by element type and sums quantities, leaving out
						// characters. For example, coin A 50, card B 1 and card C 2 give coin 50
						// and card 3. Each id must resolve, or ge is null.
						foreach (var reward in GameManager.Instance.m_RaceEndGifts) {
							GameElement ge = GameElementManager.GetGameElementById(reward.Key);
							if (ge.Type != "character") {
								if (!rewards.ContainsKey(ge.Type)) {
									rewards.Add(ge.Type, 0);
								}
								rewards[ge.Type] += reward.Value;
							}
						}

						// At most three types fit the popup.
						awesomeButtonVisibleForRewards = Mathf.Min(3, rewards.Count);

						// A first-place finish takes one card off. If none remain, the card type
						// is dropped and one fewer slot shows. For example, coin 50 and card 1
						// become coin 50 with one slot.
						if (PlayerFinishedPosition == 1 && rewards.ContainsKey("card")) {
							rewards["card"] -= 1;
							if (rewards["card"] == 0) {
								rewards.Remove("card");
								awesomeButtonVisibleForRewards -= 1;
							}
						}

						// Nothing left means no popup.
						if (rewards.Count != 0) {
							m_RaceEndRewards.SetActive(true);
							m_RaceEndRewardsContent.GetComponent<TweenScale>().PlayForward();
							RaceEndRewardsShown = true;
							var rewardKeys = new List<GameObject>{m_Reward1, m_Reward2, m_Reward3};
							UISprite rewardKeyIcon1 = m_Reward1.GetComponentInChildren<UISprite>();
							UISprite rewardKeyIcon2 = m_Reward2.GetComponentInChildren<UISprite>();
							UISprite rewardKeyIcon3 = m_Reward3.GetComponentInChildren<UISprite>();
							UILabel rewardKeyCount1 = m_Reward1.GetComponentInChildren<UILabel>();
							UILabel rewardKeyCount2 = m_Reward2.GetComponentInChildren<UILabel>();
							UILabel rewardKeyCount3 = m_Reward3.GetComponentInChildren<UILabel>();
							var rewardKeyIcon = new List<UISprite>{rewardKeyIcon1, rewardKeyIcon2, rewardKeyIcon3};
							var rewardKeyCount = new List<UILabel>{rewardKeyCount1, rewardKeyCount2, rewardKeyCount3};
							// All slots hide first, so only filled ones show.
							HideReward1();
							HideReward2();
							HideReward3();
							// Slots are centred 250 apart starting at -(n - 1) * 125. For n = 3
							// they sit at -250, 0 and 250; n = 2 gives -125 and 125; n = 1 gives
							// 0.
							float pos = ((awesomeButtonVisibleForRewards - 1) * -125f);
							int j = 0;
							// Dictionary order sets slot order, and the loop stops after the
							// visible count.
							foreach(var reward in rewards) {
								string rewardSpriteName = GetRewardSprite(reward.Key);
								rewardKeys[j].SetActive(true);
								rewardKeys[j].transform.localPosition = new Vector3(pos, 0, 0);
								rewardKeyIcon[j].spriteName = rewardSpriteName;
								rewardKeyIcon[j].MakePixelPerfect();
								rewardKeyCount[j].text = reward.Value.ToString();
								j++;
								pos += 250f;
								if (j >= awesomeButtonVisibleForRewards) {
									break;
								}
							}
						}
					}
					// Join league comes before league, and league before plain buttons.
					if (IsShowJoinLeague) {
						Invoke("ShowJoinLeague", TotalRewardsTime);
					} else if (IsShowLeague) {
						Invoke("CallShowLeague", TotalRewardsTime);
					} else {
						Invoke("ShowButtons", TotalRewardsTime);
					}
				}
			}
			else if (IsShowLeague) {
				Invoke("CallShowLeague", TotalRewardsTime);
			} else {
				Invoke("ShowButtons", TotalRewardsTime);
			}
		}

	    // The race stats held in GameManager.Instance.m_GameStats are cleared once the rewards
	    // have been handled.
	    GameManager.Instance.m_GameStats = null;
	    // Runs after the timed Invokes set up above. Each target cancels its own pending
	    // Invoke when called here, so the popup starts once.
	    if (IsShowSingleCardUnlocked) {
			// show single card unlock
			ShowSingleCardUnlock();
		}
		else if (IsShowJoinLeague) {
			ShowJoinLeague();
		}
		else if (IsShowLeague) {
		    Invoke("CallShowLeague", 0.3f);
		} else {
			ShowButtons();
		}
	}

	/// <summary>
	/// Hides reward slot 0, 1 or 2. Any other value does nothing.
	/// </summary>
	void HideReward(int k) {
		switch(k) {
			case 0: HideReward1(); break;
			case 1: HideReward2(); break;
			case 2: HideReward3(); break;
            default: break;
		}
	}

	void HideReward1() {
		m_Reward1.SetActive(false);
	}

	void HideReward2() {
		m_Reward2.SetActive(false);
	}

	void HideReward3() {
		m_Reward3.SetActive(false);
	}

	/// <summary>
	/// Returns the type of the game element with this id, which must exist.
	/// </summary>
	string GetRewardType(string geId) {
		GameElement ge = GameElementManager.GetGameElementById(geId);
		return ge.Type;
	}

	/// <summary>
	/// Maps a reward type to its large sprite. Unknown types fall back to coins.
	/// </summary>
	string GetRewardSprite(string type, string key = null) {
		switch (type) {
			case "taunt":
				return "taunt_coin_large";
			case "coin":
				return "coins_large";
			case "jade":
				return "jade_large";
			case "card":
				return "common_cards_large";
			// Card packs use key to choose their sprite and default to the three-card sprite when
			// key is null or unmatched.
			case "cardpacks":
				string cardPackSpriteName = "cardpack3_large";
				switch (key) {
					case "IGD-001":
						cardPackSpriteName = "cardpack3_large";
						break;
					case "IGD-002":
						cardPackSpriteName = "cardpack6_large";
						break;
					case "IGD-003":
						cardPackSpriteName = "cardpack9_large";
						break;
					default:
						break;
				}
				return cardPackSpriteName;
			default:
				return "coins_large";
		}
	}

	/// <summary>
	/// Final step. It shows the navigation buttons, the mode-specific replay or add-friend buttons,
	/// and at most one of the rate, share or card-pack prompts. Then it slides the menu in and
	/// marks the buttons shown.
	/// </summary>
	void ShowButtons()
	{
		CancelInvoke("ShowButtons");
		// Home and shop appear only after the tutorial. During it the button bar hides.
		if (m_IsTutorialComplete) {
		    m_HomeButton.SetActive(true);
		    m_ShopButton.SetActive(true);
		} else {
            m_ButtonBase.SetActive(false);
		}

		// Single player: every race count divisible by 3 switches the label to "RACE ONLINE" and
		// shows the sensei prompt.
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer) {
			m_MultiplayerReplayButton.SetActive(true);
			m_SinglePlayerResults.SetActive(true);
			
			// For example, the 3rd, 6th and 9th races show it.
			if ((PlayerProfile.RacesTotal % 3) == 0) {
				m_SenseiMessageRaceOnline.SetActive(true);
		        m_RaceText.SetActive(false);
		        m_RaceOnlineLabel.text = "RACE ONLINE";
		        m_RaceOnlineLabel.gameObject.SetActive(true);
			}
		} else {
			// Multiplayer shows the add-friend buttons.
			ShowAddFriendsButtons();
		}

		// Early online races with the tutorial not yet shown return here. The menu tween does not
		// run and m_ShowButtonsCalled stays false.
		if (GameManager.Instance.m_GameMode == GameMode.Multiplayer && 
			PlayerProfile.OnLineRacesTotal <= 3 && 
			!Tutorial.FirstRaceTutorialShown) {
			ShowFirstOnlineRaceTutorial();
			return;
		}

	    // isReview records that a prompt already showed in this call, which blocks the low-card
	    // pack prompt.
	    bool isReview = false;
		// A rate-us flag set on an earlier visit is used up now, and the current level is marked
		// as prompted.
		if (PlayerProfile.ShowRateUs) {
	    	PlayerProfile.ShowRateUs = false;
			PlayerProfile.HasShownRateUsPopUpForCurrentLevel = true;
			isReview = true;
			ShowSharePopup();
		}

		// Not-yet-rated players at levels 4, 5 or 6 are flagged for a prompt on a later visit,
		// unless already prompted at this level.
		if (!PlayerProfile.HasRatedTheApp) {
			if (PlayerLevelManager.CurrentPlayerLevel.Level == 4 || 
				PlayerLevelManager.CurrentPlayerLevel.Level == 5 ||
				PlayerLevelManager.CurrentPlayerLevel.Level == 6) {
				if (!PlayerProfile.HasShownRateUsPopUpForCurrentLevel) {
					PlayerProfile.ShowRateUs = true;
				}
			}
		}
		
		// On a level-up with a session, even levels of 8 and above show the share popup, and odd
		// levels of 7 and above show the card pack.
		if (IsUserLeveledUp && NinjumpAPI.IsSessionValid) {
			// For example, level 8 shows share and level 9 shows the pack.
			if ((PlayerLevelManager.CurrentPlayerLevel.Level % 2) == 0 && PlayerLevelManager.CurrentPlayerLevel.Level >= 8) {
				Util.Log("[GameOver] - Showing Share Popup");
				isReview = true;
				ShowSharePopup();
				m_CanLeaguePopupBeShown = false;
			} else if ((PlayerLevelManager.CurrentPlayerLevel.Level % 2) != 0 && PlayerLevelManager.CurrentPlayerLevel.Level >= 7) {
				// The card pack popup is opened through its tap handler, which checks the session
				// and logs.
				Util.Log("[GameOver] - Showing Card MegaPack Popup");
				isReview = true;
				CardPackButtonOnTap(null);
				m_CanLeaguePopupBeShown = false;
			}
		}

		// Level 6 and above, fewer than three owned cards and a race count divisible by 3 show the
		// pack, when no other prompt showed.
		if (!isReview && NinjumpAPI.IsSessionValid && PlayerLevelManager.CurrentPlayerLevel.Level >= 6 && 
			PlayerProfile.CardsOwned != null && PlayerProfile.CardsOwned.TotalCardCount < 3 &&
			(PlayerProfile.RacesTotal % 3) == 0) {
			Util.Log("[GameOver] - Showing Card MegaPack Popup as player has less cards");
			CardPackButtonOnTap(null);
			m_CanLeaguePopupBeShown = false;
		}
		// The menu slides in even when a prompt is open on top.
		m_MenuMoveTween.PlayForward();

		// Set last, so the league close path will not run this again.
		m_ShowButtonsCalled = true;
	}

	/// <summary>
	/// Sets the sprite at its native size, then scales it. For example, 100 × 80 at 0.3 becomes 30
	/// × 24. An empty name leaves the sprite unchanged.
	/// </summary>
	void SetSpriteWithScale(UISprite sprite, string spriteName, float scale) {
		if (String.IsNullOrEmpty(spriteName)) {
			return;
		}
		// MakePixelPerfect must run before scaling, or the scale applies to a stale size.
		sprite.spriteName = spriteName;
		sprite.MakePixelPerfect();
		sprite.width = (int)(sprite.width * scale);
		sprite.height = (int)(sprite.height * scale);
	}

	/// <summary>
	/// Opens the profile edit panel once a session is valid.
	/// </summary>
	void ChangeProfileButtonOnTap(GameObject go) {
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}
		GameEvents.LogEvent("Podium-ProfileEdit", new Dictionary<string, string>() {{"Pos", PlayerFinishedPosition.ToString()}}, false);
		m_ProfileEditPanel.SetActive(true);
		ProfileEditPopupShown = true;
	}

	/// <summary>
	/// Logs in through GameHubManager.Facebook. Success hides the change button, closes the panel
	/// and goes home. Failure or logout leaves the panel open.
	/// </summary>
	void ProfileEditConnectButtonOnTap(GameObject go) {
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}
		GameEvents.LogEvent("Podium-ProfileEditConnect", new Dictionary<string, string>() {{"Pos", PlayerFinishedPosition.ToString()}}, false);
		// The result arrives later in the callback.
		GameHubManager.Facebook.Login((state) => {
			// Any state other than Failed or LoggedOut counts as success.
			if (state != GameHubState.Failed && state != GameHubState.LoggedOut) {
				GameEvents.LogEvent("Podium-ProfileEditConnect-Success", new Dictionary<string, string>() {{"Pos", PlayerFinishedPosition.ToString()}}, false);
				m_ChangeProfilePicButton.SetActive(false);
				ProfileEditCloseButtonOnTap(null);
				OnHomeClick(null);
			}
		});
	}

	/// <summary>
	/// Closes the panel and clears its flag, so the back button moves on.
	/// </summary>
	void ProfileEditCloseButtonOnTap(GameObject go) {
		m_ProfileEditPanel.SetActive(false);
		ProfileEditPopupShown = false;
	}

	/// <summary>
	/// Shows the share popup, which holds the rate button, and logs it as the rate-us popup.
	/// </summary>
	void ShowSharePopup() {
		m_SharePopup.SetActive(true);
		SharePopupShown = true;
		GameEvents.LogEvent("RateUsPopupShown");
	}

	void HideSharePopup() {
		m_SharePopup.SetActive(false);
		SharePopupShown = false;
	}

	void ShareCloseButtonOnTap(GameObject go) {
		HideSharePopup();
	}

	/// <summary>
	/// Needs a session, then logs and opens the rate-us flow.
	/// </summary>
	void RateButtonOnTap(GameObject go) {
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}
		GameEvents.ViaScreen = "Podium";
		GameEvents.LogEvent("Podium-RateUs");
		GameEvents.LogEvent("RateUsPopup-RateBtnTap");
		ShareManager.ShowRateUs();
	}

	/// <summary>
	/// Opens the card pack popup. The buy label shows the store price when the offer item is found
	/// and otherwise keeps its text.
	/// </summary>
	void CardPackButtonOnTap(GameObject go) {
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}
		GameEvents.LogEvent("Podium-CardPack", new Dictionary<string, string>() {{"Pos", PlayerFinishedPosition.ToString()}}, false);
		m_CardPackPanel.SetActive(true);
		CardPurchasePopupShown = true;
		GameEvents.ViaScreen = "Podium";
		UILabel buyButtonLabel = m_CardPackBuyButton.GetComponentInChildren<UILabel>();
		// Looked up by the same product identifier the buy button uses.
		StoreItem offer = Store.GetStoreItemByIdentifier(OFFER_CARD_PACK_ID);
		if (offer != null)
		    buyButtonLabel.text = offer.CurrentPriceStr;
	}

	/// <summary>
	/// Builds the pack's store item in code and buys it through the platform path with no in-game
	/// elements. An alert reports the result either way, and success also closes the popup.
	/// </summary>
	void CardPackBuyButtonOnTap(GameObject go) {
		if (!NinjumpAPI.IsSessionValid) {
			ShowNoConnectionPopup();
			return;
		}
		// The id, name, default price, product id and quantity are fixed here, not read from the
		// store.
		StoreItem offer = new StoreItem();
		offer.Id = "OFF-007";
		offer.Name = "Bonus Pack";
		offer._DefaultPrice = 0.99f;
		offer.ProductId = OFFER_CARD_PACK_ID;
		offer.Quantity = 1;
		GameEvents.ViaScreen = "Podium";
		GameEvents.LogEvent("Podium-CardPack-Buy");
		ShowPurchaseLoading();
		// PurchaseItem shows the loader again, and the callback hides it.
		PurchaseItem(offer, null, (status, arg1, arg2) =>
		             {
						 string message = "There was some issue while purchasing the Card MegaPack.";
						 HidePurchaseLoading();
						 if (status)
		                 {
							 GameEvents.LogEvent("Podium-CardPack-Buy-Success", new Dictionary<string, string>() {{"Pos", PlayerFinishedPosition.ToString()}}, false);
							 GameEvents.LogEvent("CardsDollarPurchaseSuccess", false);
						     message = "The Card MegaPack was purchased successfully.";
							 CardPackCloseButtonOnTap(null);
		                 }
						 // One alert covers both outcomes, using the message chosen above.
						 Etcetera.ShowAlert("Card MegaPack", message, "Okay");
		             });
	}


	/// <summary>
	/// Closes the card pack popup and clears its flag.
	/// </summary>
	void CardPackCloseButtonOnTap(GameObject go) {
	    m_CardPackPanel.SetActive(false);
	    CardPurchasePopupShown = false;
	}

	/// <summary>
	/// Plays one clip at a time on the scene's AudioSource, replacing any current clip, and only
	/// when sound effects are on.
	/// </summary>
	void PlaySound(AudioClip clip)
	{
		// A null AudioSource silences every sound on this screen.
		if (Settings.IsSoundFxOn && null != this.m_AudioSource)
		{
			this.m_AudioSource.clip = clip;
			this.m_AudioSource.Play();
		}
	}
}
