/*
 * Runs the home screen. Start sets the game state, hooks up back-button and login callbacks, and
 * then either opens the registration popup or, for a known user, decides which startup popups to
 * show before initialising the menu. Button handlers are wired half a second later in
 * AddEventListeners, and most of them gate on CanProceedToGame before pushing another scene or
 * opening an overlay. Each overlay has a private *Shown flag, and BackButtonPressed reads these in
 * a fixed priority to close the topmost one, falling back to a quit prompt. Google Play and
 * Facebook login results flow through ProcessGameCenterLogin and ProcessFacebookLogin into
 * InitMainMenu, account-link calls or mismatch popups. OnDestroy detaches the handlers held by the
 * request manager, NinjumpAPI and the login hubs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MonoBehaviour on the menu root. Its gameObject is handed to the login popup, friends panel and
/// coins HUD as m_Target, so those components can reach back to it.
/// </summary>
public class MainMenu : MonoBehaviour {

    public const string m_SocialProvider = "Google Play";

    public UITexture m_BackgroundTexture;
    public UnityEngine.GameObject m_PlayButton;
    public UnityEngine.GameObject m_StoreButton;
    /// <summary>
    /// Badge over the store button. ShowStoreBadge switches it on unless the dont_show_store_badge
    /// flag is stored; nothing in this class switches it off again.
    /// </summary>
    public UnityEngine.GameObject m_SotreButtonBadge;
    public UnityEngine.GameObject m_SettingsButton;
    public UnityEngine.GameObject m_HelpButton;
    public float m_fBaseWidth;
    public float m_fBaseHeight;
    public UILabel m_VersionNumber;
    public AlertPopupScript m_Popup;
    public UnityEngine.GameObject m_MismatchPopup;
    public PlayerInfoWidget m_PlayerInfoWidget;
	public UnityEngine.GameObject m_AddCurrencyButton;
    public UnityEngine.GameObject m_FriendsCenter;
	public UnityEngine.GameObject m_FriendsCenterCloseButton;
    public UnityEngine.GameObject m_FriendInvitesButton;
    public UnityEngine.GameObject m_InvitesCount;
    public UILabel m_InvitesCountLabel;
	public GameInvitesPopupScript m_GameInvitesPopup;
	public UnityEngine.GameObject m_MyCardsButton;
	/// <summary>
	/// Blocking overlay raised by ShowLoading and lowered by HideLoading around every purchase,
	/// restore and account-link request. PurchaseLoadingLabel carries the message shown on it.
	/// </summary>
	public UnityEngine.GameObject PurchaseLoading;
	public UILabel PurchaseLoadingLabel;
	public UnityEngine.GameObject m_ShareButton;
	public AudioSource m_AudioSource;

    //Share popup
    public UnityEngine.GameObject m_SharePopup;
	public UnityEngine.GameObject m_RateButton;
	public UnityEngine.GameObject m_ShareCloseButton;
	public UnityEngine.GameObject m_ShareFBButton;
    public UnityEngine.GameObject m_ShareTwitterButton;
    public UnityEngine.GameObject m_ShareSMSButton;
    public UnityEngine.GameObject m_ShareEmailButton;

	// Settings UI
    public UnityEngine.GameObject m_SettingsGroup;
    public UILabel m_PlayerName;
    public UnityEngine.GameObject m_SoundButton;        
    public UnityEngine.GameObject m_SoundFxButton;
    public UnityEngine.GameObject m_DoneButton;
    public UnityEngine.GameObject m_GameCenterButton;
	public UnityEngine.GameObject m_PrivacyPolicy;
	public UnityEngine.GameObject m_CreditsButton;
	public UnityEngine.GameObject m_RemoveAdsButton;
    public UnityEngine.GameObject m_RestorePurchasesButton;
    public UnityEngine.GameObject m_LowerButtons;
    public UnityEngine.GameObject m_EmailSupportButton;    
    /// <summary>
    /// Its IsLoggedIn mirrors GameHubManager.Facebook.IsLoggedIn. It is resynced when settings open
    /// and in each login callback, and FacebookButtonOnTap compares the two values to choose
    /// between linking, logging out and logging in.
    /// </summary>
    public FacebookLoginButton m_FacebookButton;
	public UnityEngine.GameObject m_LogoutButton;
	/// <summary>
	/// Spinner shown while a Facebook login started from settings is pending. FacebookOnLogin and
	/// OnSettingsClicked hide it again.
	/// </summary>
	public UISprite m_Loader;

	/// <summary>
	/// Camera whose mouse, touch and multitouch input ToggleTouch switches together. It is turned
	/// off during a Facebook login so the menu cannot be tapped until the result arrives.
	/// </summary>
	public UICamera m_Camera;
    public UIToggle m_BotCheckBox;
    public CoinsHudScript m_CoinsHud;

	// Credis UI
	public UnityEngine.GameObject m_Credits;
	public UIScrollView m_CreditsScroll;
	/// <summary>
	/// Vector3.zero here means the credits scroll start has not been captured yet.
	/// ShowCreditsScreen records the first position once and restores it on every showing, so the
	/// credits always start from the same point.
	/// </summary>
	private Vector3 m_InitialScrollPosition = Vector3.zero;
	/// <summary>
	/// Holds the UIPanel clipOffset, a Vector2, widened to a Vector3 with z of 0. ShowCreditsScreen
	/// casts it back to Vector2 when restoring.
	/// </summary>
	private Vector3 m_InitialScrollOffset = Vector2.zero;
	public UnityEngine.GameObject m_CreditsCloseButton;

    private IDictionary<string, object> m_ProfileObject;

    /// <summary>
    /// Private popup flags, each set when its overlay opens and cleared when it closes.
    /// BackButtonPressed reads them in priority order to decide what the back key closes.
    /// </summary>
    private bool SettingsPopupShown;
	private bool CreditsPopupShown;
	public UnityEngine.GameObject m_FriendsButton;
	private bool FriendsPopupShown;
	public FriendsEditPopupScript m_FriendsPanel;
	public UIGrid m_FriendsGrid;
	public UnityEngine.GameObject m_LeaguesButton;
	private bool SharePopupShown;
	private bool HelpPopupShown;
    public UnityEngine.GameObject m_OnlineFriendsSection;
	public UILabel m_OnlineFriendsCount;
	public UserRegistrationPopupScript m_UserLoginPopup;
    public UnityEngine.GameObject m_PowersIntro;
	public UnityEngine.GameObject m_PowersIntroNextButton;

	// Multiplayer unlocked popup
	public UnityEngine.GameObject m_MultiplayerUnlockedPopup;
	private bool MultiplayerUnlockedPopupShown;
	public UnityEngine.GameObject m_MultiplayerUnlockedOkButton;
	public UILabel m_MultiplayerUnlockedName;

	// Update popup
	private bool UpdateNotesPopupShown;
    
    // No connection popup
    private bool NoConnectionPopupShown;

    private bool MismatchPopupShown;

    /// <summary>
    /// Public flags read by BackButtonPressed. In this class only DailyRewardsPopupShown and
    /// FBConnectedPopupShown are set; AccountLinkedPopupShown and ExistingUserPopupShown are only
    /// read or not touched.
    /// </summary>
    public bool AccountLinkedPopupShown;
    public bool ExistingUserPopupShown;
    public bool DailyRewardsPopupShown;
    public bool FBConnectedPopupShown;
    public HelpTutorialPopupScript m_HelpScript;
	public UnityEngine.GameObject m_UpdateNotes;
	public UnityEngine.GameObject m_UpdateNotesOkButton;
	public UnityEngine.GameObject m_DailyRewardsPanel;
	public UnityEngine.GameObject m_DailyRewardsButton;
	public DailyRewardsScript m_DailyRewardsScript;
	/// <summary>
	/// While true, RefreshScreen does not auto-open the daily rewards panel. The daily rewards
	/// button still opens it.
	/// </summary>
	public bool m_IsDailyRewardsShown;
	/// <summary>
	/// Cached by CheckPandaIsBought and false until that first runs. It chooses between the two
	/// Facebook-connected popup variants and decides whether InitMainMenu and RewardFBConnect show
	/// that popup at all.
	/// </summary>
	private bool HasBoughtPanda;
    public UnityEngine.GameObject m_FBConnectedPopup;
	public UnityEngine.GameObject m_FBConnectPopupOkButton;
	public UnityEngine.GameObject m_FBConnectedPopupWithoutPanda;
	public UnityEngine.GameObject m_FBConnectedPopupWithPanda;

	// Loading button video ads
	public UnityEngine.GameObject m_WatchVideoButton;
	public UnityEngine.GameObject m_WatchVideoLoading;
	static Action<String> acz;

	/// <summary>
	/// Records where a Facebook login was started: "FriendCenter" or "Settings". FacebookOnLogin
	/// adds it as the VIA parameter of the success event only when it is non-empty. Closing the
	/// friends center or pressing Done in settings resets it to empty.
	/// </summary>
	private string m_FBLoginEventParamVia = string.Empty;


	/// <summary>
	/// Called once when the menu scene starts. Everything after the keychain check assumes the
	/// player already has a username; the unregistered path leaves initialisation to the
	/// registration popup and OnRegistrationComplete.
	/// </summary>
	void Start () {	
		// delayed initialization because dynamic instantiation breaks in Awake
		
		Invoke ( "AddEventListeners", 0.5f );

		// Menu state is what CheckIfLeagueIsExpired later requires before it pushes the Leagues
		// scene, so a late league reply cannot fire during gameplay.
		GameManager.Instance.m_GameState = GameState.Menu;
		GameManager.Instance.m_RaceType = "n";
		
		// The back callback is registered at once rather than in AddEventListeners, so the back
		// key works during the first half second, before button taps are wired.
		GameManager.SetBackButtonPressedCallback( BackButtonPressed );
		GameManager.Instance.StartMenuMusic();
		m_AudioSource = gameObject.GetComponent<AudioSource>();
		// Runs before the OnLogin handlers below are attached, so it acts on whatever state Google
		// Play already reached. Later state changes arrive through HandleGCOnLogin.
		ProcessGameCenterLogin();

	

        GameHubManager.GooglePlay.OnLogin += HandleGCOnLogin;
		GameHubManager.Facebook.OnLogin += HandleFBOnLogin;

        // Without a stored username the player is sent to registration. After the tutorial it goes
        // straight to the username popup; otherwise it goes to the popup's menu. Neither branch
        // runs InitMainMenu here.
        if( GameHubManager.IsUsernamePresentInKeyChain == false ) {
            Util.Log("[MainMenu] - User not registered");
            if( Tutorial.IsComplete ) {
                m_UserLoginPopup.m_Target = gameObject; 
                m_UserLoginPopup.ShowUsernamePopup();
            } else {
                m_UserLoginPopup.m_Target = gameObject;
                m_UserLoginPopup.ShowMenu();
            }
        } else {

            CheckIfVersionUdpateShown();

            // The flag is also raised by the multiplayer-unlocked popup. While it is set, the
            // launch-notification scene, the friends-section request and the store badge below are
            // all skipped, so none of them opens over these popups. A Game Center mismatch takes
            // precedence over a Facebook one, so at most one mismatch popup appears.
            bool showMismatchPopup = false;
            if( PlayerProfile.IsGameCenterMismatchAvailable ) {
                showMismatchPopup = true;
                ShowMismatchPopupForGameCenter();
            } else if( PlayerProfile.IsFacebookMismatchAvailable ) {
                showMismatchPopup = true;
                ShowMismatchPopupForFacebook();
            }

            if( PlayerProfile.ShowMultiplayerUnlocked ) {
                showMismatchPopup = true;
                ShowMultiplayerUnlocked();
            }
                        
            InitMainMenu();

            // Show start inter
            bool isInstalled = LocalStorage.Instance.GetBoolOrDefault("app_is_installed");
            Util.Log("inter?? level = " + PlayerProfile.Level + " and was installed = " + isInstalled);
            if ( isInstalled ) {
                Util.Log("Show start inter" + PlayerProfile.Level);
                if ( PlayerProfile.Level >= 7 && !AdHandler.m_InitialAdShown && null != DFPAdHandler.Instance ) {
                    Util.Log("Show start inter");
                    AdHandler.ShowStartInterstitial();
                }    
            }
            LocalStorage.Instance.SetBool("app_is_installed", true);
            // Set regardless of whether an ad was shown, so only the first menu start in a run can
            // ever show the start interstitial.
            AdHandler.m_InitialAdShown = true;
            
            if( showMismatchPopup == false ) {
                // The checks run in order: a pending launch notification wins, then a request to
                // open the friends section, then the delayed store badge. The sceneSection key is
                // removed before acting so the request is handled once, and the friends center
                // opens only with a valid session.
                if ( null != PushNotificationManager.LaunchNotification ) {
                    SceneManager.CheckLaunchOptionsAndLoadScene();
                } else if( SceneManager.SceneAttributes.ContainsKey("sceneSection") == true && SceneManager.SceneAttributes["sceneSection"] == "Friends" ) {
                    SceneManager.SceneAttributes.Remove("sceneSection");
                    if ( NinjumpAPI.IsSessionValid == true ) {
                        FriendsButtonOnTap(null);
                    }
                } else {
                    Invoke("ShowStoreBadge", 0.6f);
                }
            }
        }
        
        // Polling for video-ad readiness starts on every path, including the unregistered one.
        CheckIfAddAvailableAndShowButton();
    }

    #region Watch Video
    
    /// <summary>
    /// Polls every 0.3 s until VideoAdManager reports ready, hiding the button in the meantime,
    /// then stops. CancelInvoke first drops any pending poll, so calling it again from the video-ad
    /// callback does not stack a second polling chain.
    /// </summary>
    private void CheckIfAddAvailableAndShowButton() {
        CancelInvoke("CheckIfAddAvailableAndShowButton");

        if( June.VideoAds.VideoAdManager.IsReady ) {
            m_WatchVideoButton.SetActive(true);
        } else {
            m_WatchVideoButton.SetActive(false);
            Invoke ( "CheckIfAddAvailableAndShowButton", 0.3f );
        }
    }
    #endregion

    #region Score Badge
    /// <summary>
    /// Scheduled 0.6 s after Start. The CancelInvoke only clears that schedule.
    /// </summary>
    private void ShowStoreBadge() {
        CancelInvoke("ShowStoreBadge");
        bool isDontShowBadge = LocalStorage.Instance.GetBoolOrDefault("dont_show_store_badge");
        if( !isDontShowBadge ) {
            m_SotreButtonBadge.SetActive(true);
        }
    }
    #endregion

    #region VersionCheckPopup

    /// <summary>
    /// True only while the stored LastAppVersion is lower than APP_VERSION. For example, with
    /// APP_VERSION 2.3 and a stored 2.2 it is true; once CheckIfVersionUdpateShown stores 2.3 it
    /// becomes false.
    /// </summary>
    public bool IsUpdatedFirstRun {
        get {
            return NinjumpAPI.APP_VERSION > PlayerProfile.LastAppVersion;
        }
    }

    /// <summary>
    /// The new version is stored before the notes popup is shown. The popup therefore appears once
    /// per version, even if it is dismissed with the back key or the app is closed while it is
    /// open.
    /// </summary>
    private void CheckIfVersionUdpateShown() {
        if( NinjumpAPI.APP_VERSION > PlayerProfile.LastAppVersion ) {
            PlayerProfile.LastAppVersion = NinjumpAPI.APP_VERSION;
            GameEvents.LogEvent("NewStuff-PopupShown"); 
            UpdateNotesPopupShown = true;
            m_UpdateNotes.SetActive(true);
        }
    }

	/// <summary>
	/// Also reached from BackButtonPressed with a null sender. Dismissing the notes is the point
	/// where a Facebook-connect reward can be offered.
	/// </summary>
	private void UpdateNotesOkButtonOnTap ( GameObject go ) {
		UpdateNotesPopupShown = false;
		m_UpdateNotes.SetActive(false);

        //Show FB Connect reward popup if user has already FB connected but did not connect before the game update
        RewardFBConnect();
	}

    /// <summary>
    /// HasBoughtPanda is refreshed first, so the reward is requested only for a Facebook-logged-in
    /// player who does not own that character. The scene-name check in the callback drops the popup
    /// if the server replies after the player has left the menu.
    /// </summary>
    private void RewardFBConnect() {
        CheckPandaIsBought();
        if( GameHubManager.Facebook.IsLoggedIn == true && !HasBoughtPanda ) {
            NinjumpAPI.UpdateFacebook( delegate ( bool status, string errorMessage ) {
                if( status == true && Application.loadedLevelName == "MainMenu" ) {
                    ShowFBConnectedPopup();
                }
            } );
        }
    }

    /// <summary>
    /// The first matching flag wins, so exactly one layer closes per press: help before mismatch,
    /// mismatch before daily rewards, and so on. With no overlay open, the player is asked whether
    /// to quit.
    /// </summary>
    private void BackButtonPressed() {
        if ( HelpPopupShown == true ) {
            HelpPopupShown = false;
            if ( null != m_HelpScript ) {
                m_HelpScript.CloseButtonOnTap(null);
            } else {
                print("[MainMenu] - HelpScript was null");
            }
		} else if( MismatchPopupShown ) {
            MismatchPopupShown = false;
            if( null != m_Popup ) {
                m_Popup.OnNegativeButtonTap(null);
            }
        } else if( DailyRewardsPopupShown ) {
			m_DailyRewardsScript.BackButtonPressed();
        } else if ( SettingsPopupShown == true ) {
            HideSettingsPopup();
        } else if( CreditsPopupShown ) {            
            CreditsCloseButtonOnTap(null);
        } else if( FBConnectedPopupShown ) {
            FBConnectPopupOkButtonOnTap(null);
        } else if( FriendsPopupShown ) {
            // Inside the friends center, an open add-friend popup is closed first; a second press
            // closes the center itself.
            if( m_FriendsPanel.IsAddFriendPopupShown() ) {
                m_FriendsPanel.CloseAddFriendPopup();
            } else {
                FriendCenterCloseButtonOnTap(null);
            }
		} else if( SharePopupShown ) {				
			ShareCloseButtonOnTap(null);
		} else if( m_UserLoginPopup.gameObject.activeInHierarchy && !PlayerProfile.IsRegistered ) {
            m_UserLoginPopup.BackButtonOnTap(null);
		} else if( MultiplayerUnlockedPopupShown == true ) {
			MultiplayerUnlockedPopupShown = false;
			m_MultiplayerUnlockedPopup.SetActive(false);	
		} else if( UpdateNotesPopupShown == true ) {
			UpdateNotesOkButtonOnTap(null);
        } else if( NoConnectionPopupShown ) {
            HideNoConnectionPopup();
        } else if( AccountLinkedPopupShown ) {
            if( null != m_UserLoginPopup ) {
                m_UserLoginPopup.AccountLinkedOkButtonOnTap(null);
            }
        } else {
			// Only the "Yes" button quits. PlayerProfile.ApplicationOnSuspending runs before
			// Application.Quit.
			Etcetera.ShowAlert( "Quit", "Do you want to quit the game?", "No", "Yes", delegate(string buttonName) {
				if ( buttonName == "Yes" ) {
					PlayerProfile.ApplicationOnSuspending();
					Application.Quit();
				}
			} );
		}		
    }

    #endregion

	#region GC and FB Login
	
	/// <summary>
	/// The event arguments are ignored; ProcessFacebookLogin re-reads GameHubManager.Facebook.State
	/// itself.
	/// </summary>
	private void HandleFBOnLogin(bool arg1, string arg2) {
		ProcessFacebookLogin();	
	}
	   
    /// <summary>
    /// As with Facebook, the arguments are ignored and the current Google Play state is processed
    /// afresh.
    /// </summary>
    private void HandleGCOnLogin(bool arg1, string arg2) {
		GameHub.IGameHub hub = GameHubManager.GooglePlay;
		Util.Log("[MainMenu] - GameHub OnLogin: " + hub.ToString() );
        ProcessGameCenterLogin();
    }
    #endregion
    private void ShowPowersIntro() {
        m_PowersIntro.SetActive(true);
    }

    /// <summary>
    /// Hides the powers intro and moves the tutorial to the Comic2Shown state.
    /// </summary>
    private void PowersIntroNextButtonOnTap ( GameObject go ) {
        m_PowersIntro.SetActive(false);
        Tutorial.State = TutorialState.Comic2Shown;
    }

    /// <summary>
    /// Starts a single-player race of type "t". It loads level 8 when PlayerProfile.RacesTotal is 0
    /// and level 9 otherwise.
    /// </summary>
    private void StartTutorialRace() {
        GameManager.Instance.m_RaceType = "t";
		GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
		GameManager.Instance.ChangeGameState( GameState.GamePlay );
        GameManager.Instance.ChangeLevel(PlayerProfile.RacesTotal == 0 ? 8 : 9);
    }

    #region GameCenter Login
    /// <summary>
    /// The label shows the Google Play alias when logged in and not ignored, "Logged In" when the
    /// alias is empty, and "Log in to GooglePlay" otherwise. With IgnoreGameCenter set, the login
    /// prompt shows even while the hub reports logged in. The sprite is only touched when a label
    /// was found.
    /// </summary>
    private void UpdateGameCenterButtonInSettings () {
		if( null != m_GameCenterButton ) {
			m_GameCenterButton.SetActive(true);
			UILabel label = m_GameCenterButton.GetComponentInChildren<UILabel>();
			if( null != label ) {
				label.text = GameHubManager.GooglePlay.IsLoggedIn && !GameHubManager.IgnoreGameCenter ? ( !string.IsNullOrEmpty( GameHubManager.GooglePlay.Alias ) ? GameHubManager.GooglePlay.Alias : "Logged In" ) : "Log in to GooglePlay"; 
				UISprite sprite = m_GameCenterButton.GetComponentInChildren<UISprite>();
				if( null != sprite ) {
					sprite.spriteName = "gp_login";
				}
			}
		}
	}
	
	// After GC login callback process 
	private void ProcessGameCenterLogin () {
        // Login callbacks can arrive after the player has left the menu. The comparison ignores
        // case, so only the menu scene processes them.
        if( string.Compare( Application.loadedLevelName, "mainmenu", true) != 0 ) {
            return;
        }

		UpdateGameCenterButtonInSettings();
		
		// Found means the Google Play account belongs to an existing user: that name is adopted,
		// the tutorial is marked done, and OnReturningUser runs once NinjumpAPI.Init calls back.
		// Unlinked attaches the Google Play id to the current account. NewUser and the failure
		// states fall back to Facebook processing.
		GameHubState authenticationState = GameHubManager.GooglePlay.State;
		switch ( authenticationState ) {

		case GameHubState.Success:
			InitMainMenu();
			break;
				
		case GameHubState.Found:
			Util.Log("[MainMenu] - GC Found - Setting User");
			PlayerProfile.SetUserDetails( GameHubManager.GooglePlay.AssociatedPlayer.Name );
			Tutorial.State = TutorialState.TutotrialComplete;
			Tutorial.IsComplete = true;

            NinjumpAPI.Init(delegate(bool status) {
				OnReturningUser();							
			});
			break;
				
		case GameHubState.NewUser:
			// IsFacebookProcessed makes this fallback run only once while the GameManager keeps
			// the flag set. A later Google Play callback does not trigger a second Facebook pass.
			if( GameManager.Instance.IsFacebookProcessed == false ) {
				GameManager.Instance.IsFacebookProcessed = true;
				ProcessFacebookLogin();
			}
			break;

		case GameHubState.Unlinked:
			Util.Log("[Settings] - GCLoginCallback - Unlinked");
			// Linking keeps the loading overlay up until the server answers. On success the hub
			// state becomes Success, settings close and the account-linked popup opens; on failure
			// only the overlay is removed.
			ShowLoading("Loading...");
            NinjumpAPI.UpdateGooglePlayId( GameHubManager.GooglePlay.Id, GameHubManager.GooglePlay.Alias, delegate( bool status ) {
                HideLoading();
                if ( status == true ) {
                    GameHubManager.GooglePlay.UpdateState( GameHubState.Success );                                    
                    HideSettingsPopup();
					m_UserLoginPopup.ShowAccountLinked(true);
                }
            });
			break;  
				                
		case GameHubState.Mismatch:
			Util.Log("[MainMenu] ProcessGameCenter MISMATCH");
			ShowMismatchPopupForGameCenter();
			break;
				
		case GameHubState.LoggedOut:
		case GameHubState.LoggingIn:
		case GameHubState.LoginViewPresent:
		case GameHubState.Failed:
		case GameHubState.Disabled:			
			// Input may have been turned off during a login attempt; these states restore it
			// before the Facebook fallback.
			ToggleTouch(true);
			if( GameManager.Instance.IsFacebookProcessed == false ) {
				GameManager.Instance.IsFacebookProcessed = true;
				ProcessFacebookLogin();
			}
			break;

			
		// With no Google accounts on the device, input is re-enabled but no Facebook fallback is
		// attempted.
		case GameHubState.NoAccounts:
			ToggleTouch(true);
			break;
		}
	
		
	}   
    #endregion
	
    #region FacebookLogin

    /// <summary>
    /// Mirrors the Google Play handling for Facebook. A NewUser state does nothing here. In the
    /// Unlinked case CheckPandaIsBought runs before linking, so ShowFBConnectedPopup picks the
    /// right variant. That popup is only offered when IsUpdatedFirstRun is still true.
    /// </summary>
    private void ProcessFacebookLogin () {

        if(GameHubManager.Facebook.State == GameHubState.Success ) {
            InitMainMenu();
        } else if ( GameHubManager.Facebook.State == GameHubState.Found ) {
			Util.Log("[MainMenu] - FB Found - Setting User");
            PlayerProfile.SetUserDetails( GameHubManager.Facebook.AssociatedPlayer.Name );
            Tutorial.State = TutorialState.TutotrialComplete;
            Tutorial.IsComplete = true;
            NinjumpAPI.Init(delegate(bool status) {
				OnReturningUser();							
			});

        } else if ( GameHubManager.Facebook.State == GameHubState.NewUser ) {

        } else if( GameHubManager.Facebook.State == GameHubState.Unlinked ) {
            Util.Log("[Settings] - ProcessFBLogin - Unlinked");
			ShowLoading("Loading...");
			CheckPandaIsBought();
            NinjumpAPI.UpdateFacebook(delegate(bool status, string error) {
                HideLoading();
                if ( status == true ) {
                    GameHubManager.Facebook.UpdateState( GameHubState.Success );                                    
                    HideSettingsPopup();
					m_UserLoginPopup.ShowAccountLinked(false);
                    if( IsUpdatedFirstRun == true ) {
                        ShowFBConnectedPopup();
                    }
                }
            });
        } else if ( GameHubManager.Facebook.State == GameHubState.Mismatch ) {
            ShowMismatchPopupForFacebook();
        }
    }
    #endregion
    	
	/// <summary>
	/// Reached from Start, from the Success states of both login paths, and from no other place in
	/// this class. It refreshes unlocks, Facebook data and the screen, then wires request counts
	/// and daily rewards.
	/// </summary>
	private void InitMainMenu () {		
		CheckContentUnlocked();
        // For a Facebook player who does not own the character, the refresh result opens the
        // Facebook-connected popup. Owners get the same UpdateFacebook call with a null callback,
        // so the data is refreshed without a popup.
        if( GameHubManager.Facebook.IsLoggedIn == true ) {
			CheckPandaIsBought();
            if( HasBoughtPanda == false ) {
                NinjumpAPI.UpdateFacebook( delegate ( bool status, string errorMessage ) {
                    if( status == true ) {
                        ShowFBConnectedPopup();
                    }
                } );
            } else {
                NinjumpAPI.UpdateFacebook( null );
            }
        }
        RefreshScreen();

		// The key is removed before Add, so Add never meets an existing viaScene entry when the
		// menu is initialised again.
		SceneManager.SceneAttributes.Remove("viaScene");
		SceneManager.SceneAttributes.Add("viaScene", "Home" );
		// Hands screen dimming back to the device's own setting while in the menu.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		
		// Friend lookup over Photon is only attempted when the network is already connected.
		if( PhotonNetwork.connectionState == ConnectionState.Connected ) {
			JuneNetworking.FindFriends();
		}
        // The invite badge stays hidden until RefreshCounts below recomputes it from the request
        // manager.
        m_InvitesCount.SetActive(false);

        GameManager.Instance.RequestManagerInstance.OnNewRequests += OnRequestsReceived;
        Messenger.AddListener("RequestAnswered", RefreshCounts);
		
        RefreshCounts();
        // Here a claimable reward only bounces the daily rewards button, and only if the menu is
        // still loaded. Opening the panel itself is left to RefreshScreen.
        FetchDailyRewards(delegate(DailyReward rewards) {
            if (rewards != null && rewards.CanClaimToday && Application.loadedLevelName == "MainMenu") {
                AnimateDailyBonusButton();
            }
        });
	}

	private void AnimateDailyBonusButton() {
		// Runs the bounce-and-squeeze coroutine from JuneFX on the button once.
		StartCoroutine( JuneFX.SingleBounceAndSqueeze(m_DailyRewardsButton) );
	}

	/// <summary>
	/// Once the player drags the credits, automatic scrolling is cancelled for the rest of that
	/// showing. It resumes only when the credits are opened again and AnimateCharacter restarts it.
	/// </summary>
	private void Update() {
		if ( m_Credits.activeInHierarchy && m_CreditsScroll.isDragging ) {
			CancelInvoke("ScrollCredits");
		}
	}
	
	/// <summary>
	/// Points the registration popup back at this menu before opening its let's-go-race screen.
	/// </summary>
	private void StartTutorial () {
		m_UserLoginPopup.m_Target = gameObject;
		m_UserLoginPopup.ShowLetsGoRaceScreen();
	}
	
	public void RefreshCoinsHud() {
		m_CoinsHud.Refresh();
	}


	/// <summary>
	/// Passes straight through to the coins HUD, which animates the amount into the given currency.
	/// </summary>
	public void AddAddCurrencyWithAnimation( string currencyType, int amount ) {
		m_CoinsHud.AddCurrencyWithAnimation(currencyType, amount);
	}

    #region ScreenRefresh
    /// <summary>
    /// Reached from InitMainMenu, OnRegistrationComplete and OnReturningUser, and again on every
    /// NinjumpAPI.OnSessionReceived. Whatever it shows must be safe to recompute repeatedly.
    /// </summary>
    private void RefreshScreen() {
        m_PlayerInfoWidget.Refresh();
        // Example: version 2.1, build 40, keychain accessible, a gcm_token stored, matchmaking off
        // and region "eu" give "V 2.1 #40peu". The 0.0# format keeps one or two decimals, so 2.25
        // prints as "2.25". An inaccessible keychain adds "e"; enabled matchmaking adds "m" plus
        // the matchmaking level.
        m_VersionNumber.text = string.Format("V {0:0.0#} #{1}{2}{3}{4}{5}",NinjumpAPI.APP_VERSION, GameConfig.BuildNumber, JuneKeyChain.IsKeyChainAccessible?string.Empty:"e", LocalStorage.Instance.HasKey("gcm_token")?"p":string.Empty, Settings.IsMatchmakingEnabled?"m"+NinjumpAPI.DeviceSettings.MatchMakingLevel:string.Empty,JuneNetworkUtil.BestRegionCode );
        m_PlayerName.text = PlayerProfile.PlayerName;
		RefreshCoinsHud();
		
        // League and daily-reward checks need a valid session with the player's unlocked features
        // already loaded. Before the session arrives they wait for the next OnSessionReceived.
        if( NinjumpAPI.IsSessionValid == true && NinjumpAPI.Player != null && NinjumpAPI.Player.GameFeaturesUnlocked != null ) {
            if ( PlayerProfile.IsLeagueUnlocked ) {
                m_LeaguesButton.SetActive(true);
                CheckLeague();
            }
			
			// The panel opens by itself only when the update notes and multiplayer-unlocked popups
			// are closed and m_IsDailyRewardsShown is false. ShowDailyRewards checks the popups
			// again, because the rewards may arrive later.
			if( m_UpdateNotes.activeInHierarchy == false && m_MultiplayerUnlockedPopup.activeInHierarchy == false && m_IsDailyRewardsShown == false ) {
				FetchDailyRewards(delegate(DailyReward rewards) {
                    if (rewards != null && rewards.CanClaimToday) {
                        ShowDailyRewards(rewards);
                    }
                });
            }
        }
    }
    #endregion

    #region DailyRewardsPanel

	/// <summary>
	/// Tapping the button opens the panel even if the auto-open above was suppressed, provided the
	/// session checks in CanProceedToGame pass.
	/// </summary>
	private void DailyRewardsButtonOnTap ( GameObject go ) {
		if( CanProceedToGame() == false ) {
			return;
		}

        GameEvents.LogEvent("Home-DailyRewardTap");
        FetchDailyRewards(ShowDailyRewards);
	}

    /// <summary>
    /// With cached rewards and a callback, the callback gets the cache at once and the calendar is
    /// refetched in the background with no callback. Otherwise the fetch carries the callback,
    /// which may be null. A first tap therefore waits for the network, while later taps answer
    /// immediately from slightly older data.
    /// </summary>
    private void FetchDailyRewards(Action<DailyReward> callback) {
        if (NinjumpAPI.DailyRewards != null && callback != null) {
            callback(NinjumpAPI.DailyRewards);
            NinjumpAPI.GetDailyRewardsCalendar(null);
        } else {
            NinjumpAPI.GetDailyRewardsCalendar(callback);
        }
    }

    /// <summary>
    /// Refuses to open over the update notes or multiplayer-unlocked popups, outside the menu
    /// scene, or for null rewards. That guard matters because the rewards may arrive after the
    /// player has moved on.
    /// </summary>
    private void ShowDailyRewards(DailyReward rewards)
    {
        if (Application.loadedLevelName == "MainMenu"
            && !m_UpdateNotes.activeInHierarchy
            && !m_MultiplayerUnlockedPopup.activeInHierarchy
            && rewards != null) {

			// The static Rewards and m_Target are assigned before SetActive(true), so they are in
			// place by the time the panel's scripts are enabled.
			DailyRewardsScript.Rewards = rewards;
			DailyRewardsScript.m_Target = gameObject.GetComponent<MainMenu>();
			
			// Initialize it's rewards
			m_DailyRewardsPanel.SetActive(true);
			DailyRewardsPopupShown = true;
		}
	}
    #endregion

    #region Video Ads
    /// <summary>
    /// Plays a rewarded video when one is ready; taps while no ad is ready do nothing beyond the
    /// session checks.
    /// </summary>
    private void VideoAdsButtonOnTap ( GameObject go ) {
        if( CanProceedToGame() == false ) {
            return;
        }
        GameEvents.LogEvent("Home-WatchVideoTap");
        if( June.VideoAds.VideoAdManager.IsReady ) {
			Util.Log("[MainMenu] VideoAdButtonOnTap");
            // Show returns whether playback started. Its callback reports whether the video was
            // watched to the end.
            bool hasPlayed = June.VideoAds.VideoAdManager.Show (   delegate ( bool hasCompleted ) {
                Util.Log("[MainMenu] VideoAdManager.Show Callback hasCompleted:" + hasCompleted);

                AudioListener.pause = false;

                // After any playback the button is hidden or shown again by polling, because the
                // ad just used may not be followed by another ready one.
                CheckIfAddAvailableAndShowButton();

                if ( hasCompleted ) {                    

                    m_WatchVideoLoading.SetActive(true);
                    // Only a completed view is reported. The loading indicator stays up until the
                    // server returns a currency type and amount, and an empty currency type adds
                    // nothing to the HUD.
                    NinjumpAPI.VideoAdWatched(0, delegate(string CurrencyType, int amount) {
                        // If the currentscene has changed, then do nothing
                        if (SceneManager.CurrentScene != "MainMenu") {
                            return;
                        }
                        
                        m_WatchVideoLoading.SetActive(false);
                        Util.Log("[MainMenu] received " + CurrencyType + " : " + amount);
                        if ( !string.IsNullOrEmpty(CurrencyType) ) {
                            m_CoinsHud.AddCurrencyWithAnimation(CurrencyType, amount);
                        }
                    });
                    GameEvents.LogEvent("Home-WatchVideoShown");
                }
				
			} );

            // Menu audio is paused only when playback really started. The Show callback unpauses
            // it whatever the outcome.
            if ( hasPlayed ) {
                // Disable sound Listener
                AudioListener.pause = true;
            }
        }
    }
    #endregion

	#region Events
	
	// *** IMPORTANT *** IF EDITING/ADDING SUBSCRIMPTIONS HERE, MAKE SURE TO KEEP THE OnDestroy() in sync
	
    private void AddEventListeners () {
        // Runs once, 0.5 s after Start; until then taps on these buttons have no handlers. Every
        // += here needs a matching removal for the handlers that outlive this object.
        CancelInvoke("AddEventListeners");
        // The background texture's size is published as the reference screen size for
        // SceneManager.
        SceneManager.m_ScreenSize = new Vector2((float)m_BackgroundTexture.width, (float)m_BackgroundTexture.height);
        
        UIEventListener.Get( m_PlayButton ).onClick += OnPlayClick;
        UIEventListener.Get( m_StoreButton ).onClick += OnStoreClicked;
        UIEventListener.Get( m_SettingsButton ).onClick += OnSettingsClicked;
        UIEventListener.Get( m_DoneButton ).onClick += DoneClicked;
		UIEventListener.Get( m_SoundButton ).onClick += SoundButtonClicked;
		UIEventListener.Get( m_SoundFxButton ).onClick += SoundFXButtonClicked;
        
        UIEventListener.Get( m_FacebookButton.gameObject ).onClick += FacebookButtonOnTap;
		UIEventListener.Get( m_LeaguesButton.gameObject ).onClick += LeaguesButtonOnTop;
		// The bot toggle uses an NGUI EventDelegate instead of a click listener; OnBotCheckBoxTap
		// reads the new value from UIToggle.current.
		EventDelegate.Add(m_BotCheckBox.onChange, OnBotCheckBoxTap);
		// The invites button opens the friends center through the same handler Start uses for a
		// friends-section request.
		UIEventListener.Get( m_FriendInvitesButton ).onClick += FriendsButtonOnTap;
		UIEventListener.Get( m_MyCardsButton ).onClick += MyCardsButtonOnTap;		
		UIEventListener.Get( m_FriendsCenterCloseButton ).onClick += FriendCenterCloseButtonOnTap;			
		UIEventListener.Get( m_GameCenterButton ).onClick += GameCenterButtonOnTap;			
		UIEventListener.Get( m_PrivacyPolicy ).onClick += PrivacyPolicyOnTap;			
		UIEventListener.Get( m_CreditsButton ).onClick += CreditsButtonOnTap;			
		UIEventListener.Get( m_CreditsCloseButton ).onClick += CreditsCloseButtonOnTap;			
        UIEventListener.Get( m_RemoveAdsButton ).onClick += RemoveAdsButtonOnTap;
        UIEventListener.Get( m_RestorePurchasesButton ).onClick += RestorePurchasesButtonOnTap;
        UIEventListener.Get( m_HelpButton ).onClick += HelpButtonOnTap;
		UIEventListener.Get( m_PowersIntroNextButton ).onClick += PowersIntroNextButtonOnTap;
		UIEventListener.Get( m_MultiplayerUnlockedOkButton ).onClick += MultiplayerUnlockedOkButtonOnTap;
		UIEventListener.Get( m_LogoutButton ).onClick += LogoutButtonOnTap;
		UIEventListener.Get( m_EmailSupportButton ).onClick += EmailButtonClicked;
		UIEventListener.Get( m_ShareButton ).onClick += ShareButtonOnTap;
		UIEventListener.Get( m_ShareCloseButton ).onClick += ShareCloseButtonOnTap;
		UIEventListener.Get( m_RateButton ).onClick += RateButtonOnTap;
		UIEventListener.Get( m_ShareFBButton ).onClick += ShareFBButtonOnTap;
		UIEventListener.Get( m_ShareTwitterButton ).onClick += ShareTwitterButtonOnTap;
		UIEventListener.Get( m_ShareSMSButton ).onClick += ShareSMSButtonOnTap;
		UIEventListener.Get( m_ShareEmailButton ).onClick += ShareEmailButtonOnTap;
		UIEventListener.Get( m_UpdateNotesOkButton ).onClick += UpdateNotesOkButtonOnTap;
		UIEventListener.Get( m_DailyRewardsButton ).onClick += DailyRewardsButtonOnTap;
		UIEventListener.Get ( m_FBConnectPopupOkButton ).onClick += FBConnectPopupOkButtonOnTap;
		UIEventListener.Get ( m_WatchVideoButton ).onClick += VideoAdsButtonOnTap;

        // Every new session reruns RefreshScreen. This is how a session that arrives late still
        // shows the league button and daily rewards.
        NinjumpAPI.OnSessionReceived += RefreshScreen;
        NinjumpAPI.OnFriendsStatusUpdated += OnFriendsStatusUpdated;
        // Gives the coins HUD this menu's gameObject as its target.
        m_CoinsHud.m_Target = gameObject;                 
    }   
	
	#endregion
	
	/// <summary>
	/// A pending app update is checked before the session, so an outdated build never reaches the
	/// no-connection popup. Each false result has already shown its own UI, so callers just return.
	/// </summary>
	private bool CanProceedToGame() {
		if( NinjumpAPI.IsNewVersionAvailable == true ) {
			GameManager.Instance.OnNewVersionAvailable();
			return false;
		} else {
			if( NinjumpAPI.IsSessionValid == false ) {
				ShowNoConnectionPopup();
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Opening the share popup is logged as the rate-us tap, with Home as the via screen.
	/// </summary>
	private void ShowSharePopup () {
		GameEvents.ViaScreen = "Home";
		GameEvents.LogEvent("Home-RateUsTap");
		SharePopupShown = true;
		m_SharePopup.SetActive(true);
    }

    private void HideSharePopup () {		
		SharePopupShown = false;
        m_SharePopup.SetActive(false);
    }

    private void ShareButtonOnTap ( GameObject go ) {
        ShowSharePopup();   	                            
    }
	/// <summary>
	/// Closing is logged separately from opening, then the popup and its flag are cleared together
	/// in HideSharePopup.
	/// </summary>
	private void ShareCloseButtonOnTap ( GameObject go ) {
		GameEvents.LogEvent("RateUs-CloseTap");
		HideSharePopup();
	}	
	/// <summary>
	/// Rating, Facebook and Twitter sharing need a session; SMS and email sharing below go straight
	/// to ShareManager without that check.
	/// </summary>
	private void RateButtonOnTap ( GameObject go ) {
		if( CanProceedToGame() == false ) {
			return;
		}
		GameEvents.LogEvent("RateUs-LoveGameTap");
		ShareManager.ShowRateUs();
	}
	private void ShareFBButtonOnTap ( GameObject go ) {
		if( CanProceedToGame() == false ) {
			return;
		}
		GameEvents.LogEvent("RateUs-FbTap");
		ShareManager.ShareViaFB();
	}
	private void ShareTwitterButtonOnTap ( GameObject go ) {
		if( CanProceedToGame() == false ) {
			return;
		}
		GameEvents.LogEvent("RateUs-TwitterTap");
		ShareManager.ShareViaTwitter();
	}
	private void ShareSMSButtonOnTap ( GameObject go ) {
		GameEvents.LogEvent("RateUs-SMSTap");
		ShareManager.ShareViaSMS();
	}
	private void ShareEmailButtonOnTap ( GameObject go ) {
		GameEvents.LogEvent("RateUs-EmailTap");
		ShareManager.ShareViaEmail();
	}	
	/// <summary>
	/// The warning text depends on the linked account: Google Play is checked before Facebook, and
	/// the last branch covers a player with neither. Only that unlinked case uses an "Ok" button,
	/// which leads to a second confirmation naming the player before Logout runs.
	/// </summary>
	private void LogoutButtonOnTap ( GameObject go ) {

		if ( CanProceedToGame() == false ) {
			return;
		}

		string message = "Are you sure you want to log out?";
		string positiveButtonText = "Logout";

		if ( GameHubManager.GooglePlay.IsLoggedIn == true ) {
			message = "Once you log out, you will be able to restore your account and progress only by logging back in via your existing Google Play account.\nAre you sure you want to log out?";
		} else if ( GameHubManager.Facebook.IsLoggedIn == true ) {
			message = "Once you log out, you will be able to restore your account and progress only by logging back in via your existing Facebook account.\nAre you sure you want to log out?";
		} else if( GameHubManager.GooglePlay.IsLoggedIn == false && GameHubManager.Facebook.IsLoggedIn == false ) {
			message = "Your account is not synced to either Google Play or Facebook. Once you log out, you will lose this account and all progress associated with this account.\nYou will NOT be able to gain access to this username again.\nAre you sure you want to log out?";
			positiveButtonText = "Ok";
		}

		Etcetera.ShowAlert( "WARNING", message, positiveButtonText, "Cancel", delegate( string buttonText ) {
			
			// Button texts are compared ignoring case. "Ok" from the unlinked warning therefore
			// matches "OK" and opens the second alert, while "Logout" from a linked warning logs
			// out at once.
			if ( string.Compare("OK", buttonText, true) == 0 ) {
				string message2 = "I understand that by NOT syncing my account to either Google Play or Facebook and logging out of the game, I will lose access to my account and hence to all my progress.\nI will not be able to login via this username (" + PlayerProfile.PlayerName + ") again.";
				string positiveButtonText2 = "Logout";
				Etcetera.ShowAlert( "WARNING", message2, positiveButtonText2, "Cancel", delegate( string buttonText2 ) {
					if ( string.Compare("Logout", buttonText2, true) == 0 ) {
						Logout();
					}
				} );
			} else if ( string.Compare("Logout", buttonText, true) == 0 ) {
				Logout();
			}
		} );
	}

	/// <summary>
	/// LastAppVersion and IgnoreGameCenter are read before LogoutAndClearAll and written back after
	/// it. Whatever the clear does to them, the next session keeps the previous values, which
	/// CheckIfVersionUdpateShown and the Google Play mismatch logic read. The menu scene stack is
	/// then unwound before the splash scene loads.
	/// </summary>
	private void Logout() {
		bool oldIgn = GameHubManager.IgnoreGameCenter;
		float version = PlayerProfile.LastAppVersion;
		PlayerProfile.LogoutAndClearAll();		
		PlayerProfile.LastAppVersion = version;
		GameHubManager.IgnoreGameCenter = oldIgn;
		m_CoinsHud.Clear();
		SceneManager.PopScenesTill("MainMenu");
		Application.LoadLevel("SplashScene");
	}

	/// <summary>
	/// Example: if the first card unlocks at level 4 and the player is level 3, an alert says "This
	/// feature unlocks at level 4". Otherwise the Store scene opens in MyCards mode.
	/// </summary>
	private void MyCardsButtonOnTap ( GameObject go ) {
		if( CanProceedToGame() == false ) {
			return;
		}
		int level = PlayerLevelManager.GetUnlockLevelForFirstCard();
		if( level > PlayerLevelManager.CurrentPlayerLevel.Level ) {
			Etcetera.ShowAlert("My Cards", "This feature unlocks at level " + level , "OK");
		} else {
			GameManager.StoreType = "MyCards";
			SceneManager.VIA_SCENE = "MainMenu";
			SceneManager.PushScene("Store", false);
			GameEvents.ViaScreen = "MyCards";
			GameEvents.LogEvent("Home-MyCards");
		}
	}

	/// <summary>
	/// Resetting CreateLeagueTries lets CheckLeague query the active league again after the player
	/// has visited Leagues.
	/// </summary>
	private void LeaguesButtonOnTop ( GameObject go ) {
		if( CanProceedToGame() == false ) {
			return;
		}
		GameManager.Instance.CreateLeagueTries = 0;
		GameEvents.LogEvent("Home-LeaguesTap");
		SceneManager.PushScene( "Leagues", false );
	}

    #region FriendsSection
    /// <summary>
    /// Reached from the close button, the back key and the bot path with a null sender. The friends
    /// panel is closed through its own handler before its root is deactivated, and the invite and
    /// online counts are recomputed afterwards.
    /// </summary>
    private void FriendCenterCloseButtonOnTap ( GameObject go ) {
		FriendsPopupShown = false;
		m_FBLoginEventParamVia = string.Empty;
        m_FriendsPanel.OnCloseButtonTap(null);
        m_FriendsCenter.SetActive(false);
        RefreshCounts();
    }

    /// <summary>
    /// The sender may be null, as Start calls this for a friends-section request. The friends panel
    /// is reactivated and repopulated, the game-invites screen is opened, and the request manager
    /// is refreshed when available. m_FBLoginEventParamVia is set so a Facebook login from here is
    /// logged with FriendCenter.
    /// </summary>
    private void FriendsButtonOnTap ( GameObject go ) {
		if( CanProceedToGame() == false ) {
			return;
		}
		GameEvents.LogEvent("Home-AddFriendsTap");
		m_FBLoginEventParamVia = "FriendCenter";
		m_FriendsCenter.SetActive(true);
        FriendsPopupShown = true;
        m_FriendsPanel.m_Target = gameObject;
        m_FriendsPanel.m_Deactivated = false;
        m_FriendsPanel.PopulateList();
        m_FriendsPanel.RefreshFriendsList();
        m_GameInvitesPopup.ShowGameInvitesScreen();
        if( null != GameManager.Instance &&  GameManager.Instance.RequestManagerInstance != null){
            GameManager.Instance.RequestManagerInstance.Refresh();
        }
    }
    #endregion

    #region OnPlayButtonClick
    /// <summary>
    /// At player level 0 the race selection is skipped: a random level is chosen, stored as
    /// Last_Played_Level, and started at once as race type "p". Any higher level pushes the
    /// RaceSelection scene instead.
    /// </summary>
    private void OnPlayClick( GameObject go ) {
        if ( PlayerLevelManager.CurrentPlayerLevel.Level == 0 ) {
            GameManager.Instance.m_RaceType = "p";
            int levelNumber = GameManager.Instance.GetRandomLevelToPlay();
            LocalStorage.Instance.SetInt("Last_Played_Level", levelNumber);
			GameManager.Instance.m_GameMode = GameMode.SinglePlayer;            
            GameManager.Instance.ChangeGameState(GameState.GamePlay);
            GameManager.Instance.ChangeLevel( levelNumber );
        } else {
            GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
            
            SceneManager.PushScene("RaceSelection", false);
            GameEvents.LogEvent("Home-Race");
        }        
    }
    #endregion

    #region Store
    /// <summary>
    /// Opens the Store scene, logging HomeBtn as the via screen.
    /// </summary>
    private void OnStoreClicked ( GameObject go ) {

		if( CanProceedToGame() == false ) {
			return;
		}
		SceneManager.PushScene("Store", false);
		GameEvents.ViaScreen = "HomeBtn";
		GameEvents.LogEvent("Home-Store");
    }
    #endregion

    #region SettingsSection
    private void OnSubmit ( string playerName ) {
    }

    /// <summary>
    /// Clears the Facebook via marker and closes settings; OnSubmit receives the name label's text.
    /// </summary>
    private void DoneClicked ( GameObject go ) {
		m_FBLoginEventParamVia = string.Empty;
        OnSubmit(m_PlayerName.text);
        HideSettingsPopup();
    }

    private void OnCollectionClicked ( bool isChecked ) {
        if ( isChecked == true ) {
            Settings.IsBackgroundMusicOn = true;
        } else {
            Settings.IsBackgroundMusicOn = false;
        }
    }

    private void OnRetainingClicked ( bool isChecked ) {
        if ( isChecked == true ) {
            GameManager.Instance.m_bRetainPower = true;            
        } else {
            GameManager.Instance.m_bRetainPower = false;
        }
    }

    private void OnPlayerLevelSubmit ( string level ) {
        if ( string.IsNullOrEmpty( level ) == false ) {
            GameManager.Instance.playerLevel = level;
        }        
    }

    /// <summary>
    /// The flag is set before the tutorial prefab is created, so the back key can close it through
    /// m_HelpScript.
    /// </summary>
    private void HelpButtonOnTap ( GameObject go ) {
        HelpPopupShown = true;
        GameEvents.ViaScreen = "HomeHelpBtn";
        GameEvents.LogEvent("Home-Tutorial");
        ShowGameTutorial();
    }

    #region GameInstructions
    
    /// <summary>
    /// Each call instantiates a fresh copy of Prefabs/GameHelpPrefab. The copy is parented under
    /// the menu and its local position and scale are reset, so it sits at the menu origin at unit
    /// scale whatever its world placement was. m_HelpScript always points at the newest copy.
    /// </summary>
    private void ShowGameTutorial () {
        GameObject tutorialPrefab = (GameObject)Resources.Load("Prefabs/GameHelpPrefab");
        GameObject tutorialInstance = (GameObject)Instantiate(tutorialPrefab, Vector3.zero, Quaternion.identity);
        tutorialInstance.transform.parent = gameObject.transform;
		tutorialInstance.transform.localPosition = Vector3.zero;
		tutorialInstance.transform.localScale = Vector3.one;
        m_HelpScript = tutorialInstance.GetComponent<HelpTutorialPopupScript>();
    }
    
    /// <summary>
    /// The tutorial state moves to Comic1Shown only from NewUser; other states are left alone. The
    /// init count is incremented before the LobbyTutorial scene replaces this one.
    /// </summary>
    private void StartGameTutorialRace () {
        if ( Tutorial.State == TutorialState.NewUser ) {
            Tutorial.State = TutorialState.Comic1Shown;
        }
		PlayerInteractionEvents.IncrementTutorialInitCount();
		SceneManager.ChangeScene("LobbyTutorial", false);        
    }

    /// <summary>
    /// Same sequence as a tutorial race, but on the level number passed in.
    /// </summary>
    private void StartSinglePlayerRace ( int levelNumber ) {
        GameManager.Instance.m_RaceType = "t";        
        GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
        GameManager.Instance.ChangeGameState(GameState.GamePlay);
        GameManager.Instance.ChangeLevel( levelNumber );
    }
    #endregion

    #endregion

    #region RequestManager Count

    /// <summary>
    /// The list argument is ignored; the count is read from the request manager. Example: 3 new
    /// requests show "3" on the invite badge and hide the online-friends section; 0 requests hide
    /// the badge and let ShowOnlineFriendsCount decide. The null check covers calls that arrive
    /// after the badge object has been destroyed.
    /// </summary>
    private void OnRequestsReceived ( System.Collections.Generic.List<Request> obj ) {
        if( null == m_InvitesCount ) {
            return;
        }
        int newRequestCount = GameManager.Instance.RequestManagerInstance.NewRequestCount;
        if( newRequestCount == 0) {            
            m_InvitesCountLabel.text = "0";
            m_InvitesCount.SetActive(false);
        } else {
            m_InvitesCountLabel.text = newRequestCount.ToString();
            m_InvitesCount.SetActive(true);
        }
		
        if( m_InvitesCount.activeInHierarchy  ) {
            m_OnlineFriendsSection.SetActive(false);
        } else {
            ShowOnlineFriendsCount();
        }
    }

    /// <summary>
    /// A friend's status change just recomputes both badges; the user name is not used.
    /// </summary>
    private void OnFriendsStatusUpdated ( string userName ) {
        OnRequestsReceived(null);
    }

    private void RefreshCounts () {
        OnRequestsReceived(null);
    }

    private void FriendsPopupOnClose () {
        RefreshCounts();
    }

    /// <summary>
    /// The invite badge and the online-friends section never show together. Example: 0 requests and
    /// 2 online friends show the section with "2". With 0 online friends both stay hidden, and
    /// without a session or friends list the section is hidden.
    /// </summary>
    private void ShowOnlineFriendsCount () {
        int requestCount = GameManager.Instance.RequestManagerInstance.NewRequestCount;
        if( (0 == requestCount) && NinjumpAPI.IsSessionValid && NinjumpAPI.Friends != null ) {        
            int count = NinjumpAPI.Friends.OnlineCount;
            m_OnlineFriendsCount.text = string.Format("{0}", count);
            m_OnlineFriendsSection.SetActive( count > 0 );            
        } else {
            m_OnlineFriendsSection.SetActive(false);
        }
        
        if( true == m_OnlineFriendsSection.activeInHierarchy  ) {
            m_InvitesCount.SetActive(false);
        } else if( requestCount > 0 ) {
            m_InvitesCountLabel.text = requestCount.ToString();
            m_InvitesCount.SetActive(true);
        }
    }
    #endregion

    #region Settings

    /// <summary>
    /// Only acts when settings are closed, so a second tap while open does nothing. Each opening
    /// re-reads the bot flag, player name, sound sprites, Google Play label and Facebook state, so
    /// settings always reflect changes made elsewhere.
    /// </summary>
    private void OnSettingsClicked ( GameObject go ) {
        if( m_SettingsGroup.activeInHierarchy == false ) {
            m_SettingsGroup.SetActive(true);
			SettingsPopupShown = true;
            m_BotCheckBox.isChecked = GameManager.Instance.PlayAsAI;
			TweenPosition tween = m_SettingsGroup.GetComponentInChildren<TweenPosition>();
            tween.PlayForward();
            m_PlayerName.text = PlayerProfile.PlayerName;
            m_SoundButton.GetComponentInChildren<UISprite>().spriteName = Settings.IsBackgroundMusicOn ? "Sound" : "Sound_Off";
            m_SoundFxButton.GetComponentInChildren<UISprite>().spriteName = Settings.IsSoundFxOn ? "SoundFX" : "SoundFX_Off" ; 			
            UpdateGameCenterButtonInSettings();			
            m_FacebookButton.IsLoggedIn = GameHubManager.Facebook.IsLoggedIn;			
            m_FacebookButton.IsEnabled = true;
			
			m_PrivacyPolicy.BroadcastMessage("PlayForward");
						
			Util.Log("[MainMenu] - GameHubManager.Facebook.IsLoggedIn: " + GameHubManager.Facebook.IsLoggedIn);
			Util.Log("[MainMenu] - FacebookSDK.Instance.IsLoggedIn: " + FacebookSDK.Instance.IsLoggedIn);
			m_Loader.gameObject.SetActive(false);
            Util.Log("[MainMenu] - SettingsIsAdDis: " + Settings.IsAdDisabled);
            m_RemoveAdsButton.SetActive(!Settings.IsAdDisabled);
            Util.Log("[MainMenu] - RemoveAds: " + m_RemoveAdsButton.activeInHierarchy);
            if ( m_RemoveAdsButton.activeInHierarchy == false ) {
                // Without the remove-ads button, the lower buttons are placed straight at their
                // tween's end position. This is the same spot a successful purchase tweens them
                // to.
                m_LowerButtons.transform.localPosition = m_LowerButtons.GetComponent<TweenPosition>().to;
            }
        }
    }

    /// <summary>
    /// The credits slide out first; HideCreditsScreen deactivates them after 0.7 s.
    /// </summary>
    private void CreditsCloseButtonOnTap ( GameObject go ) {
		TweenPosition tween = m_Credits.GetComponentInChildren<TweenPosition>();
		tween.PlayReverse();
		Invoke ( "HideCreditsScreen", 0.7f );
	}

	/// <summary>
	/// Cancels every pending credits timer, including a still-pending ShowCreditsScreen and the
	/// repeating scroll, so nothing reopens or keeps moving hidden credits.
	/// </summary>
	private void HideCreditsScreen () {
		CancelInvoke("ShowCreditsScreen");
		CancelInvoke("AnimateCharacter");
        CancelInvoke ("ScrollCredits");
		CreditsPopupShown = false;
		m_Credits.SetActive(false);
	}

	/// <summary>
	/// The flags switch at once, so the back key targets the credits during the 0.7 s while
	/// settings slide away.
	/// </summary>
	private void CreditsButtonOnTap ( GameObject go ) {
		TweenPosition tween = m_SettingsGroup.GetComponentInChildren<TweenPosition>();
		tween.PlayReverse();
		SettingsPopupShown = false;
		CreditsPopupShown = true;
        Invoke ( "ShowCreditsScreen", 0.7f );
		
	}
	
	/// <summary>
	/// Settings are deactivated only now, after their reverse tween has had 0.7 s to play. The
	/// scroll view is restored to its first-captured position and clip offset on every showing, and
	/// auto-scroll starts 2 s later.
	/// </summary>
	private void ShowCreditsScreen () {
		m_SettingsGroup.SetActive(false);
		m_Credits.SetActive(true);		
		TweenPosition tween = m_Credits.GetComponentInChildren<TweenPosition>();
		tween.PlayForward();
		Invoke ( "AnimateCharacter", 2.0f );

		if( m_InitialScrollPosition == Vector3.zero ) {
			m_InitialScrollPosition = m_CreditsScroll.transform.localPosition;
			m_InitialScrollOffset = m_CreditsScroll.GetComponent<UIPanel>().clipOffset;
		}

		m_CreditsScroll.transform.localPosition = m_InitialScrollPosition;
		m_CreditsScroll.GetComponent<UIPanel>().clipOffset = (Vector2)m_InitialScrollOffset;
		
	}
	
	private void AnimateCharacter () {
		// Starts moving the credits 0.1 s later and then every 0.01 s. In practice this is about
		// once per frame, at one unit per step.
		InvokeRepeating("ScrollCredits", 0.1f, 0.01f);
	}
	
	/// <summary>
	/// The position is checked before each step, so the step that crosses the limit and one more
	/// still run. Example: at y 3561.5 the step moves to 3562.5; the next call cancels the repeat
	/// but still moves to 3563.5.
	/// </summary>
	private void ScrollCredits () {
		if ( m_CreditsScroll.transform.localPosition.y >= 3562.0f ) {
			CancelInvoke("ScrollCredits");
		}
		m_CreditsScroll.MoveRelative( new Vector3(0, 1, 0) );
	}

	/// <summary>
	/// Success, Mismatch and the logged-out or failed states are judged from the argument. The
	/// Found and Unlinked branches read GameHubManager.GameCenter.State instead. Input is
	/// re-enabled first in every case.
	/// </summary>
	private void GameCenterLoginCallback ( GameHubState state ) {
		ToggleTouch(true);
		if( state == GameHubState.Success ) {
			Util.Log("[Settings] - GCLoginCallback - Success");
			m_GameCenterButton.SetActive(true);
			m_GameCenterButton.GetComponentInChildren<UILabel>().text = "Logout";
		}  else if( GameHubManager.GameCenter.State == GameHubState.Found ) {
			Util.Log("[Settings] - GCLoginCallback - Found");
			m_GameCenterButton.SetActive(true);
			m_GameCenterButton.GetComponentInChildren<UILabel>().text = "Logout";
			m_UserLoginPopup.ShowContinue(true);
		} else if( GameHubManager.GameCenter.State == GameHubState.Unlinked ) {

			Util.Log("[Settings] - GCLoginCallback - Unlinked");
			m_GameCenterButton.SetActive(true);
			m_GameCenterButton.GetComponentInChildren<UILabel>().text = "Logout";
            ShowLoading("Loading...");
            NinjumpAPI.UpdateGameCenterId( GameHubManager.GameCenter.Id, GameHubManager.GameCenter.Alias, delegate( bool status ) {
                HideLoading();
                if ( status == true ) {
                    GameHubManager.GameCenter.UpdateState( GameHubState.Success );                                    
                    HideSettingsPopup();
					m_UserLoginPopup.ShowAccountLinked(true);
                }
            } ); 
			
		} else if( state == GameHubState.Mismatch ) {
			Util.Log("[Settings] - GCLoginCallback - MisMatch");
			ShowMismatchPopupForGameCenter();			
		} else if( state == GameHubState.LoggedOut ) {
			Util.Log("[Settings] - GCLoginCallback - LoggedOut");
			m_GameCenterButton.SetActive(true);
			m_GameCenterButton.GetComponentInChildren<UILabel>().text = "Log in to Gamecenter";
		} else if( state == GameHubState.Failed ) {	
			Util.Log("[Settings] - GCLoginCallback - Failed");
			m_GameCenterButton.SetActive(true);
			m_GameCenterButton.GetComponentInChildren<UILabel>().text = "Log in to Gamecenter";
		} else if( state == GameHubState.Disabled ) {
			Util.Log("[Settings] - GCLoginCallback - Disabled");
			m_GameCenterButton.SetActive(true);
			m_GameCenterButton.GetComponentInChildren<UILabel>().text = "Log in to Gamecenter";
		} else if( state == GameHubState.LoginViewPresent ) {
			Util.Log("[Settings] - GCLoginCallback - LoginViewPresent");
			m_GameCenterButton.SetActive(true);
			m_GameCenterButton.GetComponentInChildren<UILabel>().text = "Log in to Gamecenter";
		}
	}
	
	/// <summary>
	/// When Google Play is logged out, the ignore flag is cleared and a login starts, with the
	/// result going through ProcessGameCenterLogin. A fully linked player sees the achievements
	/// view. A logged-in player in any other state is reprocessed at once.
	/// </summary>
	private void GameCenterButtonOnTap ( GameObject go ) {
		if ( CanProceedToGame() == false ) {
			return;
		}
		Util.Log("[MainMenu] *** GameCenterButtonOnTap " + GameHubManager.GooglePlay.ToString() );
		if( GameHubManager.GooglePlay.IsLoggedIn == false ) {
			GameHubManager.IgnoreGameCenter = false;
			GameHubManager.GooglePlay.Login( delegate(GameHubState state) {
				ProcessGameCenterLogin();
			} );
		} else if( GameHubManager.GooglePlay.IsLoggedIn == true && GameHubManager.GooglePlay.State == GameHubState.Success ) {
			GameHubManager.GooglePlay.ShowAchievementsView();
		} else if( GameHubManager.GooglePlay.IsLoggedIn == true ) {
			Util.Log("[MainMenu] *** GameCenterButtonOnTap ProcessGameCenterLogin");
			GameHubManager.IgnoreGameCenter = false;
			ProcessGameCenterLogin();
		}       
    }
	
	/// <summary>
	/// Reopens settings with a label chosen from whether the API player has an email: "Set
	/// Password" without one, "Logout" with one.
	/// </summary>
	private void OnSetPasswordClose () {
		m_SettingsGroup.SetActive(true);
		m_GameCenterButton.GetComponentInChildren<UILabel>().text = string.IsNullOrEmpty( NinjumpAPI.Player.Email ) ? "Set Password" : "Logout";
	}
	
	/// <summary>
	/// Confirming wipes local user data and restarts from the splash scene. Declining restores
	/// settings with the same email-based label as OnSetPasswordClose.
	/// </summary>
	private void OnLogoutConfirm ( bool status ) {
		if ( status == true ) {
			ResetUserData();
			SceneManager.PopScenesTill("MainMenu");
			Application.LoadLevel("SplashScene");
		} else {
			m_SettingsGroup.SetActive(true);
			m_GameCenterButton.GetComponentInChildren<UILabel>().text = string.IsNullOrEmpty( NinjumpAPI.Player.Email ) ? "Set Password" : "Logout";
		}
	}
	
	/// <summary>
	/// dont_show_store_badge is read before DeleteAllLocalData and written back afterwards, so the
	/// badge choice survives the wipe; has_shown_inapp is forced true. A paused time scale is
	/// restored, and the persistent NetManager object and any pending GameInvite attribute are
	/// removed.
	/// </summary>
	private void ResetUserData () {		
		bool isDontShowBadge = LocalStorage.Instance.GetBoolOrDefault("dont_show_store_badge");
		
		GameManager.Instance.m_bDeleteSaveData = true;
        GameManager.Instance.DeleteAllLocalData();
		LocalStorage.Instance.SetBool("has_shown_inapp", true );
		LocalStorage.Instance.SetBool("dont_show_store_badge", isDontShowBadge);
        m_SettingsGroup.SetActive(false);
        NinjumpAPI.Logout();
        m_CoinsHud.Clear();
        m_PlayerInfoWidget.Clear();
		
		if( Time.timeScale == 0 ) {
			Time.timeScale = GameManager.m_fDefaultTimeScale;
		}
		
        GameObject netManager = GameObject.Find("NetManager");
		if( netManager != null ) {
			Destroy(netManager);
		}

		if ( SceneManager.SceneAttributes.ContainsKey("GameInvite") ) {
			SceneManager.SceneAttributes.Remove("GameInvite");
		}        
	}

	/// <summary>
	/// Toggles the stored setting, then updates the sprite and starts or stops menu music to match
	/// the new value.
	/// </summary>
	private void SoundButtonClicked ( GameObject go ) {
		Settings.IsBackgroundMusicOn = !Settings.IsBackgroundMusicOn;
        m_SoundButton.GetComponentInChildren<UISprite>().spriteName = Settings.IsBackgroundMusicOn ? "Sound" : "Sound_Off";

        if ( Settings.IsBackgroundMusicOn ) {
            GameManager.Instance.StartMenuMusic();
        } else {
            GameManager.Instance.StopMenuMusic();
        }
	}
	
	/// <summary>
	/// Only the stored flag and the sprite change here; PlaySound reads the flag on each sound.
	/// </summary>
	private void SoundFXButtonClicked ( GameObject go ) {
		Settings.IsSoundFxOn = !Settings.IsSoundFxOn;
		m_SoundFxButton.GetComponentInChildren<UISprite>().spriteName = Settings.IsSoundFxOn ? "SoundFX" : "SoundFX_Off" ; 
	}	

	/// <summary>
	/// Opens a support request only when the device reports email as available; otherwise it shows
	/// an alert.
	/// </summary>
	private void EmailButtonClicked ( GameObject go ) {
		Util.Log("NOTE: Email only works on device");
		if ( Etcetera.IsEmailAvailable == true ) {
			Etcetera.SendSupportRequest();
		} else {
			Etcetera.ShowAlert("Email not configured", "You need to have Email configured on your device.", "OK");
		}
    }

    /// <summary>
    /// Asks for confirmation; OnConfirmResetClicked acts only on the positive answer.
    /// </summary>
    private void ResetClicked ( GameObject go ) {
        m_Popup.Show("Reset Progress", string.Empty, "Are you sure you want to reset all your progress?", "OK", "Cancel", OnConfirmResetClicked );
    }

    /// <summary>
    /// After factory defaults are restored, the name label and Facebook button are refreshed from
    /// the reset profile and the SDK.
    /// </summary>
    private void OnConfirmResetClicked ( bool status ) {
		if ( status == true ) {
			GameManager.RestoreToFactoryDefaults();
			m_PlayerName.text = PlayerProfile.PlayerName;
			m_FacebookButton.IsLoggedIn = FacebookSDK.Instance.IsLoggedIn;
		}
    }

    /// <summary>
    /// Does nothing when settings are already inactive. The flag clears immediately while
    /// deactivation waits 0.7 s, so the reverse tweens of the panel and privacy link can play
    /// first.
    /// </summary>
    private void HideSettingsPopup () {
		if( true == m_SettingsGroup.activeInHierarchy ) {
			m_PrivacyPolicy.BroadcastMessage("PlayReverse");
			m_SettingsGroup.GetComponentInChildren<TweenPosition>().PlayReverse();
			SettingsPopupShown = false;
			Invoke("MakeSettingsInvisible", 0.7f);
		}
    }   
	
	private void MakeSettingsInvisible () {
		m_SettingsGroup.SetActive(false);
	}
    #endregion    

    /// <summary>
    /// UIToggle.current is the toggle whose onChange fired, so the bot flag follows its new value.
    /// </summary>
    public void OnBotCheckBoxTap()
    {
        GameManager.Instance.PlayAsAI = UIToggle.current.value;
    }
    
    #region RemoveAds

    /// <summary>
    /// There are two paths. With a stored restore item, its product id and original JSON go
    /// straight to the server as the receipt, with no new store purchase. Otherwise, if products
    /// have been fetched, the store purchase flow runs and RemoveAdsCallback verifies the result.
    /// </summary>
    private void RemoveAdsButtonOnTap ( GameObject go ) {
        if( CanProceedToGame() == false ) {
            return;
        }

        if (null == PurchaseManager.Instance) return;
        StoreItem interstitialItem = Store.GetRemoveAdsItem();
		
        // Server success disables ads, hides the button and tweens the lower buttons up. Errors
        // and partial successes both show the same cancellation alert.
        if( null != Store.RemoveAdRestoreItem ) {
			ShowLoading("Connecting to Google Play...");
            NinjumpAPI.Purchase( interstitialItem.Id, Store.RemoveAdRestoreItem.productId, interstitialItem.CurrencyCode, interstitialItem.CurrentPrice, Store.RemoveAdRestoreItem.originalJson, false, null, delegate(string[] gameElementIds, string[] cards) {
				Util.Log("[MainMenu] onSuccess: " + gameElementIds);
				Settings.IsAdDisabled = true;
				HideLoading();
				m_RemoveAdsButton.SetActive(false);
				m_LowerButtons.GetComponent<TweenPosition>().PlayForward();
				GameEvents.LogEvent("SettingsRemoveAdsSuccess");
			}, delegate(string errMsg) {
				Util.Log("[MainMenu] onError: " + errMsg);
				HideLoading();
				Etcetera.m_IsShowingNativePopup = true;
				Etcetera.ShowAlert("Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", NativeAlertPopupCallback);
			}, delegate(string[] gameElementIds) {
				Util.Log("[MainMenu] onPartialSuccess: " + gameElementIds);
				HideLoading();
				Etcetera.m_IsShowingNativePopup = true;
				Etcetera.ShowAlert("Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", NativeAlertPopupCallback);
			} );
		} else {
			// With no products fetched yet, a fetch is requested and the player is asked to retry,
			// since a purchase cannot start without product data.
			if ( PurchaseManager.Instance.ProductFetchedCount <= 0 ) {
				Util.Log("[MainMenu] In app products have not been fetched yet. Calling RequestProductData()");
				HideLoading();
				PurchaseManager.Instance.RequestProductData();
				Etcetera.m_IsShowingNativePopup = true;
				Etcetera.ShowAlert("Purchase Cancelled", "Unable to complete purchase at this time. Please try again.", "OK", NativeAlertPopupCallback);
				return;
			}
			GameEvents.LogEvent("Settings-RemoveAds-Tap");
			ShowLoading("Connecting to Google Play...");
			// Marks an in-app purchase as running; RemoveAdsCallback clears it whatever the
			// outcome.
			GameManager.Instance.m_IsDoingInAppPurchase = true;
			PurchaseManager.Instance.PurchaseProduct( interstitialItem.ProductId, RemoveAdsCallback );
		}
    }

	/// <summary>
	/// A cancel only lowers the overlay. A failure or an empty receipt shows the cancellation alert
	/// and logs a failed purchase. Otherwise the receipt is verified by the server in usd at the
	/// item's default price.
	/// </summary>
	private void RemoveAdsCallback(PurchaseStatus purchaseStatus, string receipt) {
		Util.Log("[MainMenu] RemoveAdsCallback: " + purchaseStatus);
		GameManager.Instance.m_IsDoingInAppPurchase = false;
		
		if( purchaseStatus == PurchaseStatus.Cancelled ) {
			HideLoading();
			return;
		} else if( purchaseStatus == PurchaseStatus.Failure || string.IsNullOrEmpty(receipt) == true ) {
			HideLoading();
			Etcetera.m_IsShowingNativePopup = true;
			Etcetera.ShowAlert("Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", NativeAlertPopupCallback);
			StoreItem interstitialItem = Store.GetRemoveAdsItem();
			GameEvents.LogPurchaseFailed(interstitialItem.Id);
			return;
		}
		
		StoreItem item = Store.GetRemoveAdsItem();
		ShowLoading("Verifying Purchase...");
        NinjumpAPI.Purchase( item.Id, item.ProductId, "usd", item._DefaultPrice, receipt,false, null, delegate(string[] gameElementIds, string[] cards) {
			Util.Log("[MainMenu] onSuccess: " + gameElementIds);
			Settings.IsAdDisabled = true;
			HideLoading();
			m_RemoveAdsButton.SetActive(false);
			m_LowerButtons.GetComponent<TweenPosition>().PlayForward();
			GameEvents.LogEvent("SettingsRemoveAdsSuccess");

		}, delegate(string errMsg) {
			Util.Log("[MainMenu] onError: " + errMsg);
			HideLoading();
			Etcetera.m_IsShowingNativePopup = true;
			Etcetera.ShowAlert("Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", NativeAlertPopupCallback);
		}, delegate(string[] gameElementIds) {
			Util.Log("[MainMenu] onPartialSuccess: " + gameElementIds);
			HideLoading();
			Etcetera.m_IsShowingNativePopup = true;
			Etcetera.ShowAlert("Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", NativeAlertPopupCallback);
		});
    }

    #endregion
    
    #region RestorePurchases

    /// <summary>
    /// Uses the same stored restore item as RemoveAdsButtonOnTap and reports through
    /// RestorePurchaseCompleteCallback. Without a restore item, a "nothing to restore" alert
    /// appears.
    /// </summary>
    private void RestorePurchasesButtonOnTap ( GameObject go ) {
        if( CanProceedToGame() == false ) {
            return;
        }

        StoreItem interstitialItem = Store.GetRemoveAdsItem();                
        if ( null != Store.RemoveAdRestoreItem ) {
			ShowLoading("Connecting to Google Play...");
            NinjumpAPI.Purchase( interstitialItem.Id, Store.RemoveAdRestoreItem.productId, interstitialItem.CurrencyCode, interstitialItem.CurrentPrice, Store.RemoveAdRestoreItem.originalJson, false, null, delegate(string[] gameElementIds, string[] cards) {
				Util.Log("[MainMenu] RestorePurchasesButtonOnTap onSuccess: " + gameElementIds);
				Settings.IsAdDisabled = true;
				HideLoading();
				m_RemoveAdsButton.SetActive(false);
				m_LowerButtons.GetComponent<TweenPosition>().PlayForward();
				GameEvents.LogEvent("SettingsRemoveAdsSuccess");
				RestorePurchaseCompleteCallback( PurchaseStatus.Success );
			}, delegate(string errMsg) {
				Util.Log("[MainMenu] RestorePurchasesButtonOnTap onError: " + errMsg);
				HideLoading();
				RestorePurchaseCompleteCallback( PurchaseStatus.Failure );
			}, delegate(string[] gameElementIds) {
				Util.Log("[MainMenu] RestorePurchasesButtonOnTap onPartialSuccess: " + gameElementIds);
				HideLoading();
				RestorePurchaseCompleteCallback( PurchaseStatus.Failure );
			} );
		} else {
			Etcetera.m_IsShowingNativePopup = true;
			Etcetera.ShowAlert("Restore Purchases", "We could not find any purchases you have made that can be restored.", "OK", NativeAlertPopupCallback);
		}
		// Scheduled on both paths. Unless a completion callback cancels it first,
		// TimeoutRestorePurchase lowers the loading overlay after 30 s.
		Invoke( "TimeoutRestorePurchase", 30.0f );
    }

	private void TimeoutRestorePurchase() {
		CancelInvoke("TimeoutRestorePurchase");
		HideLoading();
	}
	
	/// <summary>
	/// Handles one restored store item: it cancels the timeout, then treats a cancel, a failure or
	/// an empty receipt like RemoveAdsCallback. Any other outcome sends the receipt for server
	/// verification of that product id.
	/// </summary>
	private void RestorePurchaseItemCallback(PurchaseStatus purchaseStatus, string receipt, string productID) {
		Util.Log("[MainMenu] RestorePurchaseItemCallback: " + purchaseStatus + " Product ID: " +productID);
		GameManager.Instance.m_IsDoingInAppPurchase = false;
		CancelInvoke("TimeoutRestorePurchase");
		
		if( purchaseStatus == PurchaseStatus.Cancelled ) {
			HideLoading();
			return;
		} else if( purchaseStatus == PurchaseStatus.Failure || string.IsNullOrEmpty(receipt) == true ) {
			HideLoading();
			Etcetera.m_IsShowingNativePopup = true;
			Etcetera.ShowAlert("Purchase Cancelled", "Restore purchase failed.", "OK", NativeAlertPopupCallback);
			GameEvents.LogPurchaseFailed(productID);
			return;
		}
		
		StoreItem item = Store.GetStoreItemByIdentifier(productID);		
		
		ShowLoading("Verifying Purchase...");
		NinjumpAPI.Purchase( item.Id, productID, "usd", item._DefaultPrice, receipt, false, null, delegate(string[] gameElementIds, string[] cards) {
			HideLoading();
			
			string removeAdsString = Store.GetRemoveAdsItem().ProductId;
			// Only the remove-ads product id, compared ignoring case, disables ads and reports
			// success. A verified restore of any other product just lowers the overlay.
			if( string.Compare(removeAdsString, productID, true) == 0 ) {
				Util.Log("[MainMenu] onSuccess: " + productID);
				Settings.IsAdDisabled = true;
				HideLoading();
				if( m_RemoveAdsButton.activeInHierarchy == true ) {
					m_RemoveAdsButton.SetActive(false);
					m_LowerButtons.GetComponent<TweenPosition>().PlayForward();
				}
				GameEvents.LogEvent("SettingsRemoveAdsSuccess");
				RestorePurchaseCompleteCallback( PurchaseStatus.Success );
			}
			
		}, delegate(string errMsg) {
			Util.Log("[MainMenu] onError: " + errMsg);
			HideLoading();
			RestorePurchaseCompleteCallback( PurchaseStatus.Failure );
		}, delegate(string[] gameElementIds) {
			Util.Log("[MainMenu] onPartialSuccess: " + productID);
			HideLoading();
			RestorePurchaseCompleteCallback( PurchaseStatus.Failure );
		});
	}
		
	/// <summary>
	/// Clears the timeout and overlay; a cancel ends silently. Success and failure each get a
	/// Restore Purchases alert.
	/// </summary>
	private void RestorePurchaseCompleteCallback ( PurchaseStatus status ) {
		CancelInvoke("TimeoutRestorePurchase");
		HideLoading();		
		if( status == PurchaseStatus.Cancelled ) {
			return;
		}

		string message = string.Empty;
		if( status == PurchaseStatus.Success ) {
			GameEvents.LogEvent("SettingsRestorePurchasesTap");
			message = "Restore purchase completed.";			
		} else {
			message = "Restore purchase failed.";
		}
		
		Etcetera.ShowAlert("Restore Purchases", message, "OK", NativeAlertPopupCallback);
		Etcetera.m_IsShowingNativePopup = true;
	}
	
	/// <summary>
	/// Clears the native-popup flag set before each alert.
	/// </summary>
	private void NativeAlertPopupCallback ( string pressedButton ) {
		Etcetera.m_IsShowingNativePopup = false;		
	}
    #endregion

    /// <summary>
    /// The privacy policy web view needs a session; without one the no-connection popup opens
    /// instead.
    /// </summary>
    private void PrivacyPolicyOnTap ( GameObject go ) {
		if( NinjumpAPI.IsSessionValid == false ) {
			ShowNoConnectionPopup();
		} else {
        	Etcetera.ShowWebView( Settings.PrivacyPolicyURL );
		}
    }
	
	#region Mismatch
	
	
	/// <summary>
	/// Mouse, touch and multitouch are switched together, so no input path stays open while
	/// disabled.
	/// </summary>
	private void ToggleTouch ( bool isEnabled ) {
		m_Camera.useMouse = isEnabled;
		m_Camera.useTouch = isEnabled;
		m_Camera.allowMultiTouch = isEnabled;
	}

	// called by NetworkManager
	private void ShowMismatchPopupForGameCenter () {
		Util.Log("[MainMenu] ShowMismatchPopupForGameCenter Ignore:"+GameHubManager.IgnoreGameCenter);
		// A player who declined a Google Play mismatch before has IgnoreGameCenter set and is not
		// asked again.
		if ( GameHubManager.IgnoreGameCenter == true ) {
			return;
		}

		if ( null != m_UserLoginPopup ) {
			m_UserLoginPopup.Close();
		}

		MismatchPopupShown = true;
		Util.Log("[MainMenu] ShowMismatchPopupForGameCenter Show");
		// YES adopts the username tied to the Google Play account: local data is wiped, that name
		// is stored, Facebook is logged out and the game restarts from the splash scene. NO clears
		// the mismatch, logs out of Google Play and sets IgnoreGameCenter so the question does not
		// return.
		m_MismatchPopup.GetComponent<MismatchPopupScript>().Show("GOOGLE PLAY ID IN USE", "gp_icon", "This googleplay ID is associated\nwith a different username.", new PlayerInfoWidgetData(GameHubManager.GooglePlay.AssociatedPlayer), "YES", "NO", delegate(bool status ) {									
			MismatchPopupShown = false;
			if( status == true ) {
				string mismatchName = PlayerProfile.MismatchName;
				
				ResetUserData();
				
				PlayerProfile.SetUserDetails(mismatchName);
				PlayerProfile.MismatchName = string.Empty;
				PlayerProfile.IsGameCenterMismatchAvailable = false;
				GameHubManager.Facebook.Logout();
				GameHubManager.GooglePlay.UpdateState(GameHubState.Success);
				SceneManager.PopScenesTill("MainMenu");
                Application.LoadLevel("SplashScene");
			} else {
				Util.Log("[MainMenu] ShowMismatchPopupForGC setting IgnoreGC and calling Logout");
				PlayerProfile.MismatchName = string.Empty;
				PlayerProfile.IsGameCenterMismatchAvailable = false;
				GameHubManager.GooglePlay.Logout();
				GameHubManager.IgnoreGameCenter = true;
				UpdateGameCenterButtonInSettings();
			}			
        });				
	}

	// called by NetworkManager
	private void ShowMismatchPopupForFacebook () {
		// The registration popup is closed first, so the mismatch popup is not stacked on it.
		if ( null != m_UserLoginPopup ) {
			m_UserLoginPopup.Close();
		}

		MismatchPopupShown = true;
		Util.Log("[MainMenu] Mismatch FB.State - " + GameHubManager.Facebook.State + " IsMismatch - " + PlayerProfile.IsFacebookMismatchAvailable);
		// Nothing is shown when Facebook is logged out or has no associated player name to
		// display.
		if( GameHubManager.Facebook.State == GameHubState.LoggedOut || GameHubManager.Facebook.AssociatedPlayer == null || string.IsNullOrEmpty(GameHubManager.Facebook.AssociatedPlayer.Name) == true ) {
			return;
		} 
		
		PlayerInfoWidgetData playerinfowidget = new PlayerInfoWidgetData( GameHubManager.Facebook.AssociatedPlayer );
		Util.Log("[MainMenu] playerinfowidget == null: " + (null == playerinfowidget));
		Util.Log("[MainMenu] mismatch == null: " + (null == m_MismatchPopup.GetComponent<MismatchPopupScript>()));

		// YES adopts the Facebook-linked username: data is wiped, Google Play is logged out and
		// ignored, its mismatch is cleared, and the game restarts from splash. NO clears the
		// Facebook mismatch and logs Facebook out, leaving the button ready to log in again.
		m_MismatchPopup.GetComponent<MismatchPopupScript>().Show("FACEBOOK ID IN USE", "fb_icon", "This facebook ID is associated\nwith a different username.", playerinfowidget, "YES", "NO", delegate(bool status ) {
			MismatchPopupShown = false;
			if( status == true ) {
				string mismatchName = PlayerProfile.MismatchName;
				ResetUserData();
				PlayerProfile.SetUserDetails(mismatchName);
				PlayerProfile.MismatchName = string.Empty;
				PlayerProfile.IsFacebookMismatchAvailable = false;
				GameHubManager.GooglePlay.Logout();
				
				GameHubManager.IgnoreGameCenter = true;
				PlayerProfile.IsGameCenterMismatchAvailable = false;
				UpdateGameCenterButtonInSettings();
				GameHubManager.Facebook.UpdateState(GameHubState.Success);
				
				SceneManager.PopScenesTill("MainMenu");
				Application.LoadLevel("SplashScene");
			} else {
				PlayerProfile.MismatchName = string.Empty;
				PlayerProfile.IsFacebookMismatchAvailable = false;
				GameHubManager.Facebook.Logout();
				m_FacebookButton.IsLoggedIn = false;
				m_FacebookButton.IsEnabled = true;
			}
        });
    }
    #endregion
    
    #region Registration

    /// <summary>
    /// Called after registration finishes. It marks the tutorial complete and shows the
    /// multiplayer-unlocked popup if the profile asks for it.
    /// </summary>
    private void OnRegistrationComplete () {		
		CheckContentUnlocked();
		RefreshScreen();		
		Tutorial.State = TutorialState.TutotrialComplete;
		Tutorial.IsComplete = true;

		if( PlayerProfile.ShowMultiplayerUnlocked == true ) {
			ShowMultiplayerUnlocked();
		}
	}
	
	/// <summary>
	/// Runs when Init completes for a user found through Google Play or Facebook. It closes any
	/// registration popup still open before refreshing unlocks and the screen.
	/// </summary>
	private void OnReturningUser () {
		Util.Log("[MainMenu] - OnReturningUser");
		if ( m_UserLoginPopup.gameObject.activeInHierarchy ) {
			Util.Log("[MainMenu] - OnReturningUser Closing UserRegistration popup");
			m_UserLoginPopup.Close();
		}
		CheckContentUnlocked();
		RefreshScreen();		
		Tutorial.State = TutorialState.TutotrialComplete;
		Tutorial.IsComplete = true;
	}
	
	#endregion
	
	#region MultiplayerUnlocked
	
	/// <summary>
	/// The profile flag is cleared as soon as the popup opens, so it is shown once even if
	/// dismissed with the back key.
	/// </summary>
	private void ShowMultiplayerUnlocked () {
		MultiplayerUnlockedPopupShown = true;
		PlayerProfile.ShowMultiplayerUnlocked = false;
		m_MultiplayerUnlockedPopup.SetActive(true);
		m_MultiplayerUnlockedName.text = string.Format("Hey {0}!", PlayerProfile.PlayerName );
		
		TweenScale tween = m_MultiplayerUnlockedPopup.GetComponentInChildren<TweenScale>();
		tween.PlayForward();
		GameEvents.LogEvent("MultiplayerUnlockedPopUp");
	}
	
	/// <summary>
	/// Takes the player straight into a multiplayer lobby with race type "q".
	/// </summary>
	private void MultiplayerUnlockedOkButtonOnTap ( GameObject go ) {
		MultiplayerUnlockedPopupShown = false;
		GameEvents.LogEvent("MultiplayerUnlockedRaceNow");
		GameManager.Instance.m_RaceType = "q";
		GameManager.Instance.m_GameMode = GameMode.Multiplayer;
		SceneManager.PushScene("Lobby", false);
	}
	
	
	#endregion
	
	#region FriendCardsUnlocked
	
	/// <summary>
	/// Adds every card whose unlock level is at or below the player's level and whose id is not
	/// already listed. Example: at level 5 with cards A at 3, B at 5 and C at 6, and [A] stored,
	/// the result is [A, B]. The IndexOf check keeps ids from being added twice.
	/// </summary>
	private void CheckContentUnlocked () {
		string[] cardsAlreadyUnlocked = PlayerProfile.CardsUnlocked;
		foreach( CardInfo card in CardManager.AllCards ) {
			if( card.UnlockLevel <= PlayerLevelManager.CurrentPlayerLevel.Level && Array.IndexOf( cardsAlreadyUnlocked, card.Id ) < 0 ) {
				Util.AddElementToArray<string>( ref cardsAlreadyUnlocked, card.Id );
			}
		}
		PlayerProfile.CardsUnlocked = cardsAlreadyUnlocked;
	}
	#endregion
	
	#region League Expiry

    /// <summary>
    /// Needs a valid session. Stops once CreateLeagueTries reaches 2; LeaguesButtonOnTop resets it
    /// to 0.
    /// </summary>
    private void CheckLeague () {
        if( NinjumpAPI.IsSessionValid == false ) {
            Util.Log("[MainMenu] CheckLeague : Discarding because session is in valid");
            return;
        }

		if( GameManager.Instance.CreateLeagueTries >= 2 ) {
			return;
		}
		NinjumpAPI.GetActiveLeague( CheckIfLeagueIsExpired );
    }

	/// <summary>
	/// The reply may arrive after leaving the menu, so it acts only while still in MainMenu in the
	/// Menu state. An expired league opens Leagues only when no update notes, mismatch or daily
	/// rewards popup is up and the session is still valid.
	/// </summary>
	private void CheckIfLeagueIsExpired( League league ) {
		if (SceneManager.CurrentScene != "MainMenu" || GameManager.Instance.m_GameState != GameState.Menu) {
            return;
        }

		if ( null != league && league.HasExpired == true && m_UpdateNotes.activeInHierarchy == false && MismatchPopupShown == false && DailyRewardsPopupShown == false && NinjumpAPI.IsSessionValid == true ) {
			Util.Log("[MainMenu] - Current League expired");
			SceneManager.PushScene("Leagues", false);
		}
	}
	#endregion

	/// <summary>
	/// Removes the handlers added in Start, AddEventListeners and InitMainMenu from the request
	/// manager, NinjumpAPI and the login hubs.
	/// </summary>
	private void OnDestroy () {
        GameManager.Instance.RequestManagerInstance.OnNewRequests -= OnRequestsReceived;
        NinjumpAPI.OnSessionReceived -= RefreshScreen;
        GameHubManager.GameCenter.OnLogin -= HandleGCOnLogin;
        GameHubManager.GooglePlay.OnLogin -= HandleGCOnLogin;
		GameHubManager.Facebook.OnLogin -= HandleFBOnLogin;

        NinjumpAPI.OnFriendsStatusUpdated -= OnFriendsStatusUpdated;
    }

    #region Facebook

    /// <summary>
    /// When the hub is logged in but the button is not, the Facebook account is linked to this
    /// user. When both are logged in, Facebook is logged out. Otherwise a login starts with input
    /// blocked, and FacebookOnLogin handles the result.
    /// </summary>
    public void FacebookButtonOnTap ( GameObject go ) {
        if ( CanProceedToGame() == false ) {
            return;
        }

        if( GameHubManager.Facebook.IsLoggedIn == true && m_FacebookButton.IsLoggedIn == false ) {
            ShowLoading("Loading...");
            // Success updates the button, hub state and coins HUD and opens the account-linked
            // popup. Failure shows the server's error, or a default message when it is empty. The
            // overlay is lowered in both cases.
            NinjumpAPI.UpdateFacebook( delegate(bool status, string error) {
                if( status == true ) {
                    m_FacebookButton.IsEnabled = true;
                    m_FacebookButton.IsLoggedIn = true;
                    GameHubManager.Facebook.UpdateState( GameHubState.Success );
                    HideSettingsPopup();
					m_UserLoginPopup.ShowAccountLinked(false);
					m_FBLoginEventParamVia = "Settings";
					RefreshCoinsHud();
                } else {
                    m_FacebookButton.IsEnabled = true;
                    string errorMessage = string.IsNullOrEmpty(error) ? "Failed to update Facebook details. Please try again." : error;
                    Etcetera.ShowAlert( "Facebook Login", errorMessage, "OK");  
                }
                HideLoading();
            } );            
        } else if ( GameHubManager.Facebook.IsLoggedIn == true && m_FacebookButton.IsLoggedIn == true ) {
			Util.Log("[MainMenu] - Logging out from Facebook");
            GameHubManager.Facebook.Logout(); 
            m_FacebookButton.IsLoggedIn = false;
            m_FacebookButton.IsEnabled = true;  
        } else {
			Util.Log("[MainMenu] - Logging into Facebook");
            m_Loader.gameObject.SetActive(true);
            m_FacebookButton.IsEnabled = false;
			CheckPandaIsBought();
            GameHubManager.Facebook.Login( FacebookOnLogin );
			m_FBLoginEventParamVia = "Settings";
            ToggleTouch( false );
        }
	}
	
	/// <summary>
	/// Caches the purchase state of character IGR-005. Callers run it just before a Facebook link
	/// or reward, so the popup variant matches the current store state.
	/// </summary>
	private void CheckPandaIsBought() {
		Character panda = CharacterManager.GetCharacterById("IGR-005");
		HasBoughtPanda = panda.IsPurchased;
	}
	
	/// <summary>
	/// Always hides the loader and restores input first, since the login may have blocked both.
	/// Success logs the connected event only when a via source was recorded. Found hands off to the
	/// registration popup's continue step, and Unlinked links the account on the server before
	/// showing the connected popup.
	/// </summary>
	public void FacebookOnLogin ( GameHubState state ) {
        Util.Log("[MainMenu] - FBLogin Callback state: " + state);
		Util.Log("[MainMenu] - GameHubManager.Facebook.IsLoggedIn: " + GameHubManager.Facebook.IsLoggedIn);
		Util.Log("[MainMenu] - FacebookSDK.Instance.IsLoggedIn: " + FacebookSDK.Instance.IsLoggedIn);
		m_Loader.gameObject.SetActive(false);		
		ToggleTouch(true);
        if( state == GameHubState.Success ) {            
            m_FacebookButton.IsEnabled = true;
            m_FacebookButton.IsLoggedIn = true;
			if( m_FBLoginEventParamVia != null && m_FBLoginEventParamVia != string.Empty ) {
				GameEvents.LogEvent( "Facebook-Connected-Successfully", new Dictionary<string, string>() {{"VIA", m_FBLoginEventParamVia}} );
			}
        }  else if( state == GameHubState.Found ) {
            m_FacebookButton.IsEnabled = true;
            m_FacebookButton.IsLoggedIn = true;
            m_UserLoginPopup.ShowContinue( false );
        } else if( state == GameHubState.Unlinked ) {
            ShowLoading("Loading...");
            NinjumpAPI.UpdateFacebook( delegate( bool status, string error ) {				
                if( status == true ) {					
                    m_FacebookButton.IsEnabled = true;
                    m_FacebookButton.IsLoggedIn = true;
                    GameHubManager.Facebook.UpdateState( GameHubState.Success );
                    HideSettingsPopup();
					m_UserLoginPopup.ShowAccountLinked(false);
                    ShowFBConnectedPopup();
                } else {
                    string errorMessage = string.IsNullOrEmpty(error) ? "Failed to update Facebook details. Please try again." : error;
                    Etcetera.ShowAlert( "Facebook Login", errorMessage, "OK");  
                }
                HideLoading();
            } );
        } else if( state == GameHubState.LoggedOut ) {
            m_FacebookButton.IsEnabled = true;
            m_FacebookButton.IsLoggedIn = false;
        } else if( state == GameHubState.Mismatch ) {
            m_FacebookButton.IsEnabled = true;
            m_FacebookButton.IsLoggedIn = false;
            ShowMismatchPopupForFacebook();
        } else if( state == GameHubState.Failed ) {
            m_FacebookButton.IsEnabled = true;
            m_FacebookButton.IsLoggedIn = false;
        }
    }
	
    /// <summary>
    /// The variant follows HasBoughtPanda as last cached. The coins HUD is refreshed before the
    /// popup opens.
    /// </summary>
    private void ShowFBConnectedPopup () {
        FBConnectedPopupShown = true;

		if(HasBoughtPanda == true){
			m_FBConnectedPopupWithoutPanda.SetActive(true);
			m_FBConnectedPopupWithPanda.SetActive(false);
		} else {
			m_FBConnectedPopupWithoutPanda.SetActive(false);
			m_FBConnectedPopupWithPanda.SetActive(true);
		}

		RefreshCoinsHud();
        m_FBConnectedPopup.SetActive(true);
    }
	
	/// <summary>
	/// Closes the popup and clears its flag; also reached from the back key with a null sender.
	/// </summary>
	private void FBConnectPopupOkButtonOnTap ( GameObject go ) {
		m_FBConnectedPopup.SetActive(false);
		FBConnectedPopupShown = false;
	}

	#endregion
	
	#region Session InValid
	
	/// <summary>
	/// Shows a single OK button. The popup's callback is empty; NoConnectionPopupShown is cleared
	/// in HideNoConnectionPopup.
	/// </summary>
	private void ShowNoConnectionPopup () {
		NoConnectionPopupShown = true;
        m_Popup.Show( "No Connection", "DisconnectedIcon", "Please check your internet connection and try again later.", "OK", string.Empty, SessionInValidPopupCallback );
	}
	
	private void HideNoConnectionPopup () {
		NoConnectionPopupShown = false;
		m_Popup.ClosePopup();
	}
	
	private void SessionInValidPopupCallback ( bool status ) {
		
	}	
	#endregion
    #region Purchase Loading

	/// <summary>
	/// A null or empty message falls back to "Verifying Purchase...".
	/// </summary>
	private void ShowLoading ( string message = null ) {
		if( string.IsNullOrEmpty(message) ) {
			message = "Verifying Purchase...";
		}
		PurchaseLoadingLabel.text = message;
		PurchaseLoading.SetActive(true);
	}
	
	/// <summary>
	/// The null check lets late callbacks call it after the overlay has been destroyed; repeated
	/// calls are harmless.
	/// </summary>
	private void HideLoading () {
		if ( null != PurchaseLoading ) {
			PurchaseLoading.SetActive(false);
		}		
	}
	#endregion

	/// <summary>
	/// Plays the clip on this object's AudioSource only while sound effects are on. Each call
	/// replaces the previous clip.
	/// </summary>
	public void PlaySound ( AudioClip clip ) {
		if( Settings.IsSoundFxOn == true && null != m_AudioSource ) {
			m_AudioSource.clip = clip;
			m_AudioSource.Play();
		}		
	}
}
