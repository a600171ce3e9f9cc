/*
 * Runs the leagues screen. On start it wires the buttons and tabs, shows the player's own
 * character and stats, then reuses or requests the active league and hands it to ShowLeague. A
 * league that is still running fills the scroll grid and starts the per-frame countdown in Update.
 * An expired league instead opens a popup with the player's rank and reward. Three tabs switch the
 * grid between the league's players and two remotely loaded PlayerStat lists, which are cached
 * after their first load. m_PlayersList keeps the spawned rows, so each refill can destroy the old
 * ones and each row click can reset the selection.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LeaguesScript : MonoBehaviour
{
    // Gameobjects
    public UITexture m_BackgroundTexture;
    public GameObject m_BackButton;
    public GameObject m_Character;

    public UILabel m_PlayerName;
    public UILabel m_Hits;
    public UILabel m_Wins;
    public UILabel m_Races;
    public UILabel m_Deaths;

    public GameObject m_LeagueItemPrefab;
    public GameObject m_LeaderboardFriendItemPrefab;
    public GameObject m_PlayersGrid;
    public UIScrollView m_PlayersScrollView;
    public UIPanel m_PlayersPanel;

    public UILabel m_TimeLeft;
    public GameObject m_Loading;

    // Join League
    public GameObject m_JoinLeaguePopup;
    public GameObject m_JoinLeagueContent;
    public GameObject m_LeagueResultContent;

    public GameObject m_JoinButton;
    public GameObject m_CloseButton;

    public UILabel m_Rank;
    public UILabel m_Rewards;
    public UISprite m_RewardsIcon;

    public UISprite m_MainTitleIcon;
    public UILabel m_MainTitle;

    public UILabel m_CurrentLeagueTitle;
    public UILabel m_NextLeagueTitle;

    public GameObject m_TimerContent;
    public GameObject m_Loader;

    public UISprite m_CurrentLeagueIcon;
    public UISprite m_NextLeagueIcon;


    /// <summary>
    /// Rows spawned by the last PopulatePlayers call, in rank order. ClearPlayers destroys them,
    /// and the selection helpers use list position as the row's rank.
    /// </summary>
    List<GameObject> m_PlayersList;

    /// <summary>
    /// League currently shown. Only ShowLeague sets it, and only when it receives a non-null
    /// league. The tab handlers, Update and GetLeaguePlayerByName all read it.
    /// </summary>
    League m_League;

    // Flags
    bool IsLeagueFetched;
    /// <summary>
    /// Together with IsLeagueFetched, gates the countdown in Update, which runs only while the
    /// league is fetched and not expired. It is set true when time runs out, so CheckLeague is
    /// called once per expiry and not on every frame. ShowLeague clears it again for a live league.
    /// </summary>
    bool IsLeagueExipred;
    bool IsFirstLeague;

    // Tabs
    public GameObject m_LeagueTab;
    public GameObject m_AllTimeTab;
    public GameObject m_FriendsTab;

    // Player stat
    public UISprite m_PlayerLevelSprite;
    public UISprite m_PlayerLevelProgress;
    public UILabel m_PlayerLevel;
    public UILabel m_Jades;
    public UILabel m_Coins;
    public UILabel m_Medals;
    public UILabel m_Trophies;

    public GameObject m_Header2;
    public GameObject m_Header3;
    public GameObject m_Header4;

    public GameObject m_StatsPanel;

    public UILabel m_WonStatus;
    public UILabel m_SubTitle;

    public AlertPopupScript m_Popup;
    public GameObject m_LoadingPanel;
    public UILabel m_LoadingPanelLabel;
    public UISprite m_GreyFrame;
    public ParticleSystem m_WinningParticle;


    public GameObject m_PSSPanel;
    public UILabel m_PSSName;
    public UILabel m_PSSTrophies;


    // Player Stat 
    public enum LeaderboardType
    {
        League,
        AllTime,
        Friends
    }

    /// <summary>
    /// Decides which list the grid shows. Each tab handler returns early when its tab is already
    /// current, and PopulatePlayers uses it to pick how each row is filled.
    /// </summary>
    LeaderboardType CurrentLeaderboardType;


    /// <summary>
    /// Cached results of the all-time and friends requests. Null means not yet requested. An empty
    /// list means the request returned nothing, so the tab is not requested again.
    /// </summary>
    List<PlayerStat> FriendsList;
    List<PlayerStat> AllTimeList;

    /// <summary>
    /// Records which not-found popup is open, so the device back button runs that popup's callback
    /// instead of leaving the scene.
    /// </summary>
    bool LeagueNotCreatedPopupShown;
    bool LeagueNotFoundPopupShown;

    void Awake()
    {
    }

    void Start()
    {
        // The loading panel stays up until ShowLeague hides it, whether the league comes from the
        // cache or from a request.
        ShowLoading("Loading...");
        // Initiate back button
        GameManager.SetBackButtonPressedCallback(BackButtonPressed);

        // Attach back button listener
        UIEventListener.Get(m_BackButton).onClick += OnBackButtonClicked;

        // Attach join button clicked
        UIEventListener.Get(m_JoinButton).onClick += OnJoinButtonClicked;

        // Attach close button clicked
        UIEventListener.Get(m_CloseButton).onClick += OnCloseButtonClicked;

        // Attach tabs
        UIEventListener.Get(m_LeagueTab).onClick += OnLeagueTabClicked;
        UIEventListener.Get(m_AllTimeTab).onClick += OnAllTimeTabClicked;
        UIEventListener.Get(m_FriendsTab).onClick += OnFriendsTabClicked;

        // League is the starting tab, so clicking the league tab does nothing until another tab
        // has been chosen.
        CurrentLeaderboardType = LeaderboardType.League;

        // Hide players panel and loading
        m_PlayersPanel.gameObject.SetActive(false);
        m_Loading.SetActive(true);

        // The tabs stay hidden until ShowLeague gets a non-null league, because the league tab
        // handler reads m_League.
        m_LeagueTab.SetActive(false);
        m_FriendsTab.SetActive(false);
        m_AllTimeTab.SetActive(false);

        // Hide time left
        m_TimeLeft.gameObject.SetActive(false);

        // Seeds the stat labels from the cached player stats when they exist. The character and
        // name set just below then replace what SetPlayerStats drew.
        if(NinjumpAPI.Player != null && NinjumpAPI.Player.PlayerStat != null)
        {
            SetPlayerStats(NinjumpAPI.Player.PlayerStat);
        }

        // Show Character
        ShowCharacterFor(PlayerProfile.CurrentCharacter.CharacterAtlas, PlayerProfile.CurrentCharacterColor);

        // Set Stats
        m_PlayerName.text = PlayerProfile.PlayerName;

        // Check if league is available
        // else popup
        Util.Log("[LeaguesScript] Calling Check League");
        // CheckLeague either answers at once from the held league or later through a request
        // callback. Both paths end in ShowLeague.
        CheckLeague();
    }

    /// <summary>
    /// Handles the device back button. While a not-found popup is pending, it runs the same
    /// callback as that popup's button, which clears the flag and then either leaves the scene or
    /// retries league creation.
    /// </summary>
    void BackButtonPressed()
    {
        if(LeagueNotFoundPopupShown) {
            LeagueNotFoundPopupCallback();
        } else if(LeagueNotCreatedPopupShown) {
            LeagueNotCreatedPopupCallback();
        } else {
            SceneManager.PopScene();
        }
    }


    /// <summary>
    /// Shifts the character and the stats panel left by a quarter of the background width plus 40.
    /// For a background 1280 wide, offsetX is 360, so the character moves to x = -360 and the stats
    /// panel to x = -285.
    /// </summary>
    void AdjustCharacterAndStats()
    {
        int backgroundWidth = m_BackgroundTexture.width;
        float offsetX = (backgroundWidth / 4) + 40;

        // Adjust character
        Vector3 charPos = m_Character.transform.localPosition;
        m_Character.transform.localPosition = new Vector3(offsetX * -1, charPos.y, charPos.z);

        // Adjust stats
        charPos = m_StatsPanel.transform.localPosition;
        m_StatsPanel.transform.localPosition = new Vector3((offsetX - 75) * -1, charPos.y, charPos.z);
    }


    /*
     * 
     * Start League section
     * 
     * */

    void CheckLeague()
    {
        // When the API holds no league, one is requested and ShowLeague receives the result, which
        // may be null. Otherwise the held league is shown at once.
        if(NinjumpAPI.League == null)
        {
            NinjumpAPI.GetActiveLeague(ShowLeague);
            return;
        }
        ShowLeague(NinjumpAPI.League);
    }


    void ShowLoading(string message)
    {
        m_LoadingPanel.SetActive(true);
        m_LoadingPanelLabel.text = message;
    }

    void HideLoading()
    {
        m_LoadingPanel.SetActive(false);
    }


    /// <summary>
    /// Fills the popup in one of two modes. With a league it shows the result content, titled from
    /// the league's type and next type. Without one it shows the join content, using Bronze for
    /// every title.
    /// </summary>
    void ShowJoinLeaguePopup()
    {
        if (m_League != null)
        {
            string leagueCategory = Util.ToTitleCase(m_League.Type.ToString());
            string nextLeagueCategory = Util.ToTitleCase(m_League.NextLeagueType.ToString());
            
            m_MainTitle.text = leagueCategory + " League";
            m_CurrentLeagueTitle.text = nextLeagueCategory + " League";
            m_NextLeagueTitle.text = leagueCategory + " League";
            
            m_MainTitleIcon.spriteName = leagueCategory;
            m_CurrentLeagueIcon.spriteName = leagueCategory.ToLower();
            m_NextLeagueIcon.spriteName = nextLeagueCategory.ToLower();
            
            m_LeagueResultContent.SetActive(true);
            m_JoinLeagueContent.SetActive(false);
        }
        else
        {
            
            string leagueCategory = Util.ToTitleCase(LeagueType.Bronze.ToString());
            
            m_MainTitle.text = leagueCategory + " League";
            m_CurrentLeagueTitle.text = leagueCategory + " League";
            m_NextLeagueTitle.text = leagueCategory + " League";
            
            m_MainTitleIcon.spriteName = LeagueType.Bronze.ToString().ToLower();
            
            m_LeagueResultContent.SetActive(false);
            m_JoinLeagueContent.SetActive(true);
        }
        // Uses the same title position and icon scale as ShowLeague and the league tab.
        Vector3 pos = m_MainTitle.transform.localPosition;
        m_MainTitle.transform.localPosition = new Vector3(-265f, pos.y, pos.z);        
        m_MainTitleIcon.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        
        
        m_JoinLeaguePopup.SetActive(true);
        m_Rewards.text = "Join to get 100 coins!";
        IsFirstLeague = true;
        // The popup scales in through its child TweenScale. OnCloseButtonClicked plays that tween
        // in reverse before deactivating the popup.
        m_JoinLeaguePopup.GetComponentInChildren<TweenScale>().PlayForward();
        }


    /// <summary>
    /// Starts league creation. It is also called with a null object from
    /// LeagueNotFoundPopupCallback. Hiding the join button stops repeat taps while the request
    /// runs. The try counter lives on GameManager, so it keeps counting across visits to this
    /// screen, and ShowLeague gives up once it reaches 2.
    /// </summary>
    void OnJoinButtonClicked(GameObject go)
    {
        m_JoinButton.SetActive(false);
        m_Loader.SetActive(true);

        // Create League
        GameManager.Instance.CreateLeagueTries++;
        Util.Log("[LeaguesScript] Creating League");
        PlayerProfile.ShowLeagueFirstRaceMessage = false;
        NinjumpAPI.CreateLeague(ShowLeague);
    }


    void OnCloseButtonClicked(GameObject go)
    {
        m_JoinLeaguePopup.GetComponentInChildren<TweenScale>().PlayReverse();
        // The 0.3 second delay lets the reverse tween play before the popup is deactivated. Invoke
        // finds HideJoinLeaguePopup by name, so renaming that method breaks the close.
        Invoke("HideJoinLeaguePopup", 0.3f);
    }

    void HideJoinLeaguePopup()
    {
        m_JoinLeaguePopup.SetActive(false);
    }


    void Update()
    {
        // Compute League expiration if started
        if (IsLeagueFetched && !IsLeagueExipred)
        {
            // TimeRemaining is read on every frame, so the label follows the clock without any
            // stored countdown state.
            TimeSpan remainingTime = m_League.TimeRemaining;

            // TotalHours is checked, so a league with more than a day left shows all its hours.
            // For example, 1 day 2h 5m shows "26h : 5m".
            if ( 1 <= remainingTime.TotalHours)
            {
                m_TimeLeft.text = string.Format("{0}h : {1}m", (int)remainingTime.TotalHours, remainingTime.Minutes);
            }
            else if( remainingTime.Minutes == 0 && remainingTime.Seconds == 0
                || (0 > remainingTime.Minutes || 0 > remainingTime.Seconds))
            {
                // Reached when less than an hour is left and either minutes and seconds are both
                // zero or one of them is negative, as a past deadline gives, for example -2m -5s.
                // The flag is set before CheckLeague so this branch does not run again on the next
                // frame.
                m_TimeLeft.text = "0m : 0s";
                IsLeagueExipred = true;

                // Refetch League
                CheckLeague();
            }
            else
            {
                // Seconds are not zero-padded: 12 minutes 7 seconds left shows "12m : 7s".
                m_TimeLeft.text = string.Format("{0}m : {1}s", remainingTime.Minutes, remainingTime.Seconds);
            }
        }
    }

    /// <summary>
    /// Runs once creation has failed twice. It shows a loading panel and leaves the scene through
    /// the back button handler.
    /// </summary>
    void LeagueNotCreatedPopupCallback()
    {
        LeagueNotCreatedPopupShown = false;
        ShowLoading("Loading...");
        OnBackButtonClicked(null);
    }

    /// <summary>
    /// Retries as if the join button were pressed, which raises the creation try counter.
    /// </summary>
    void LeagueNotFoundPopupCallback()
    {
        LeagueNotFoundPopupShown = false;
        ShowLoading("Loading...");
        OnJoinButtonClicked(null);
    }

    /// <summary>
    /// Receives the league from the cache, GetActiveLeague or CreateLeague. A null league opens one
    /// of two popups, depending on the creation try count. A non-null league shows the tabs and is
    /// stored. It then either fills the grid and starts the countdown, or, if expired, opens the
    /// rank and reward popup. In both cases the title, icons and next-league colour are set.
    /// </summary>
    void ShowLeague(League league)
    {
        Util.Log("[LeaguesScript] Show League");
        HideLoading();
        if(league == null) {
            Util.Log("[LeaguesScript] League null");
            // Below 2 tries, the popup's callback tries to create a league; from 2 on, it gives up
            // and leaves the scene. Starting from 0, a null fetch leads to a create that raises
            // the counter to 1. A null result then leads to another create at 2. A third null
            // result shows the give-up popup.
            if(GameManager.Instance.CreateLeagueTries >= 2) {
                LeagueNotCreatedPopupShown = true;
                ShowNativePopup("info", "League not found", "We were unable to find league. Please try again later.", "OK", null, (bool status) =>
                    { LeagueNotCreatedPopupCallback(); }
                );
            } else {
                LeagueNotFoundPopupShown = true;
                ShowNativePopup("info", "League not found", "League was not found. Trying to fetch again.", "OK", null, (bool status) =>
                    { LeagueNotFoundPopupCallback(); }
                );
            }
        } else {
            Util.Log("[LeaguesScript] League not null");
            // Any join popup still open is closed before the league is shown. The expired branch
            // below reopens it with the result content.
            if(m_JoinLeaguePopup.activeInHierarchy) {
                m_JoinLeaguePopup.SetActive(false);
            }
            
            m_LeagueTab.SetActive(true);
            m_FriendsTab.SetActive(true);
            m_AllTimeTab.SetActive(true);

            m_League = league;

            if (!m_League.HasExpired)
            {
                m_TimeLeft.gameObject.SetActive(true);

                // Starts the countdown in Update. Clearing the expired flag lets a refetched live
                // league count down again.
                IsLeagueFetched = true;
                IsLeagueExipred = false;

                // Populate Grid
                m_PlayersPanel.gameObject.SetActive(true);
                // On first show the current tab is League, so rows are filled as league rows.
                // PopulatePlayers hides the loading label only when there are players.
                PopulatePlayers<LeaguePlayer>(m_League.Players, m_LeagueItemPrefab);
            }
            else
            {
                // ownerRank holds the reward value, shown as "+N", and ownerLeage holds the rank,
                // shown after "#".
                int ownerRank = m_League.Owner.RewardValue;
                string rewardType = "jade";

                // Any reward type that contains "coin", in any case, shows the coin icon. Every
                // other type shows jade.
                if (m_League.Owner.RewardType.ToLower().Contains("coin"))
                {
                    rewardType = "coin";
                }

                int ownerLeage = m_League.OwnerRank;

                // For a late login the owner is placed last. The rank becomes the player count and
                // the reward comes from the last player in the list. With 12 players, the rank is
                // 12 and the reward is Players[11]'s.
                if (league.IsLateLogin)
                {
                    
                    ownerLeage = league.Players.Count;
                    ownerRank = league.Players[ownerLeage - 1].RewardValue;
                    rewardType = "jade";

                    if ((league.Players[ownerLeage - 1].RewardType).ToLower().Contains("coin"))
                    {
                        rewardType = "coin";
                    }
                }



                string rewardValueText = string.Format("+{0}", ownerRank);

                m_Rewards.text = rewardValueText;
                m_RewardsIcon.spriteName = rewardType;
                m_RewardsIcon.MakePixelPerfect();
                m_Rank.text = string.Format("You Ranked #{0}", ownerLeage);

                // Rank 3 or less shows the particle and the promotion text, 4 to 9 shows the top-3
                // hint, and 10 or more shows the demotion warning. These bands match the row
                // colours from GetBGForRow.
                if (ownerLeage <= 3)
                {
                    m_WinningParticle.gameObject.SetActive(true);
                    m_WinningParticle.renderer.sortingOrder = 10;
                    m_WonStatus.text = "You're promoted!!";
                }
                else if(3 < ownerLeage && ownerLeage <= 9)
                {
                    m_WinningParticle.gameObject.SetActive(false);
                    m_WonStatus.text = "Only top 3 ranks\nget promoted.";
                }
                else if(ownerLeage > 9)
                {
                    m_WinningParticle.gameObject.SetActive(false);
                    m_WonStatus.text = "Ranking below 9\nwill demote you.";
                }
                
                m_JoinLeagueContent.SetActive(false);
                m_LeagueResultContent.SetActive(true);
                
                m_JoinLeaguePopup.SetActive(true);
                m_JoinLeaguePopup.GetComponentInChildren<TweenScale>().PlayForward();
                
                GameEvents.LogEvent("JoinLeague-PopUp", false);
            }
            
            
            
            // League names are title-cased for labels and lower-cased for sprite names, so the
            // sprite names must match the lower-case league names.
            string leagueType = Util.ToTitleCase(m_League.Type.ToString());
            string nextLeagueType = Util.ToTitleCase(m_League.NextLeagueType.ToString());
            
            // League Rewards
            m_MainTitle.text = leagueType + " League";
            m_MainTitleIcon.spriteName = leagueType.ToLower();
            m_MainTitleIcon.MakePixelPerfect(); // Hotfix: Add MakePixelPerfect
            // The scale is set after MakePixelPerfect, so the icon ends at 0.3 of the size that
            // call gives it.
            m_MainTitleIcon.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            
            Vector3 pos = m_MainTitle.transform.localPosition;
            m_MainTitle.transform.localPosition = new Vector3(-265f, pos.y, pos.z);
            
            m_CurrentLeagueTitle.text = string.Format("{0} League", leagueType);
            m_NextLeagueTitle.text = string.Format("{0} League", nextLeagueType);
            
            // Only the six listed next-league names get a colour. Any other name keeps the label's
            // previous colour.
            switch(nextLeagueType.ToLower()) {
            case "bronze":
                m_NextLeagueTitle.color = Util.GetColorByCode("6B1A03");
                break;
            case "silver":
                m_NextLeagueTitle.color = Util.GetColorByCode("90A2A8");
                break;
            case "gold":
                m_NextLeagueTitle.color = Util.GetColorByCode("FDBE00");
                break;
            case "jade":
                m_NextLeagueTitle.color = Util.GetColorByCode("0D6B00");
                break;
            case "platinum":
                m_NextLeagueTitle.color = Util.GetColorByCode("702390");
                break;
            case "champions":
                m_NextLeagueTitle.color = Util.GetColorByCode("BF1E00");
                break;
            }
            
            m_CurrentLeagueIcon.spriteName = leagueType.ToLower();
            m_NextLeagueIcon.spriteName = nextLeagueType.ToLower();
        }
    }

    /// <summary>
    /// Returns all three tab sprites to their unselected depths before the caller raises the chosen
    /// tab to 4. The friends tab sits one level below the other two.
    /// </summary>
    void ResetTabImages()
    {
        UISprite leagueTabSprite = m_LeagueTab.GetComponentInChildren<UISprite>();
        leagueTabSprite.depth = 2;
        
        UISprite alltimeTabSprite = m_AllTimeTab.GetComponentInChildren<UISprite>();
        alltimeTabSprite.depth = 2;
        
        UISprite friendsTabSprite = m_FriendsTab.GetComponentInChildren<UISprite>();
        friendsTabSprite.depth = 1;
    }
    /*
     * End League section
     * 
     * */

    void OnLeagueTabClicked(GameObject go)
    {
        // Clicking the current tab does nothing, so the grid is not rebuilt.
        if(CurrentLeaderboardType == LeaderboardType.League)
        {
            return;
        }
        m_GreyFrame.color = Util.GetColorByCode("ff0000");
        CurrentLeaderboardType = LeaderboardType.League;
        m_TimerContent.SetActive(true);
        m_SubTitle.gameObject.SetActive(false);
        m_PSSPanel.SetActive(false);

        // Reads m_League, which ShowLeague sets before the tabs become visible.
        m_MainTitle.text = string.Format("{0} League", Util.ToTitleCase(m_League.Type));
        m_MainTitleIcon.spriteName = m_League.Type.ToLower();
        m_MainTitleIcon.MakePixelPerfect(); // Hotfix: Add MakePixelPerfect
        m_MainTitleIcon.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        
        Vector3 pos = m_MainTitle.transform.localPosition;
        m_MainTitle.transform.localPosition = new Vector3(-265f, pos.y, pos.z);

        // Destroys the previous tab's rows so rows built from another prefab are not mixed in.
        ClearScrollView();
        ResetTabImages();
        
        UISprite leagueTabSprite = m_LeagueTab.GetComponentInChildren<UISprite>();
        // Depth 4 lifts the chosen tab above the others, which ResetTabImages left at 1 and 2.
        leagueTabSprite.depth = 4;
        
        // Hide 4th header
        m_Header2.SetActive(true);
        m_Header3.SetActive(true);
        m_Header4.SetActive(false);

        // Show loading
        m_Loading.GetComponent<UILabel>().text = "Loading Players...";
        // If the league has no players, the loading label stays visible, because PopulatePlayers
        // then only changes its text.
        m_Loading.SetActive(true);

        // Populate Grid
        PopulatePlayers<LeaguePlayer>(m_League.Players, m_LeagueItemPrefab);
    }

    void OnAllTimeTabClicked(GameObject go)
    {
        if (CurrentLeaderboardType == LeaderboardType.AllTime)
        {
            return;
        }
        m_GreyFrame.color = Util.GetColorByCode("008749");
        CurrentLeaderboardType = LeaderboardType.AllTime;

        m_TimerContent.SetActive(false);
        m_SubTitle.gameObject.SetActive(false);
        m_PSSPanel.SetActive(true);
        m_PSSName.text = PlayerProfile.PlayerName;
        m_PSSTrophies.text = PlayerProfile.Trophies.ToString();
        
        m_MainTitle.text = "Leaderboard";
        m_MainTitleIcon.spriteName = "Trophy";
        m_MainTitleIcon.MakePixelPerfect(); // Hotfix: Add MakePixelPerfect
        
        Vector3 pos = m_MainTitle.transform.localPosition;
        m_MainTitle.transform.localPosition = new Vector3(-300f, pos.y, pos.z);

        ClearScrollView();
        ResetTabImages();
        
        UISprite alltimeTabSprite = m_AllTimeTab.GetComponentInChildren<UISprite>();
        alltimeTabSprite.depth = 4;
        
        // Hide 4th header
        m_Header2.SetActive(false);
        m_Header3.SetActive(false);
        m_Header4.SetActive(true);

        // Show loading
        m_Loading.GetComponent<UILabel>().text = "Loading Players...";
        m_Loading.SetActive(true);

        GameEvents.LogEvent("League-AllTime", false);

        // The leaderboard is requested once per visit to the screen, and later clicks reuse
        // AllTimeList. The tab colliders are off while the request runs, so the tab cannot change
        // before the callback fills the grid.
        if(AllTimeList == null)
        {
            ToggleTabs(false);
            NinjumpAPI.GetLeaderBoard((List<PlayerStat> players) => {
                // An empty or null result is cached as an empty list, so the tab shows the
                // no-players text without asking again.
                if(players != null && 0 < players.Count)
                {
                    m_Loading.SetActive(false);
                    PopulatePlayers<PlayerStat>(players, m_LeaderboardFriendItemPrefab);
                    AllTimeList = players;
                }
                else
                {
                    m_Loading.GetComponent<UILabel>().text = "No Players found...";
                    AllTimeList = new List<PlayerStat>();
                }
                ToggleTabs(true);
                });
        }
        else
        {
            m_Loading.SetActive(false);
            PopulatePlayers<PlayerStat>(AllTimeList, m_LeaderboardFriendItemPrefab);
        }

    }

    void OnFriendsTabClicked(GameObject go)
    {
        if (CurrentLeaderboardType == LeaderboardType.Friends)
        {
            return;
        }
        m_GreyFrame.color = Util.GetColorByCode("00abff");
        CurrentLeaderboardType = LeaderboardType.Friends;

        m_TimerContent.SetActive(false);

        m_SubTitle.text = "You vs Friends";
        m_SubTitle.gameObject.SetActive(true);
        m_PSSPanel.SetActive(false);

        m_MainTitle.text = "Friends";
        m_MainTitleIcon.spriteName = "friends_icon";
        m_MainTitleIcon.MakePixelPerfect(); // Hotfix: Add MakePixelPerfect
        
        Vector3 pos = m_MainTitle.transform.localPosition;
        m_MainTitle.transform.localPosition = new Vector3(-300f, pos.y, pos.z);

        ClearScrollView();
        ResetTabImages();
        
        UISprite friendsTabSprite = m_FriendsTab.GetComponentInChildren<UISprite>();
        friendsTabSprite.depth = 4;
        
        // Hide 4th header
        m_Header2.SetActive(false);
        m_Header3.SetActive(false);
        m_Header4.SetActive(true);

        // Show loading
        m_Loading.GetComponent<UILabel>().text = "Loading Players...";
        m_Loading.SetActive(true);

        GameEvents.LogEvent("League-Friends", false);

        // Same caching as the all-time tab: one request per visit, with the tabs locked until the
        // callback finishes.
        if (FriendsList == null)
        {
            ToggleTabs(false);
            NinjumpAPI.GetFriendsLeaderboard((List<PlayerStat> players) => {
                if (players != null && 0 < players.Count)
                {
                    m_Loading.SetActive(false);
                    PopulatePlayers<PlayerStat>(players, m_LeaderboardFriendItemPrefab);
                    FriendsList = players;
                }
                else
                {
                    m_Loading.GetComponent<UILabel>().text = "No Players found...";
                    FriendsList = new List<PlayerStat>();
                }
                ToggleTabs(true);
            });
        }
        else
        {
            m_Loading.SetActive(false);
            PopulatePlayers<PlayerStat>(FriendsList, m_LeaderboardFriendItemPrefab);
        }
    }

    /// <summary>
    /// Turns the tab colliders on or off, which enables or blocks clicks on all three tabs
    /// together.
    /// </summary>
    void ToggleTabs(bool isActive)
    {
        m_LeagueTab.GetComponent<BoxCollider>().enabled = isActive;
        m_AllTimeTab.GetComponent<BoxCollider>().enabled = isActive;
        m_FriendsTab.GetComponent<BoxCollider>().enabled = isActive;
    }

    void LoadLeaderboardByType()
    {
        switch(CurrentLeaderboardType)
        {
            case LeaderboardType.League:
                PopulatePlayers<LeaguePlayer>(m_League.Players, m_LeagueItemPrefab);
                break;
            case LeaderboardType.AllTime:
                PopulatePlayers<LeaguePlayer>(m_League.Players, m_LeaderboardFriendItemPrefab);
                break;
            case LeaderboardType.Friends:
                PopulatePlayers<LeaguePlayer>(m_League.Players, m_LeaderboardFriendItemPrefab);
                break;
        }
    }

    /// <summary>
    /// Unlike ClearPlayers, also starts a fresh list, so the later selection loops do not see
    /// destroyed rows.
    /// </summary>
    void ClearScrollView()
    {
        ClearPlayers();

        m_PlayersList = new List<GameObject>();
    }

    /// <summary>
    /// Each row is detached from the grid before Destroy, which only takes effect at the end of the
    /// frame, so the grid stops listing it as a child at once. An exception on one row is caught
    /// and the loop goes on. The list itself is left as it is.
    /// </summary>
    void ClearPlayers()
    {
        if(m_PlayersList == null)
        {
            return;
        }
        
        foreach(GameObject player in m_PlayersList)
        {
            try
            {
                player.transform.parent = null;
                Destroy(player);
            }
            catch {}
        }

    }

    /// <summary>
    /// Builds one row per player in enumeration order, with ranks starting at 1. Empty input is
    /// detected only for null, LeaguePlayerCollection and List&lt;PlayerStat&gt;. In those cases
    /// the loading label shows the no-players text and the old rows stay. Otherwise the old rows
    /// are destroyed, the view is reset to the top, and each row is filled according to the current
    /// tab.
    /// </summary>
    void PopulatePlayers<T>(IEnumerable<T> players, GameObject prefab) where T : BaseModel
    {
        bool hasPlayers = true;
        if(players == null)
        {
            hasPlayers = false;
        }
        else if(players is LeaguePlayerCollection && ((LeaguePlayerCollection) players).Count == 0)
        {
            hasPlayers = false;
        }
        else if(players is List<PlayerStat> && ((List<PlayerStat>) players).Count == 0)
        {
            hasPlayers = false;
        }

        if(!hasPlayers)
        {
            m_Loading.GetComponent<UILabel>().text = "No Players found...";
            return;
        }

        m_Loading.SetActive(false);

        ClearPlayers();

        m_PlayersList = new List<GameObject>();

        // Resets the grid's y and the panel's clip offset, so a new list starts scrolled to the
        // top.
        Vector3 gridPos = m_PlayersGrid.transform.localPosition;
        m_PlayersGrid.transform.localPosition = new Vector3(gridPos.x, 0, gridPos.z);
        m_PlayersPanel.clipOffset = new Vector2(0, 0);
        
        int index = 0;
        foreach(var player in players)
        {
            // Setting the parent keeps the row's world position, so its local position and scale
            // are reset to zero and one afterwards.
            GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            go.transform.parent = m_PlayersGrid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            UIEventListener.Get(go).onClick += OnPlayerSelect;

            switch(CurrentLeaderboardType)
            {
                case LeaderboardType.League:
                    // index + 1 turns the zero-based loop count into the shown rank, so the third
                    // player shows 3 and gets a Green band.
                    PopulateLeaguePlayer(player, go, index + 1);
                    break;
                case LeaderboardType.AllTime:
                case LeaderboardType.Friends:
                    PopulateFriendPlayer(player, go, index + 1);
                    break;
            }

            if (m_PlayersList != null)
            {
                m_PlayersList.Add(go);
            }

            // Reposition runs after every row, so the grid is laid out once per row.
            m_PlayersGrid.GetComponent<UIGrid>().Reposition();

            index++;
        }
        AlignPlayersDragpanel();
    }

    /// <summary>
    /// Fills a league row with its rank, a band from GetBGForRow, the name, medals, reward and
    /// shield icon. The owner's row is marked selected and feeds the stats panel. Input that is not
    /// a LeaguePlayer clears every row instead.
    /// </summary>
    void PopulateLeaguePlayer(BaseModel playerBase, GameObject go, int index)
    {
        if(playerBase is LeaguePlayer)
        {
            LeaguePlayer player = (LeaguePlayer)playerBase;

            LeagueItemPrefab prefab = go.GetComponent<LeagueItemPrefab>();
            prefab.m_Rank.text = index.ToString();
            prefab.m_BG.spriteName = GetBGForRow(index, player.IsOwner);
            prefab.m_PlayerName.text = Util.ToTitleCase(player.PlayerStat.Name);
            prefab.m_Medals.text = player.Medals.ToString();
            prefab.m_Rewards.text = player.RewardValue.ToString();
            // Here only the exact reward type "coins" shows the coin icon. The result popup in
            // ShowLeague instead matches "coin" anywhere, in any case.
            prefab.m_RewardIcon.spriteName = player.RewardType == "coins" ? "coin" : "jade";
            
            prefab.m_LeagueIcon.spriteName = player.PlayerStat.ShieldType.ToLower();
            
            if(player.IsOwner)
            {
                SetPlayerStats(player.PlayerStat);

                prefab.m_SelectedIcon.SetActive(true);
                prefab.m_YouIcon.gameObject.SetActive(true);
                
                prefab.m_PlayerName.color = Util.GetColorByCode("F3D9C1");
                prefab.m_PlayerName.effectStyle = UILabel.Effect.Outline;
                prefab.m_PlayerName.effectColor = Util.GetColorByCode("610000");
                prefab.m_PlayerName.effectDistance = new Vector2(1.5f, 1.5f);
            }
        }
        else
        {
            ClearPlayers();
        }
        
    }

    /// <summary>
    /// The current user is found by username, not by position, and that row gets the selected band,
    /// icon and name style. The PlayerStat is stored on the row so OnPlayerSelect can read it back
    /// without a lookup.
    /// </summary>
    void PopulateFriendPlayer(BaseModel playerBase, GameObject go, int index)
    {
        if(playerBase is PlayerStat)
        {
            PlayerStat player = (PlayerStat)playerBase;
            LeaderboardFriendItemPrefab prefab = go.GetComponent<LeaderboardFriendItemPrefab>();
            
            bool isUserSelected = player.Username == PlayerProfile.Username;
            
            prefab.Rank.text = index.ToString();
            prefab.BG.spriteName = isUserSelected? "Brown_Selected" : "Brown";
            prefab.Name.text = Util.ToTitleCase(player.Name);
            prefab.Trophies.text = player.Trophies.ToString();
            
            prefab.LeagueIcon.spriteName = player.ShieldType.ToLower();
            
            prefab.PlayerStats = player;
                        
            if(isUserSelected)
            {
                SetPlayerStats(player);
                
                prefab.m_SelectedIcon.SetActive(true);
                prefab.m_YouIcon.gameObject.SetActive(true);
                
                prefab.Name.color = Util.GetColorByCode("F3D9C1");
                prefab.Name.effectStyle = UILabel.Effect.Outline;
                prefab.Name.effectColor = Util.GetColorByCode("610000");
                prefab.Name.effectDistance = new Vector2(1.5f, 1.5f);
            }
        }
        else
        {
            ClearPlayers();
        }
    }

    /// <summary>
    /// Places the scroll view at y = -270 and sets the clip range's y 50 higher, at -220, so the
    /// clipped window moves with the view.
    /// </summary>
    void AlignPlayersDragpanel()
    {
        Vector3 pos = m_PlayersScrollView.gameObject.transform.localPosition;
        pos = new Vector3(pos.x, -270, pos.z);
        m_PlayersScrollView.gameObject.transform.localPosition = pos;

        var clipPos = m_PlayersPanel.clipRange;
        clipPos.y = pos.y + 50f;
        m_PlayersPanel.clipRange = clipPos;
    }

    /// <summary>
    /// League rows are matched back to players by their shown name, so two players with the same
    /// title-cased name resolve to the first one. On a match, every row's band and icon are reset.
    /// The clicked row then gets the selected variant of the band for its rank. Friend rows carry
    /// their PlayerStat directly.
    /// </summary>
    void OnPlayerSelect(GameObject go)
    {
        PlayerStat player = null;
        if(CurrentLeaderboardType == LeaderboardType.League)
        {
            LeagueItemPrefab prefab = go.GetComponent<LeagueItemPrefab>();

            // The league row is matched by its shown name, which is title-cased.
            // GetLeaguePlayerByName compares it with each player's title-cased display name.
            string playerName = prefab.m_PlayerName.text;

            LeaguePlayer leaguePlayer = GetLeaguePlayerByName(playerName);

            if(leaguePlayer != null)
            {
                SetBGForAllPlayers();
                ResetSelectedForAllPlayersInLeague();

                // The rank text is the 1-based index written by PopulateLeaguePlayer; for example,
                // "11" gives Red_Selected.
                int indexString = int.Parse(prefab.m_Rank.text);
                prefab.m_BG.spriteName = GetBGForRow(indexString, true);
                prefab.m_SelectedIcon.SetActive(true);
                player = leaguePlayer.PlayerStat;
            }
        }
        else 
        {
            ResetSelectedForAllPlayersInFriends();

            LeaderboardFriendItemPrefab prefab = go.GetComponent<LeaderboardFriendItemPrefab>();
            prefab.m_SelectedIcon.SetActive(true);
            player = prefab.PlayerStats;
        }

        if(player != null)
        {
            SetPlayerStats(player);
        }
    }

    /// <summary>
    /// Looks up the player's character and colour, using a fixed colour code when no colour matches
    /// the id. It then redraws the character, the stat labels, the head icon and the level bar.
    /// </summary>
    void SetPlayerStats(PlayerStat player)
    {
        var curChar = CharacterManager.GetCharacterById(player.CurrentCharacter);
        var charColor = curChar.GetCharacterColourById(player.CurrentCharacterColour);
        var colorValue = charColor == null ? "D60A0A" : charColor.ColorValue;
        ShowCharacterFor(curChar.CharacterAtlas, colorValue);
        
        m_PlayerName.text = player.Name;
        m_Hits.text = player.Hits.ToString();
        m_Wins.text = player.RacesWon.ToString();
        m_Races.text = player.RacesTotal.ToString();
        m_Deaths.text = player.Deaths.ToString();
        m_Trophies.text = player.Trophies.ToString();

        Util.SetHeadIcon(m_PlayerLevelSprite, curChar.GetHeadIconForColorValue(colorValue), 1);
        m_PlayerLevel.text = string.Format("{0}", player.Level);
        
        // LevelCompletionPercentage is used as a fraction of the 125-wide bar: 0.4 gives a width
        // of 50, and 1 gives the full 125.
        m_PlayerLevelProgress.width = Convert.ToInt32(125 * player.LevelCompletionPercentage);
            
    }

    /// <summary>
    /// Restores each row's unselected band by its position in m_PlayersList and hides every
    /// selected icon. This relies on the list being in rank order.
    /// </summary>
    void SetBGForAllPlayers()
    {
        int index = 1;
        foreach (GameObject go in m_PlayersList)
        {
            LeagueItemPrefab prefab = go.GetComponent<LeagueItemPrefab>();
            prefab.m_BG.spriteName = GetBGForRow(index, false);
            prefab.m_SelectedIcon.SetActive(false);
            index++;
        }
    }

    void ResetSelectedForAllPlayersInLeague()
    {
        foreach (GameObject go in m_PlayersList)
        {
            LeagueItemPrefab prefab = go.GetComponent<LeagueItemPrefab>();
            prefab.m_SelectedIcon.SetActive(false);
        }
    }

    void ResetSelectedForAllPlayersInFriends()
    {
        foreach (GameObject go in m_PlayersList)
        {
            LeaderboardFriendItemPrefab prefab = go.GetComponent<LeaderboardFriendItemPrefab>();
            prefab.m_SelectedIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Ranks 1 to 3 are Green, 4 to 9 Brown, and 10 and above Red. A selected row gets "_Selected"
    /// appended, so rank 2 selected gives Green_Selected.
    /// </summary>
    string GetBGForRow(int index, bool isSelected)
    {
        string bg = "Brown";

        if(index <= 3)
        {
            bg = "Green";
        }
        else if(index >= 10)
        {
            bg = "Red";
        }

        if(isSelected)
        {
            bg = string.Format("{0}_Selected", bg);
        }
        return bg;
    }
    
    /// <summary>
    /// Linear search that compares each player's title-cased name with the row's label text. It
    /// returns the first match, or null when none matches.
    /// </summary>
    LeaguePlayer GetLeaguePlayerByName(string playerName)
    {
        for (int n = 0; n < m_League.Players.Count; n++)
        {
            LeaguePlayer player = m_League.Players[n];

            if (Util.ToTitleCase(player.PlayerStat.Name) == playerName)
            {
                return player;
            }
        }
        return null;
    }

    /*
     * 
     * End Player grid sections
     * 
     * 
     * */
    void OnBackButtonClicked(GameObject go)
    {
        SceneManager.PopScene();
    }

    /// <summary>
    /// Resolves the character by name or atlas and puts its front-facing skeleton on m_Character.
    /// It tints the skeleton when a colour code is given, loops the Front animation and refreshes
    /// the head icon. If no skeleton data is found, it logs and leaves the current character as it
    /// was.
    /// </summary>
    void ShowCharacterFor(string characterAtlas, string characterColor)
    {
		Character character = CharacterManager.GetCharacterByNameOrAtlas(characterAtlas);
		SkeletonDataAsset skeletonData = AssetManager.Instance.GetSkeletonDataForFrontCharacter(character.CharacterAtlas);
		
		if (skeletonData == null)
		{
			Util.Log("[Leagues] Front Skeleton data not found for " + characterAtlas);
			return;
		}
		
		SkeletonAnimation skeletonAnim = m_Character.GetComponent<SkeletonAnimation>();
		skeletonAnim.skeletonDataAsset = skeletonData;
        // Reset rebuilds the skeleton from the newly assigned data. That is why the tint and the
        // animation are applied after it.
        skeletonAnim.Reset();
		
		// Attachments
		if (!string.IsNullOrEmpty(characterColor))
		{
			Color colorSet = Util.GetColorByCode(characterColor);
			character.SetCharacterColor(skeletonAnim.skeleton, colorSet);
		}
		
		
		skeletonAnim.state.SetAnimation(0, "Front", true);
		
        if(character != null) {
            Util.SetHeadIcon(m_PlayerLevelSprite, character.GetHeadIconForColorValue(characterColor), 1);
        }
	}

    /// <summary>
    /// Forwards to GameManager. The callback's bool is ignored by every caller in this class.
    /// </summary>
    void ShowNativePopup(string icon, string title, string message, string positiveButtonText, string negativeButtonText, Action<bool> callback)
    {
        GameManager.Instance.ShowNativePopup(icon, title, message, positiveButtonText, negativeButtonText, callback);
    }

} // End of LeaguesScript
