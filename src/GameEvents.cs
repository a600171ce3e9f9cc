/*
 * Collects gameplay and store analytics events and sends them to several analytics services. A
 * caller names an event and may pass some parameter values. The code then fills in every other
 * parameter that EventParameters lists for that event, reading live player, profile, league and
 * race state through GetParameterValue. The result goes out as one flat key:value string to
 * Flurry, Google Analytics and, when asked, Kochava, and as a dictionary with long parameter names
 * to Localytics. Event names holding a {0} placeholder are looked up by their unformatted text
 * before the value is inserted. Shared static state holds the last screen shown, per-session race
 * counters (reset by SessionStarted, reported by SessionEnded) and a locally stored marker that
 * carries a first jade purchase from LogInAppPurchase to the next LogInGameItemPurchaseSuccess.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Every field and method here is static, so the race counters, ViaScreen and the lookup tables are
/// shared by the whole app rather than held per instance, and any caller anywhere can log events
/// without setup beyond Initialize.
/// </summary>
public class GameEvents
{
    /// <summary>
    /// Per-session count of practice races. Both LogRaceInitEvent and LogRaceFinishEvent add to it
    /// for race type "p", SessionStarted zeroes it, and SessionEnded reports it inside the
    /// RacesPlayedInSession text.
    /// </summary>
    private static int practiceRaceCount;
    /// <summary>
    /// Per-session count of friend races. It is raised for race type "f" at both race start and
    /// race finish, and reported by SessionEnded as the friends(...) part of the session summary.
    /// </summary>
    private static int friendsRaceCount;
    /// <summary>
    /// Per-session count of quick races. It is raised for race type "q" at both start and finish,
    /// and reported by SessionEnded as the quick(...) part of the session summary.
    /// </summary>
    private static int quickRaceCount;

    /// <summary>
    /// App key handed to LocalyticsAndroid.startSession by Initialize. As a static readonly field
    /// it is fixed when the type is first used and cannot be changed at run time.
    /// </summary>
    public static readonly string LOCALYTICS_ID = "YOUR_LOCALYTICS_APP_KEY";
    /// <summary>
    /// Read from GameConfig once, when GameEvents is first touched, and passed to
    /// Flurry.startSession by Initialize.
    /// </summary>
    public static readonly string FLURRY_ID = GameConfig.FlurryId;

    // Represents the screen last shown on the app. 
    // Will be used by all events logged after the screen is shown till a new screen is shown
    public static string ViaScreen = string.Empty;

    /// <summary>
    /// Names of analytics events, passed as eventName to LogEvent and used as keys of
    /// EventParameters. The string values, not the constant names, are what the services receive
    /// and what EventParameters matches on, so changing a value changes the reported event and must
    /// be matched by its EventParameters entry.
    /// </summary>
    public class Events
    {
        /// <summary>
        /// Its only listed parameter is DeviceId. LogLocalyticsEvent compares event names against
        /// this same literal text and never tags it in Localytics, though it still reaches Flurry
        /// and Google Analytics.
        /// </summary>
        public const string AppFirstStart = "App-FirstStart";
        /// <summary>
        /// Logged by SessionEnded with the per-session race summary under RacesPlayedInSession. Its
        /// other listed parameters (races played, booster cards, username, level) are filled
        /// automatically at that moment.
        /// </summary>
        public const string AppGoesToBG = "App-GoesToBG";
        public const string FacebookConnectedSuccessful = "Facebook-Connected-Successfully";
        public const string FacebookPandaPopupShown = "FacebookPandaPopupShown";
        public const string FacebookPandaPopupConnectTap = "FacebookPandaPopupConnectTap";
        /// <summary>
        /// Logged by LogInGameItemPurchaseSuccess only when a first-purchase marker is found in
        /// local storage; its Type carries the description of the item just bought, such as
        /// "avatar_&lt;short name&gt;".
        /// </summary>
        public const string FirstPurchase = "FirstPurchase";
        /// <summary>
        /// Logged just before FirstPurchase from the same marker check. Its Type holds the stored
        /// marker text, for a jade purchase the formatted jade success name, and its For parameter
        /// holds the item description.
        /// </summary>
        public const string FirstMonetaryPurchase = "FirstMonetaryPurchase";
        public const string HourlyBonusCollect = "HourlyBonus-Collect";
        public const string HomeMyCards = "Home-MyCards";
        public const string HomeRace = "Home-Race";
        public const string HomeStore = "Home-Store";
        public const string HomeTutorial = "Home-Tutorial";
        public const string HomeHUDStore = "Home-HUDStore";
        public const string HomeRateUsTap = "Home-RateUsTap";
        public const string HomeAddFriendsTap = "Home-AddFriendsTap";
        public const string HomeLeaguesTap = "Home-LeaguesTap";
        public const string HomeDailyRewardTap = "Home-DailyRewardTap";
        public const string HomeWatchVideoTap = "Home-WatchVideoTap";
        public const string HomeWatchVideoShown = "Home-WatchVideoShown";
        /// <summary>
        /// Its listed parameters read the in-game human player and the human race stats. When there
        /// is no in-game player, position and power resolve to the "0" default.
        /// </summary>
        public const string InRacePause = "InRacePause";
        public const string InRacePauseHome = "InRacePauseHome";
        public const string InRacePauseResume = "InRacePauseResume";
        public const string JoinLeaguePopUp = "JoinLeague-PopUp";
        public const string JoinLeagueSuccess = "JoinLeague-Success";
        /// <summary>
        /// League and rank parameters for this and the other league events come from
        /// NinjumpAPI.League at logging time and read "0" when that object is null.
        /// </summary>
        public const string LeagueAllTime = "League-AllTime";
        public const string LeagueFriends = "League-Friends";
        public const string LeagueLost = "LeagueLost";
        public const string LeagueWon = "LeagueWon";
        public const string LeagueRetained = "LeagueRetained";
        public const string PodiumHome = "Podium-Home";
        public const string PodiumRaceAgain = "Podium-RaceAgain";
        public const string PodiumShop = "Podium-Shop";
        public const string PodiumCardPack = "Podium-CardPack";
        public const string PodiumCardPackBuy = "Podium-CardPack-Buy";
        public const string PodiumCardPackBuySuccess = "Podium-CardPack-Buy-Success";
        public const string PodiumProfileEdit = "Podium-ProfileEdit";
        public const string PodiumProfileEditConnect = "Podium-ProfileEditConnect";
        public const string PodiumProfileEditConnectSuccess = "Podium-ProfileEditConnect-Success";
        public const string PodiumRateUs = "Podium-RateUs";
        public const string PodiumAvatarStore = "Podium-AvatarStore";
        public const string PodiumSpecialOffersTap = "Podium-SpecialOffersTap";
        public const string PodiumAddFriendTap = "Podium-AddFriendTap";
        public const string PodiumSpecialOfferBtnShown = "Podium-SpecialOfferBtnShown";
        public const string PodiumVideoAdBtnShown = "Podium-VideoAdBtnShown";
        public const string PodiumVideoAdBtnTap = "Podium-VideoAdBtnTap";
        public const string RaceTypeAvatarStore = "RaceType-AvatarStore";
        public const string RaceTypeHUDStore = "RaceType-HUDStore";
        /// <summary>
        /// Generic race start event logged by LogRaceInitEvent after the mode-specific one, for
        /// every race type. It carries the full race type name, the human player count and the
        /// start slot.
        /// </summary>
        public const string RaceInit = "RaceInit";
        /// <summary>
        /// Chosen by LogRaceInitEvent for race type "f". Its list adds GameServerPing, so the
        /// Photon ping at the moment of logging is included.
        /// </summary>
        public const string RaceInitWithFriends = "RaceInit-WithFriends";
        /// <summary>
        /// Chosen by LogRaceInitEvent for race type "p". Unlike the friends and quick variants, its
        /// list has no GameServerPing.
        /// </summary>
        public const string RaceInitPractice = "RaceInit-Practice";
        /// <summary>
        /// Chosen by LogRaceInitEvent for race type "q". Its list includes GameServerPing like the
        /// friends variant.
        /// </summary>
        public const string RaceInitQuick = "RaceInit-QuickRace";
        public const string RaceLobby = "Race-Lobby";
        public const string RaceLobby3PackTap = "Race-Lobby-3PackTap";
        public const string RaceLobby3PackSuccess = "Race-Lobby-3PackSuccess";
        public const string RaceLobbyExit = "Race-Lobby-Exit";
        public const string RaceLobbyGo = "Race-Lobby-Go";
        public const string RaceLobbyHUDStore = "Race-Lobby-HUDStore";
        public const string SettingsRemoveAds = "Settings-RemoveAds-Tap";
        public const string SettingsRestorePurchases = "Settings-RestorePurchases-Tap";
        public const string SettingsRemoveAdsSuccess = "SettingsRemoveAdsSuccess";
        public const string SettingsRestorePurchasesSuccess = "SettingsRestorePurchasesTap";
        /// <summary>
        /// Its only listed parameter is VIA, so it reports the screen last stored in ViaScreen, or
        /// "NA" when that is empty.
        /// </summary>
        public const string StoreShown = "StoreShown";
        public const string StoreAvatar = "Store-Avatar";
        public const string StoreAvatarCharTap = "Store-AvatarCharTap";
        public const string StoreAvatarColorSuccess = "Store-AvatarColorSuccess";
        public const string StoreAvatarColorTap = "Store-AvatarColorTap";
        public const string StoreAvatarEquipped = "Store-AvatarEquipped";
        public const string StoreAvatarSuccess = "Store-AvatarSuccess";
        public const string StoreCards = "Store-Cards";
        /// <summary>
        /// Format string. The pack's element value is inserted, so a value of 3 yields
        /// "Store-Cards-3PackSuccess". EventParameters is keyed by this unformatted text, so only
        /// the formatting LogEvent overloads find its parameter list.
        /// </summary>
        public const string StoreCardsPackSuccessFormat = "Store-Cards-{0}PackSuccess";
        public const string StoreCoins = "Store-Coins";
        /// <summary>
        /// Format string for coin purchases. An element value of 500 yields
        /// "Store-Coins500-Success"; its parameters are found only through the unformatted key.
        /// </summary>
        public const string StoreCoinsSuccessFormat = "Store-Coins{0}-Success";
        public const string StoreJade = "Store-Jade";
        /// <summary>
        /// Format string for jade purchases. A value of 100 yields "Store-Jade100-Success". The
        /// same formatted text is what LogInAppPurchase stores as the first-purchase marker.
        /// </summary>
        public const string StoreJadeSuccessFormat = "Store-Jade{0}-Success";
        public const string StoreSpecialOfferSeen = "Store-SpecialOfferSeen";
        public const string StoreSpecialOfferTap = "Store-SpecialOfferTap";
        /// <summary>
        /// Logged by both purchase paths for offers. LogInGameItemPurchaseSuccess adds the offer's
        /// cost when the offer is found in NinjumpAPI.Offers; LogInAppPurchase sends only the offer
        /// id.
        /// </summary>
        public const string StoreSpecialOfferSuccess = "Store-SpecialOfferSuccess";
        public const string StoreTaunts = "Store-Taunts";
        public const string StoreTauntsSuccess = "Store-Taunts-Success";
        public const string StoreTauntsTap = "Store-Taunts-Tap";
        /// <summary>
        /// Logged by LogPurchaseFailed. Its Type parameter describes the item that failed, in one
        /// form for offers and another for game elements.
        /// </summary>
        public const string StorePurchaseFailed = "Store-Purchase-Failed";
        /// <summary>
        /// Format string taking a level number, so level 7 gives "PlayerLevel7". Its parameter list
        /// is keyed by the unformatted text, which is why the Kochava format path fills parameters
        /// before formatting.
        /// </summary>
        public const string PlayerLevelFormat = "PlayerLevel{0}";
        public const string PlayerLevelledUp = "PlayerLevelledUp";
        public const string TutorialControlsPopUp = "Tutorial-Controls-PopUp";
        public const string TutorialControlsPopUpClose = "Tutorial-Controls-PopUp-Close";
        public const string TutorialControlsPopUpNext = "Tutorial-Controls-PopUp-Next";
        public const string TutorialPowersPopUp = "Tutorial-Powers-PopUp";
        public const string TutorialPowersPopUpClose = "Tutorial-Powers-PopUp-Close";
        public const string TutorialPowersPopUpNext = "Tutorial-Powers-PopUp-Next";
        /// <summary>
        /// The tutorial events all share the same five listed parameters. Times has no live source,
        /// so it reads "0" unless the caller passes it.
        /// </summary>
        public const string TutorialInit = "Tutorial-Init";
        public const string TutorialPaused = "Tutorial-Paused";
        public const string TutorialPauseRetry = "Tutorial-Pause-Retry";
        public const string TutorialPauseQuit = "Tutorial-Pause-Quit";
        public const string TutorialPauseResume = "Tutorial-Pause-Resume";
        public const string TutorialCompleted = "Tutorial-Completed";
        public const string MultiplayerUnlockedPopUp = "MultiplayerUnlockedPopUp";
        public const string MultiplayerUnlockedRaceNow = "MultiplayerUnlockedRaceNow";
        /// <summary>
        /// The welcome screen events have empty parameter arrays, so only values the caller passes
        /// are sent with them.
        /// </summary>
        public const string WelcomeScreenShown = "WelcomeScreen-Shown";
        public const string WelcomeScreenExistingUserTap = "WelcomeScreen-ExistingUserTap";
        public const string WelcomeScreenExistingUserBackTap = "WelcomeScreen-ExistingUser-BackTap";
        public const string WelcomeScreenExistingUserLoginTap = "WelcomeScreen-ExistingUser-LoginTap";
        public const string WelcomeScreenExistingUserFacebookTap = "WelcomeScreen-ExistingUser-FBTap";
        public const string WelcomeScreenExistingUserGameCenterTap = "WelcomeScreen-ExistingUser-GCTap";
        public const string WelcomeScreenExistingUserLoginPopup = "WelcomeScreen-ExistingUser-LoginPopup";
        public const string WelcomeScreenNewUserTap = "WelcomeScreen-NewUserTap";
        public const string RegisterScreenShown = "Register-ScreenShown";
        public const string RegisterDoneTap = "Register-DoneTap";
        public const string RegisterNameConfirmPopupShown = "RegisterNameConfirmPopupShown";
        public const string RegisterNamePopupOK = "RegisterNamePopupOK";
        public const string RegisterNamePopupCancel = "RegisterNamePopupCancel";
        public const string RegisterGetUnameTap = "Register-GetUnameTap";
        public const string RegisterRegisterTap = "Register-RegisterTap";
        public const string RegisterSuccessfullyRegistered = "Register-Successful";
        /// <summary>
        /// The insufficient currency events list Type, VIA, Cost and level. Type and Cost have no
        /// live source and read "0" unless the caller supplies them.
        /// </summary>
        public const string InsufficientCoinsPopupShown = "Insufficient-CoinsPopup-Shown";
        public const string InsufficientCoinsPopupOkTapped = "Insufficient-CoinsPopup-Ok-Tapped";
        public const string InsufficientCoinsPopupCloseTapped = "Insufficient-CoinsPopup-Cancel-Tapped";
        public const string InsufficientJadePopupShown = "Insufficient-JadePopup-Shown";
        public const string InsufficientJadePopupOkTapped = "Insufficient-JadePopup-Ok-Tapped";
        public const string InsufficientJadePopupCancelTapped = "Insufficient-JadePopup-Cancel-Tapped";
        /// <summary>
        /// Listed with an empty parameter array, so nothing is filled in automatically.
        /// </summary>
        public const string NewStuffPopupShown = "NewStuff-PopupShown";
        public const string FirstTimeScreenShown = "FirstTime-ScreenShown";
        public const string FirstTimeStartRaceTap = "FirstTime-StartRaceTap";
        public const string FirstTimeStartTrainingTap = "FirstTime-StartTrainingTap";
        public const string FirstTimeStartTrainingLobbyBack = "FirstTime-StartTraining-LobbyBack";
        public const string TutorialRaceOnlineTap = "Tutorial-RaceOnlineTap";
        public const string RateUsFbTap = "RateUs-FbTap";
        public const string RateUsTwitterTap = "RateUs-TwitterTap";
        public const string RateUsSMSTap = "RateUs-SMSTap";
        public const string RateUsEmailTap = "RateUs-EmailTap";
        public const string RateUsLoveGameTap = "RateUs-LoveGameTap";
        public const string RateUsCloseTap = "RateUs-CloseTap";
        /// <summary>
        /// The friend race lobby events list RoomId and the friend invite and join counters. Those
        /// have no live source and read "0" unless the caller supplies them.
        /// </summary>
        public const string FriendRaceLobbyShown = "FriendRace-LobbyShown";
        public const string FriendRaceHostLeft = "FriendRace-HostLeft";
        public const string FriendRaceLobbyBackTap = "FriendRace-LobbyBackTap";
        public const string FriendRaceLobbyRaceTap = "FriendRace-LobbyRaceTap";

        public const string LobbyTauntGreet = "Lobby-TauntGreet";
        public const string LobbyTauntFarewell = "Lobby-TauntFarewellt";
        public const string LobbyTauntBrag = "Lobby-TauntBrag";
        public const string LobbyTauntInsult = "Lobby-TauntInsult";

        public const string PodiumTauntGreet = "Podium-TauntGreet";
        public const string PodiumTauntFarewell = "Podium-TauntFarewellt";
        public const string PodiumTauntBrag = "Podium-TauntBrag";
        public const string PodiumTauntInsult = "Podium-TauntInsult";
        public const string PodiumLeagueMore = "Podium-LeagueMore";

        public const string RaceTypePracticeTap = "RaceType-PracticeTap";
        public const string RaceTypeQuickTap = "RaceType-QuickTap";
        public const string RaceTypeFriendsTap = "RaceType-FriendsTap";

        /// <summary>
        /// Generic finish event logged by LogRaceFinishEvent after the mode-specific one. It
        /// carries the full race type name, the human player count and the finishing position.
        /// </summary>
        public const string RaceFinish = "RaceFinish";
        /// <summary>
        /// Chosen by LogRaceFinishEvent for race type "f". It receives the raw one-letter type, not
        /// the full name.
        /// </summary>
        public const string RaceFinishFriends = "RaceFinish-Friends";
        /// <summary>
        /// Chosen by LogRaceFinishEvent for race type "q". Its list includes the ping and the
        /// result mismatch flag.
        /// </summary>
        public const string RaceFinishQuick = "RaceFinish-Quick";
        /// <summary>
        /// Chosen by LogRaceFinishEvent for race type "p". Its list has no ping or mismatch flag.
        /// </summary>
        public const string RaceFinishPractice = "RaceFinish-Practice";

        /// <summary>
        /// The daily reward events report the streak from the daily rewards' LastClaimedDay and the
        /// current reward's SmallIcon text, each with its own fallback when the data is missing.
        /// </summary>
        public const string DailyRewardCollectTap = "DailyReward-CollectTap";
        public const string DailyRewardsD20Tap = "DailyRewards-D20Tap";
        public const string DailyRewardsD20Claimed = "DailyRewards-D20Claimed";
        public const string DailyRewardsD20Purchased = "DailyRewards-D20Purchased";
        public const string DailyRewardDoneTap = "DailyReward-DoneTap";

        public const string RateUsPopupShown = "RateUsPopupShown";
        public const string RateUsPopupRateBtnTap = "RateUsPopup-RateBtnTap";

        public const string CardsPurchaseSuccess = "CardsPurchaseSuccess";
        public const string AvatarPurchaseSuccess = "AvatarPurchaseSuccess";
        public const string CardsDollarPurchaseSuccess = "CardsDollarPurchaseSuccess";
        public const string TauntsPurchaseSuccess = "TauntsPurchaseSuccess";
        public const string OffersPurchaseSucces = "OffersPurchaseSucces";
    }

    /// <summary>
    /// Short parameter keys that appear in every event dictionary, most paired with a longer
    /// FullName constant. The short form goes into the flat string sent to Flurry, Google Analytics
    /// and Kochava, while LogLocalyticsEvent swaps in the long form through ParametersFullForms.
    /// </summary>
    public class Parameters
    {
        /// <summary>
        /// When filled automatically, its value comes from
        /// PlayerProfile.GetCardShortNamesWithCountsAsFormattedString at logging time.
        /// </summary>
        public const string BoosterCards = "BC";

        public const string BoosterCardsFullName = "Booster-Cards";

        /// <summary>
        /// Filled from PlayerProfile.Coins when the caller does not pass it.
        /// </summary>
        public const string CoinsCount = "CC";

        public const string CoinsCountFullName = "Coin-Count";

        /// <summary>
        /// Filled from PlayerProfile.TotalCardsOwnedCount, a single number, while BC holds the
        /// formatted card string.
        /// </summary>
        public const string CardCount = "BCC";

        public const string CardCountFullName = "Card-Count";

        /// <summary>
        /// Filled from PlayerInteractionEvents.CoinsSpent. LogInGameItemPurchaseSuccess raises that
        /// total before logging a coin-priced item, so the event already includes the new spend.
        /// </summary>
        public const string CoinsSpent = "CS";

        public const string CoinsSpentFullName = "Coins-Spent";

        /// <summary>
        /// Filled from Util.DeviceId. It is the only automatic parameter of AppFirstStart.
        /// </summary>
        public const string DeviceId = "DI";

        public const string DeviceIdFullName = "Device-Id";

        /// <summary>
        /// Filled from PlayerProfile.DaysSinceInstall. It is the parameter most events list,
        /// including the FirstTime screen events where it is the only one.
        /// </summary>
        public const string DaysSinceInstalled = "DS";

        public const string DaysSinceInstalledFullName = "Days-Since";

        /// <summary>
        /// The short and full forms are both "Power", so Localytics sees the same key. It is filled
        /// from the in-game human player's current power, or "0" when there is no such player.
        /// </summary>
        public const string CurrentEquippedPower = "Power";

        public const string CurrentEquippedPowerFullName = "Power";

        /// <summary>
        /// Filled from PlayerProfile.Jades.
        /// </summary>
        public const string JadeCount = "JC";

        public const string JadeCountFullName = "Jade-Count";

        /// <summary>
        /// Filled from PlayerInteractionEvents.JadeSpent, which LogInGameItemPurchaseSuccess raises
        /// before logging a jade-priced item.
        /// </summary>
        public const string JadeSpent = "JS";

        public const string JadeSpentFullName = "Jade-Spent";

        /// <summary>
        /// Filled from NinjumpAPI.League.Type. A null Type falls back to "bronze", and a missing
        /// league object leaves "0".
        /// </summary>
        public const string League = "LE";

        public const string LeagueFullName = "League";

        /// <summary>
        /// Filled from NinjumpAPI.League.OwnerRank, or "0" without a league object.
        /// </summary>
        public const string RankInLeague = "LR";

        public const string RankInLeagueFullName = "Rank-In-League";

        /// <summary>
        /// Filled from PlayerProfile.Level.
        /// </summary>
        public const string LevelNumber = "LN";

        public const string LevelNumberFullName = "Level-Number";

        public const string MedalCount = "MC";

        public const string MedalCountFullName = "Medal-Count";

        /// <summary>
        /// Filled from PlayerInteractionEvents.TotalDollarPurchasesCount. LogInAppPurchase reads
        /// the same counter to decide whether a jade purchase counts as the first.
        /// </summary>
        public const string TotalDollarPurchasesMade = "IAP";

        public const string TotalDollarPurchasesMadeFullName = "Total-Dollar-Purchase-Count";

        /// <summary>
        /// Filled from PlayerInteractionEvents.TotalDollarsSpent.
        /// </summary>
        public const string TotalDollarsSpent = "IAV";

        public const string TotalDollarsSpentFullName = "Total-Dollars-Spent";

        public const string PlayerDeaths = "PD";

        public const string PlayerDeathsFullName = "Player-Deaths";

        /// <summary>
        /// "PP" is also the single outer key under which ProviderLogEvent wraps the whole flattened
        /// parameter string for Flurry. As an ordinary event parameter it resolves to the literal
        /// "PP".
        /// </summary>
        public const string PlayerProfile = "PP";

        public const string PlayerProfileFullName = "Player-Profile";

        /// <summary>
        /// Derived, not stored: RacesTotal minus RacesWon. For example, 40 played and 15 won gives
        /// "25".
        /// </summary>
        public const string RacesLost = "RL";

        public const string RacesLostFullName = "Races-Lost";

        public const string RacesPlayed = "RP";

        public const string RacesPlayedFullName = "Races-Played";

        public const string RacesWon = "RW";

        public const string RacesWonFullName = "Races-Won";

        public const string TrophyCount = "TC";

        public const string TrophyCountFullName = "Trophy-Count";

        /// <summary>
        /// GetParameterValue sets this to an empty string, which the final check turns into "NA",
        /// so an auto-filled XP value is always "NA".
        /// </summary>
        public const string XPValue = "XP";

        public const string XPValueFullName = "Experience-Value";

        /// <summary>
        /// Has a case in GetParameterValue that keeps the default, so unless the caller passes a
        /// value it reports "0".
        /// </summary>
        public const string Times = "Times";
        
        public const string TimesFullName = "Times";
        
        /// <summary>
        /// Filled from PlayerProfile.Username. A null or empty name is reported as "NA".
        /// </summary>
        public const string Username = "Uname";

        public const string UsernameFullName = "UserName";

        /// <summary>
        /// Filled from Util.DeviceModel. No EventParameters list names it, so it appears only when
        /// a caller passes it.
        /// </summary>
        public const string DeviceModel = "DM";

        public const string DeviceModelFullName = "DeviceModel";

        /// <summary>
        /// Has no FullName constant, and ParametersFullForms maps it to itself. Its value is
        /// PhotonNetwork.GetPing() read at logging time.
        /// </summary>
        public const string GameServerPing = "pg";

        /// <summary>
        /// Filled from NinjumpAPI.Friends.OnlineCount, or "0" when there is no friend list.
        /// </summary>
        public const string FriendsOnline = "FrndsOn";

        /// <summary>
        /// Filled from NinjumpAPI.Friends.OfflineCount, or "0" when there is no friend list.
        /// </summary>
        public const string FriendsOffline = "FrndsOff";

        /// <summary>
        /// Filled with GameManager's last-race mismatch flag as bool text, so it reads "True" or
        /// "False". It is "False" when there is no GameManager.
        /// </summary>
        public const string IsResultMismatch = "MM";

        /// <summary>
        /// Filled from the daily rewards' LastClaimedDay, or "0" without daily reward data.
        /// </summary>
        public const string StreakDays = "SD";

        public const string StreakDaysFullName = "StreakDays";

        /// <summary>
        /// Filled with the current daily reward's SmallIcon text. A missing reward gives an empty
        /// string, which is reported as "NA".
        /// </summary>
        public const string DailyReward = "DR";

        public const string DailyRewardFullName = "DailyReward";

        /// <summary>
        /// Filled with the Ids of the purchased characters joined by commas. A null list and an
        /// empty list both end up as "NA".
        /// </summary>
        public const string CostumesOwned = "COS";

        /// <summary>
        /// Filled from GameEvents.ViaScreen. An empty value, such as after ResetParams, is reported
        /// as "NA".
        /// </summary>
        public const string VIA = "VIA";

        public const string VIAFullName = "VIA";


        /// <summary>
        /// Key "Race" with full form "RacesPlayed", which differs from RacesPlayed's own full form
        /// "Races-Played". SessionEnded fills it with text such as "prac(2);quick(1);friends(0)".
        /// </summary>
        public const string RacesPlayedInSession = "Race";

        public const string RacesPlayedInSessionFullName = "RacesPlayed";

        /// <summary>
        /// Filled from the human stats' CardUsedInRaceFormattedString. It is "none" when that
        /// string is null or when GameManager or its stats are missing.
        /// </summary>
        public const string CardsEquippedForRace_Custom = "BCE";

        public const string CardsEquippedForRace_CustomFullName = "Cards-Equipped-B4-Race";

        public const string AvatarColor_Custom = "AC";

        public const string AvatarColor_CustomFullName = "Avatar-Color";

        public const string AvatarEquipped_Custom = "AE";

        public const string AvatarEquipped_CustomFullName = "Avatar-Equipped";

        public const string AvatarPurchased_Custom = "AP";

        public const string AvatarPurchased_CustomFullName = "Purchsed-Avatar";

        /// <summary>
        /// Auto-fill gives "0" for this key, so a real position appears only when the caller passes
        /// it, as LogRaceFinishEvent does.
        /// </summary>
        public const string PositionInRace_Custom = "Pos";

        public const string PositionInRace_CustomFullName = "Position";

        /// <summary>
        /// Passed by the race loggers as 4 minus the bots found among the other Photon players. No
        /// EventParameters list names it, so it is never auto-filled.
        /// </summary>
        public const string NoOfPlayers_Custom = "NP";

        public const string NoOfPlayers_CustomFullName = "Number-of-Players";

        public const string TauntId_Custom = "Uid";

        public const string TauntId_CustomFullName = "Taunt-Id";

        /// <summary>
        /// Carries the purchased item description in FirstMonetaryPurchase.
        /// </summary>
        public const string PurchaseMadeFor_Custom = "FR";

        public const string PurchaseMadeFor_CustomFullName = "For";

        /// <summary>
        /// Filled from the in-game human player's m_iPlayerCurrentRank, or "0" when there is no
        /// such player.
        /// </summary>
        public const string CurrentPositionInRace_Custom = "CurrPos";

        public const string CurrentPositionInRace_CustomFullName = "Current-Position";

        /// <summary>
        /// Filled from the human stats' starting_pos when those stats exist, else "0".
        /// LogRaceInitEvent passes the position explicitly, which takes precedence.
        /// </summary>
        public const string StartPositionInRace_Custom = "StartPos";

        public const string StartPositionInRace_CustomFullName = "Start-Position";

        /// <summary>
        /// Supplied by callers, for example "50C" or "1J" for taunts or the offer cost and
        /// currency. It has no live source, so it reads "0" when a listed event does not pass it.
        /// </summary>
        public const string Cost_Custom = "Cost";

        public const string Cost_CustomFullName = "Cost";

        public const string ExitFrom_Custom = "Exit";

        public const string ExitFrom_CustomFullName = "Exit";

        /// <summary>
        /// Supplied by the offer purchase loggers. It is not auto-filled.
        /// </summary>
        public const string OfferId_Custom = "OF";

        public const string OfferId_CustomFullName = "Offer-Id";

        /// <summary>
        /// Supplied by callers and used for race type, purchase item type and character short name
        /// depending on the event. It reads "0" when missing.
        /// </summary>
        public const string Type_Custom = "Type";

        public const string Type_CustomFullName = "Type";

        /// <summary>
        /// From here to Size_Custom the keys have no FullName constant and no case in
        /// GetParameterValue. When an event lists one and the caller does not pass it, it resolves
        /// to the default "0", and ParametersFullForms maps each to itself.
        /// </summary>
        public const string TimeInRace_Custom = "Time";

        public const string Tries_Custom = "Tries";

        public const string Reason_Custom = "Reason";

        public const string RoomId_Custom = "RoomId";

        public const string FriendInviteOnline_Custom = "InvtOn";

        public const string FriendInviteOffline_Custom = "InvtOff";

        public const string FriendJoinedOnline_Custom = "JoinOn";

        public const string FriendJoinedOffline_Custom = "JoinOff";

        public const string Size_Custom = "SIZE";


        #region Full Form Map

        /// <summary>
        /// Lookup used by LogLocalyticsEvent to turn short keys into readable names; for example
        /// "CC" becomes "Coin-Count". Keys absent from it reach Localytics unchanged. It is built
        /// with collection-initializer Add calls, so listing a key twice would throw when the
        /// Parameters class is first initialized.
        /// </summary>
        public static Dictionary<string, string> ParametersFullForms = new Dictionary<string, string>() {
            { BoosterCards,BoosterCardsFullName },
            { CoinsCount,CoinsCountFullName },
            { CardCount,CardCountFullName },
            { CoinsSpent, CoinsSpentFullName },
            { DeviceId,DeviceIdFullName },
            { DaysSinceInstalled,DaysSinceInstalledFullName },
            { JadeCount,JadeCountFullName },
            { JadeSpent,JadeSpentFullName },
            { League,LeagueFullName },
            { RankInLeague,RankInLeagueFullName },
            { LevelNumber,LevelNumberFullName },
            { MedalCount,MedalCountFullName },
            { TotalDollarPurchasesMade,TotalDollarPurchasesMadeFullName },
            { TotalDollarsSpent,TotalDollarsSpentFullName },
            { PlayerDeaths,PlayerDeathsFullName },
            { PlayerProfile,PlayerProfileFullName },
            { RacesLost,RacesLostFullName },
            { RacesPlayed,RacesPlayedFullName},
            { RacesWon,RacesWonFullName },
            { TrophyCount,TrophyCountFullName },
            { XPValue,XPValueFullName },
            { Times,TimesFullName },
            { Username,UsernameFullName},
            { DeviceModel,DeviceModelFullName },
            { VIA,VIAFullName },
            { RacesPlayedInSession,RacesPlayedInSessionFullName },
            { CardsEquippedForRace_Custom,CardsEquippedForRace_CustomFullName},
            { AvatarColor_Custom,AvatarColor_CustomFullName},
            { AvatarEquipped_Custom,AvatarEquipped_CustomFullName },
            { AvatarPurchased_Custom,AvatarPurchased_CustomFullName },
            { PositionInRace_Custom,PositionInRace_CustomFullName },
            { NoOfPlayers_Custom,NoOfPlayers_CustomFullName },
            { TauntId_Custom,TauntId_CustomFullName },
            { PurchaseMadeFor_Custom,PurchaseMadeFor_CustomFullName },
            { CurrentPositionInRace_Custom,CurrentPositionInRace_CustomFullName },
            { StartPositionInRace_Custom,StartPositionInRace_CustomFullName },
            { CurrentEquippedPower,CurrentEquippedPowerFullName },
            { Cost_Custom,Cost_CustomFullName },
            { ExitFrom_Custom,ExitFrom_CustomFullName },
            { OfferId_Custom,OfferId_CustomFullName },
            { Type_Custom,Type_CustomFullName },
            { TimeInRace_Custom,TimeInRace_Custom},
            { Tries_Custom,Tries_Custom},
            { Reason_Custom,Reason_Custom},
            { GameServerPing,GameServerPing},
            { RoomId_Custom,RoomId_Custom},
            { FriendsOnline,FriendsOnline},
            { FriendsOffline,FriendsOffline},
            { FriendInviteOnline_Custom,FriendInviteOnline_Custom},
            { FriendInviteOffline_Custom,FriendInviteOffline_Custom},
            { FriendJoinedOnline_Custom,FriendJoinedOnline_Custom},
            { FriendJoinedOffline_Custom,FriendJoinedOffline_Custom},
            { IsResultMismatch,IsResultMismatch },
            { StreakDays,StreakDaysFullName },
            { DailyReward,DailyRewardFullName },
            { CostumesOwned,CostumesOwned },
            { Size_Custom,Size_Custom }
        };
        
        #endregion
    }

    #region Event parameters
    /// <summary>
    /// Maps each event name, or the unformatted name for {0} events, to the parameter keys that
    /// AddMissingParameters fills when the caller did not supply them. An event absent from the map
    /// gets no automatic parameters, and the empty arrays of the welcome screen events have the
    /// same effect. A key repeated inside one array is added only once. The initializer calls Add,
    /// so a duplicated event key would throw when GameEvents is first used.
    /// </summary>
    public static Dictionary<string, string[]> EventParameters = new Dictionary<string, string[]> {
        {
            Events.AppFirstStart, new string[] {
            Parameters.DeviceId,
           } 
        },
        {
            Events.AppGoesToBG, new string[] {
                Parameters.RacesPlayedInSession,
                Parameters.RacesPlayed,
                Parameters.BoosterCards,
                Parameters.Username,
                Parameters.LevelNumber
           } 
        },
        {
            Events.FacebookConnectedSuccessful, new string[] {
                Parameters.VIA,
                Parameters.RacesPlayed,
                Parameters.League,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber
            }
        },
        {
            Events.FacebookPandaPopupShown, new string[] {
                Parameters.CostumesOwned,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.JadeSpent,
                Parameters.JadeCount
            }
        },
        {
            Events.FacebookPandaPopupConnectTap, new string[] {
                Parameters.CostumesOwned,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.JadeSpent,
                Parameters.JadeCount
            }
        },
       {
            Events.FirstPurchase, new string[] {
                Parameters.Type_Custom,
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.Username,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.League 
            }
        },
       {
            Events.FirstMonetaryPurchase, new string[] {
                Parameters.Type_Custom,
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.League,
                Parameters.PurchaseMadeFor_Custom,
                Parameters.Username,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent
            }
        },
        {
            Events.HourlyBonusCollect, new string[] {
                Parameters.RacesPlayed,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.Username,
                Parameters.DaysSinceInstalled,
                Parameters.Times
            }
        },
        {
            Events.HomeMyCards, new string[] {
                Parameters.RacesPlayed,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.CardCount,
            }
        },
        {
            Events.HomeRace, new string[] {
                Parameters.RacesPlayed,
                Parameters.LevelNumber
            }
        },
        {
            Events.HomeStore, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.JadeSpent,
                Parameters.CoinsSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber
            }
        },
        {
            Events.HomeTutorial, new string[] {
                Parameters.LevelNumber,
                Parameters.DaysSinceInstalled,
                Parameters.RacesPlayed,
                Parameters.Username
            }
        },
        {
            Events.HomeHUDStore, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber
            }
        },
        {
            Events.InRacePause, new string[] {
                Parameters.CurrentPositionInRace_Custom,
                Parameters.StartPositionInRace_Custom,
                Parameters.CurrentEquippedPower,
                Parameters.CardsEquippedForRace_Custom,
                Parameters.BoosterCards,
                Parameters.LevelNumber
            }
        },
        {
            Events.InRacePauseHome, new string[] {
                Parameters.CurrentPositionInRace_Custom,
                Parameters.StartPositionInRace_Custom,
                Parameters.CurrentEquippedPower,
                Parameters.CardsEquippedForRace_Custom,
                Parameters.BoosterCards,
                Parameters.LevelNumber
            }
        },
        {
            Events.InRacePauseResume, new string[] {
                Parameters.CurrentPositionInRace_Custom,
                Parameters.StartPositionInRace_Custom,
                Parameters.CurrentEquippedPower,
                Parameters.CardsEquippedForRace_Custom,
                Parameters.BoosterCards,
                Parameters.LevelNumber
            }
        },
        {
            Events.JoinLeaguePopUp, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent
            }
        },
        {
            Events.JoinLeagueSuccess, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.League
            }
        },
        {
            Events.LeagueAllTime, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.RacesPlayed,
                Parameters.League,
                Parameters.RankInLeague,
                Parameters.BoosterCards,
                Parameters.CardCount,
                Parameters.LevelNumber,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.MedalCount
            }
        },
        {
            Events.LeagueFriends, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.RacesPlayed,
                Parameters.League,
                Parameters.RankInLeague,
                Parameters.BoosterCards,
                Parameters.CardCount,
                Parameters.LevelNumber,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.MedalCount
            }
        },
        {
            Events.LeagueLost, new string[] {
                Parameters.League,
                Parameters.RankInLeague,
                Parameters.LevelNumber,
                Parameters.CardCount,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.DaysSinceInstalled,
                Parameters.MedalCount
            }
        },
        {
            Events.LeagueWon, new string[] {
                Parameters.League,
                Parameters.RankInLeague,
                Parameters.LevelNumber,
                Parameters.CardCount,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.DaysSinceInstalled,
                Parameters.MedalCount
            }
        },
        {
            Events.LeagueRetained, new string[] {
                Parameters.League,
                Parameters.RankInLeague,
                Parameters.LevelNumber,
                Parameters.CardCount,
                Parameters.DaysSinceInstalled,
                Parameters.DaysSinceInstalled,
                Parameters.MedalCount,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.PodiumHome, new string[] {
                Parameters.PositionInRace_Custom,
                Parameters.CardCount,
                Parameters.CoinsCount,
                Parameters.LevelNumber
            }
        },
        {
            Events.PodiumRaceAgain, new string[] {
                Parameters.PositionInRace_Custom,
                Parameters.CardCount,
                Parameters.CoinsCount,
                Parameters.LevelNumber
            }
        },
        {
            Events.PodiumShop, new string[] {
                Parameters.PositionInRace_Custom,
                Parameters.CardCount,
                Parameters.CoinsCount,
                Parameters.LevelNumber,
                Parameters.JadeCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent
            }
        },
        {
            Events.RaceTypeAvatarStore, new string[] {
                Parameters.CoinsCount,
                Parameters.LevelNumber,
                Parameters.CardCount,
                Parameters.BoosterCards,
                Parameters.JadeCount,
                Parameters.RacesPlayed,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.TotalDollarPurchasesMade,
            }
        },
        {
            Events.PodiumAvatarStore, new string[] {
                Parameters.CoinsCount,
                Parameters.LevelNumber,
                Parameters.CardCount,
                Parameters.BoosterCards,
                Parameters.JadeCount,
                Parameters.RacesPlayed,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.TotalDollarPurchasesMade,
            }
        },
        {
            Events.RaceTypeHUDStore, new string[] {
                Parameters.CoinsCount,
                Parameters.RacesPlayed,
                Parameters.BoosterCards,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.JadeCount,
                Parameters.DaysSinceInstalled,
                Parameters.CardCount,
                Parameters.League
            }
        },
        {
            Events.RaceInit, new string[] {
                Parameters.CoinsCount,
                Parameters.CardsEquippedForRace_Custom,
                Parameters.CardCount,
                Parameters.StartPositionInRace_Custom,
                Parameters.JadeCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.Username,
                Parameters.Type_Custom
            }
        },
        {
            Events.RaceInitWithFriends, new string[] {
                Parameters.CoinsCount,
                Parameters.CardsEquippedForRace_Custom,
                Parameters.CardCount,
                Parameters.StartPositionInRace_Custom,
                Parameters.JadeCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.Username,
                Parameters.GameServerPing,
                Parameters.Type_Custom
            }
        },
        {
            Events.RaceInitPractice, new string[] {
                Parameters.CoinsCount,
                Parameters.CardsEquippedForRace_Custom,
                Parameters.CardCount,
                Parameters.StartPositionInRace_Custom,
                Parameters.JadeCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.Username,
                Parameters.Type_Custom
            }
        },
        {
            Events.RaceInitQuick, new string[] {
                Parameters.CoinsCount,
                Parameters.CardsEquippedForRace_Custom,
                Parameters.CardCount,
                Parameters.StartPositionInRace_Custom,
                Parameters.JadeCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.Username,
                Parameters.GameServerPing,
                Parameters.Type_Custom
            }
        },
        {
            Events.RaceLobby, new string[] {
                Parameters.CoinsCount,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.CardCount,
                Parameters.BoosterCards,
                Parameters.Type_Custom
            }
        },
        {
            Events.RaceLobby3PackTap, new string[] {
                Parameters.CoinsCount,
                Parameters.RacesPlayed,
                Parameters.BoosterCards,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.JadeCount,
                Parameters.CardCount,
                Parameters.League
            }
        },
        {
            Events.RaceLobby3PackSuccess, new string[] {
                Parameters.CoinsCount,
                Parameters.RacesPlayed,
                Parameters.BoosterCards,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.JadeCount,
                Parameters.DaysSinceInstalled,
                Parameters.CardCount,
                Parameters.League,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.TotalDollarPurchasesMade
            }
        },
        {
            Events.RaceLobbyExit, new string[] {
                Parameters.CoinsCount,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.CardCount,
                Parameters.BoosterCards,
                Parameters.Type_Custom,
                Parameters.ExitFrom_Custom
            }
        },
        {
            Events.RaceLobbyGo, new string[] {
                Parameters.Type_Custom,
                Parameters.LevelNumber
            }
        },
        {
            Events.RaceLobbyHUDStore, new string[] {
                Parameters.CoinsCount,
                Parameters.RacesPlayed,
                Parameters.BoosterCards,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.JadeCount,
                Parameters.DaysSinceInstalled,
                Parameters.CardCount,
                Parameters.League,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.SettingsRemoveAds, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.LevelNumber,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.SettingsRestorePurchases, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent
            }
        },
        {
            Events.SettingsRemoveAdsSuccess, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.LevelNumber,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.SettingsRestorePurchasesSuccess, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent
            }
        },
        {
            Events.StoreShown, new string[] {
                Parameters.VIA
            }
        },
        {
            Events.StoreAvatar, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.DaysSinceInstalled,
                Parameters.League,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.StoreAvatarCharTap, new string[] {
                Parameters.Type_Custom,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.League,
                Parameters.DaysSinceInstalled,
                Parameters.CardCount,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.StoreAvatarColorSuccess, new string[] {
                Parameters.Type_Custom,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.League,
                Parameters.DaysSinceInstalled,
                Parameters.CardCount,
                Parameters.AvatarColor_Custom,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreAvatarColorTap, new string[] {
                Parameters.Type_Custom,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.League,
                Parameters.DaysSinceInstalled,
                Parameters.CardCount,
                Parameters.AvatarColor_Custom,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreAvatarEquipped, new string[] {
                Parameters.Type_Custom,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.League,
                Parameters.DaysSinceInstalled,
                Parameters.CardCount,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreAvatarSuccess, new string[] {
                Parameters.Type_Custom,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.League,
                Parameters.DaysSinceInstalled,
                Parameters.CardCount,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreCards, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.League,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreCardsPackSuccessFormat, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.League,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreCoins, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.League,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreCoinsSuccessFormat, new string[] {
                Parameters.LevelNumber,
                Parameters.DaysSinceInstalled,
                Parameters.League,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreJade, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.League,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreJadeSuccessFormat, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.League,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreSpecialOfferTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.League,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreSpecialOfferSeen, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.League,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.OfferId_Custom,
                Parameters.Cost_Custom,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.StoreSpecialOfferSuccess, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.League,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.OfferId_Custom,
                Parameters.Cost_Custom,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.StoreTaunts, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.League,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreTauntsSuccess, new string[] {
                Parameters.TauntId_Custom,
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.LevelNumber,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.Cost_Custom,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
            }
        },
        {
            Events.StoreTauntsTap, new string[] {
                Parameters.TauntId_Custom,
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.Username,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.LevelNumber,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.Cost_Custom,
                Parameters.VIA,
            }
        },
        {
            Events.StorePurchaseFailed, new string[] {
                Parameters.Type_Custom,
                Parameters.CoinsCount,
                Parameters.JadeCount,
                Parameters.DaysSinceInstalled,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.VIA,
                Parameters.Username,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.WelcomeScreenShown, new string[] {
          }
        },
        {
            Events.WelcomeScreenExistingUserTap, new string[] {
           }
        },
        {
            Events.WelcomeScreenExistingUserBackTap, new string[] {
          }
        },
        {
            Events.WelcomeScreenExistingUserLoginTap, new string[] {
           }
        },
        {
            Events.WelcomeScreenExistingUserFacebookTap, new string[] {
          }
        },
        {
            Events.WelcomeScreenExistingUserGameCenterTap, new string[] {
           }
        },
        {
            Events.WelcomeScreenExistingUserLoginPopup, new string[] {
           }
        },
        {
            Events.WelcomeScreenNewUserTap, new string[] {
          }
        },
        {
            Events.PlayerLevelFormat, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.RacesPlayed
            }
        },
        {
            Events.PlayerLevelledUp, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.RacesPlayed,
                Parameters.CoinsCount,
                Parameters.JadeCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.CardCount,
                Parameters.LevelNumber
            }
        },
        {
            Events.TutorialControlsPopUp, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.TutorialControlsPopUpClose, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.TutorialControlsPopUpNext, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.TutorialPowersPopUp, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.TutorialPowersPopUpClose, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.TutorialPowersPopUpNext, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.TutorialInit, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.TutorialPaused, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.TutorialPauseRetry, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.TutorialPauseQuit, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.TutorialPauseResume, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.TutorialCompleted, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.RegisterScreenShown, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.RegisterDoneTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.RegisterNameConfirmPopupShown, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.RegisterNamePopupOK, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.RegisterNamePopupCancel, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Username,
                Parameters.LevelNumber,
                Parameters.VIA,
                Parameters.Times
            }
        },
        {
            Events.MultiplayerUnlockedPopUp, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.Username
            }
        },
        {
            Events.MultiplayerUnlockedRaceNow, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.Username
            }
        },
        {
            Events.InsufficientCoinsPopupShown, new string[] {
                Parameters.Type_Custom,
                Parameters.VIA,
                Parameters.Cost_Custom,
                Parameters.LevelNumber
            }
        },
        {
            Events.InsufficientCoinsPopupOkTapped, new string[] {
                 Parameters.Type_Custom,
                 Parameters.VIA,
                 Parameters.Cost_Custom,
                 Parameters.LevelNumber
             }
        },
        {
            Events.InsufficientCoinsPopupCloseTapped, new string[] {
                 Parameters.Type_Custom,
                 Parameters.VIA,
                 Parameters.Cost_Custom,
                 Parameters.LevelNumber
             }
        },
        {
            Events.InsufficientJadePopupShown, new string[] {
                 Parameters.Type_Custom,
                 Parameters.VIA,
                 Parameters.Cost_Custom,
                 Parameters.LevelNumber
             }
        },
        {
            Events.InsufficientJadePopupOkTapped, new string[] {
                 Parameters.Type_Custom,
                 Parameters.VIA,
                 Parameters.Cost_Custom,
                 Parameters.LevelNumber
             }
        },
        {
            Events.InsufficientJadePopupCancelTapped, new string[] {
                 Parameters.Type_Custom,
                 Parameters.VIA,
                 Parameters.Cost_Custom,
                 Parameters.LevelNumber
             }
        },
        {
            Events.NewStuffPopupShown, new string[] {
          }
        },
        {
            Events.FirstTimeScreenShown, new string[] {
                Parameters.DaysSinceInstalled
            }
        },
        {
            Events.FirstTimeStartRaceTap, new string[] {
                Parameters.DaysSinceInstalled
            }
        },
        {
            Events.FirstTimeStartTrainingTap, new string[] {
                Parameters.DaysSinceInstalled
            }
        },
        {
            Events.FirstTimeStartTrainingLobbyBack, new string[] {
                Parameters.DaysSinceInstalled
            }
        },
        {
            Events.TutorialRaceOnlineTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.PositionInRace_Custom,
                Parameters.TimeInRace_Custom
            }
        },
        {
            Events.RegisterGetUnameTap, new string[] {
                Parameters.DaysSinceInstalled,
            }
        },
        {
            Events.RegisterRegisterTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.Type_Custom,
                Parameters.Username,
                Parameters.Tries_Custom,
                Parameters.Reason_Custom
            }
        },
        {
            Events.HomeRateUsTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed
            }
        },
        {
            Events.HomeAddFriendsTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed
            }
        },
        {
            Events.RateUsFbTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.VIA
            }
        },
        {
            Events.RateUsTwitterTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.VIA
            }
        },
        {
            Events.RateUsSMSTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.VIA
            }
        },
        {
            Events.RateUsEmailTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.VIA
            }
        },
        {
            Events.RateUsLoveGameTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.VIA
            }
        },
        {
            Events.RateUsCloseTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.VIA
            }
        },
        {
            Events.HomeLeaguesTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.League
            }
        },
        {
            Events.FriendRaceLobbyShown, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.LevelNumber,
                Parameters.RoomId_Custom,
                Parameters.FriendsOnline,
                Parameters.FriendsOffline
            }
        },
        {
            Events.FriendRaceHostLeft, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.RoomId_Custom
            }
        },
        {
            Events.FriendRaceLobbyBackTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.RoomId_Custom,
                Parameters.FriendInviteOnline_Custom,
                Parameters.FriendInviteOffline_Custom,
                Parameters.FriendJoinedOnline_Custom,
                Parameters.FriendJoinedOffline_Custom,
            }
        },
        {
            Events.FriendRaceLobbyRaceTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.TotalDollarPurchasesMade,
                Parameters.Username,
                Parameters.TotalDollarsSpent,
                Parameters.JadeCount,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.BoosterCards,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.RoomId_Custom,
                Parameters.FriendInviteOnline_Custom,
                Parameters.FriendInviteOffline_Custom,
                Parameters.FriendJoinedOnline_Custom,
                Parameters.FriendJoinedOffline_Custom,
            }
        },
        {
            Events.LobbyTauntGreet, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.JadeCount,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.VIA
            }
        },
        {
            Events.LobbyTauntFarewell, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.JadeCount,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.VIA
            }
        },
        {
            Events.LobbyTauntBrag, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.JadeCount,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.VIA
            }
        },
        {
            Events.LobbyTauntInsult, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.JadeCount,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.VIA
            }
        },
        {
            Events.PodiumTauntGreet, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.JadeCount,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.VIA
            }
        },
        {
            Events.PodiumTauntFarewell, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.JadeCount,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.VIA
            }
        },
        {
            Events.PodiumTauntBrag, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.JadeCount,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.VIA
            }
        },
        {
            Events.PodiumTauntInsult, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.JadeCount,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.VIA
            }
        },
        {
            Events.PodiumLeagueMore, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.RacesPlayed,
                Parameters.PositionInRace_Custom
            }
        },
        {
            Events.RaceTypePracticeTap, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.RacesPlayed,
                Parameters.RacesWon,
                Parameters.Username
            }
        },
        {
            Events.RaceTypeQuickTap, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.RacesPlayed,
                Parameters.RacesWon,
                Parameters.Username
            }
        },
        {
            Events.RaceTypeFriendsTap, new string[] {
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.RacesPlayed,
                Parameters.RacesWon,
                Parameters.Username
            }
        },
        {
            Events.RaceFinish, new string[] {
                Parameters.CoinsCount,
                Parameters.CardsEquippedForRace_Custom,
                Parameters.CardCount,
                Parameters.StartPositionInRace_Custom,
                Parameters.JadeCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.Username,
                Parameters.Type_Custom,
                Parameters.PositionInRace_Custom,
                Parameters.IsResultMismatch
            }
        },
        {
            Events.RaceFinishFriends, new string[] {
                Parameters.CoinsCount,
                Parameters.CardsEquippedForRace_Custom,
                Parameters.CardCount,
                Parameters.StartPositionInRace_Custom,
                Parameters.JadeCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.Username,
                Parameters.GameServerPing,
                Parameters.IsResultMismatch,
                Parameters.PositionInRace_Custom,
                Parameters.Type_Custom
            }
        },
        {
            Events.RaceFinishPractice, new string[] {
                Parameters.CoinsCount,
                Parameters.CardsEquippedForRace_Custom,
                Parameters.CardCount,
                Parameters.StartPositionInRace_Custom,
                Parameters.JadeCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.Username,
                Parameters.PositionInRace_Custom,
                Parameters.Type_Custom
            }
        },
        {
            Events.RaceFinishQuick, new string[] {
                Parameters.CoinsCount,
                Parameters.CardsEquippedForRace_Custom,
                Parameters.CardCount,
                Parameters.StartPositionInRace_Custom,
                Parameters.JadeCount,
                Parameters.CoinsSpent,
                Parameters.JadeSpent,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent,
                Parameters.Username,
                Parameters.GameServerPing,
                Parameters.IsResultMismatch,
                Parameters.PositionInRace_Custom,
                Parameters.Type_Custom
            }
        },
        {
            Events.HomeDailyRewardTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.RacesPlayed,
                Parameters.LevelNumber,
                Parameters.StreakDays,
                Parameters.DailyReward
            }
        },
        {
            Events.DailyRewardCollectTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.DailyReward,
                Parameters.LevelNumber,
                Parameters.StreakDays
            }
        },
        {
            Events.DailyRewardsD20Tap, new string[] {
                Parameters.LevelNumber,
                Parameters.StreakDays
            }
        },
        {
            Events.DailyRewardsD20Claimed, new string[] {
                Parameters.CostumesOwned,
                Parameters.LevelNumber
            }
        },
        {
            Events.DailyRewardsD20Purchased, new string[] {
                Parameters.CostumesOwned,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent
            }
        },
        {
            Events.DailyRewardDoneTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.LevelNumber,
                Parameters.StreakDays,
                Parameters.RacesPlayed
            }
        },
        {
            Events.HomeWatchVideoTap, new string[] {
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent
            }
        },
        {
            Events.HomeWatchVideoShown, new string[] {
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent
            }
        },
        {
            Events.RateUsPopupShown, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.RacesPlayed,
                Parameters.LevelNumber
            }
        },
        {
            Events.RateUsPopupRateBtnTap, new string[] {
                Parameters.DaysSinceInstalled,
                Parameters.RacesPlayed,
                Parameters.LevelNumber,
                Parameters.VIA
            }
        },
        {
            Events.PodiumSpecialOffersTap, new string[] {
                Parameters.RacesPlayed,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.PositionInRace_Custom,
                Parameters.Size_Custom
            }
        },
        {
            Events.PodiumCardPack, new string[] {
                Parameters.RacesPlayed,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.PositionInRace_Custom
            }
        },
        {
            Events.PodiumCardPackBuySuccess, new string[] {
                Parameters.RacesPlayed,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.PositionInRace_Custom
            }
        },
        {
            Events.PodiumAddFriendTap, new string[] {
                Parameters.RacesPlayed,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.Size_Custom,
                Parameters.PositionInRace_Custom
            }
        },
        {
            Events.PodiumProfileEdit, new string[] {
                Parameters.RacesPlayed,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.PositionInRace_Custom
            }
        },
        {
            Events.PodiumSpecialOfferBtnShown, new string[] {
                Parameters.RacesPlayed,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.PositionInRace_Custom,
                Parameters.Size_Custom
            }
        },
        {
            Events.PodiumVideoAdBtnShown, new string[] {
                Parameters.RacesPlayed,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.PositionInRace_Custom,
                Parameters.Size_Custom
            }
        },
        {
            Events.PodiumVideoAdBtnTap, new string[] {
                Parameters.RacesPlayed,
                Parameters.LevelNumber,
                Parameters.CoinsCount,
                Parameters.CoinsSpent,
                Parameters.JadeCount,
                Parameters.JadeSpent,
                Parameters.PositionInRace_Custom,
                Parameters.Size_Custom
            }
        },
        {
            Events.CardsPurchaseSuccess, new string[] {
                Parameters.VIA,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.AvatarPurchaseSuccess, new string[] {
                Parameters.VIA,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.CardsDollarPurchaseSuccess, new string[] {
                Parameters.VIA,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.TauntsPurchaseSuccess, new string[] {
                Parameters.VIA,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        },
        {
            Events.OffersPurchaseSucces, new string[] {
                Parameters.VIA,
                Parameters.LevelNumber,
                Parameters.RacesPlayed,
                Parameters.TotalDollarPurchasesMade,
                Parameters.TotalDollarsSpent
            }
        }
    };
    #endregion

    /// <summary>
    /// Clears the stored screen, so events logged afterwards report VIA as "NA" until ViaScreen is
    /// set again.
    /// </summary>
    public static void ResetParams()
    {
        ViaScreen = string.Empty;
    }

    #region Get Parameters Method

    /// <summary>
    /// Resolves one parameter key to its current value by reading live game state at the moment of
    /// logging, so counts reflect every change made before the call. It starts from "0", which any
    /// key without a case, or a case whose source object is missing, keeps. A null or empty result
    /// at the end becomes "NA".
    /// </summary>
    private static string GetParameterValue(string parameter)
    {
        // Default kept by unknown keys, by Times and by the guarded cases whose source is
        // unavailable.
        string parameterValue = "0";

        switch (parameter)
        {
            case Parameters.DeviceId:
                {
                    parameterValue = Util.DeviceId;
                    break;
                }
            case Parameters.DeviceModel:
                {
                    parameterValue = Util.DeviceModel;
                    break;
                }
            case Parameters.DaysSinceInstalled:
                {
                    parameterValue = PlayerProfile.DaysSinceInstall.ToString();
                    break;
                }
            case Parameters.RacesPlayed:
                {
                    parameterValue = PlayerProfile.RacesTotal.ToString();
                    break;
                }
            case Parameters.CoinsCount:
                {
                    parameterValue = PlayerProfile.Coins.ToString();
                    break;
                }
            // Both GameManager.Instance and its stats are checked, and a null formatted string is
            // replaced too, so this parameter reports "none" rather than "0" or "NA".
            case Parameters.CardsEquippedForRace_Custom: //Custom Parameter
                {
                    if (null != GameManager.Instance && GameManager.Instance.m_HumanStats != null)
                    {
                        parameterValue = GameManager.Instance.m_HumanStats.CardUsedInRaceFormattedString ?? "none";
                    }
                    else
                    {
                        parameterValue = "none";
                    }
                    break;
                }
            // Only the in-game human player is checked here. With no player the "0" default stays.
            case Parameters.CurrentEquippedPower:  //Custom Parameter
                {
                    if (null != GameManager.Instance.m_IngameHumanPlayer)
                    {
                        parameterValue = GameManager.Instance.m_IngameHumanPlayer.m_CurrentPower.ToString();
                    }
                    break;
                }
            case Parameters.CurrentPositionInRace_Custom: //Custom Parameter
                {
                    if (null != GameManager.Instance.m_IngameHumanPlayer)
                    {
                        parameterValue = GameManager.Instance.m_IngameHumanPlayer.m_iPlayerCurrentRank.ToString();
                    }
                    break;
                }
            // Always "0" when auto-filled. Callers that know the finishing position pass it in
            // their own dictionary, which AddMissingParameters leaves untouched.
            case Parameters.PositionInRace_Custom: //Custom Parameter 
                {
                    parameterValue = "0";
                    break;
                }
            // Falls back to "0" when the human stats are null.
            case Parameters.StartPositionInRace_Custom: //Custom 
                {
                    if (GameManager.Instance.m_HumanStats != null)
                    {
                        parameterValue = GameManager.Instance.m_HumanStats.starting_pos.ToString();
                    }
                    break;
                }
            case Parameters.TrophyCount:
                {
                    parameterValue = PlayerProfile.Trophies.ToString();
                    break;
                }
            case Parameters.BoosterCards:
                {
                    parameterValue = PlayerProfile.GetCardShortNamesWithCountsAsFormattedString();
                    break;
                }
            case Parameters.CardCount:
                {
                    parameterValue = PlayerProfile.TotalCardsOwnedCount.ToString();
                    break;
                }
            case Parameters.CoinsSpent:
                {
                    parameterValue = PlayerInteractionEvents.CoinsSpent.ToString();
                    break;
                }
            case Parameters.JadeCount:
                {
                    parameterValue = PlayerProfile.Jades.ToString();
                    break;
                }
            case Parameters.JadeSpent:
                {
                    parameterValue = PlayerInteractionEvents.JadeSpent.ToString();
                    break;
                }
            // A null league Type becomes "bronze", and a missing league object leaves "0".
            case Parameters.League:
                {
                    if (NinjumpAPI.League != null)
                    {
                        parameterValue = NinjumpAPI.League.Type ?? "bronze";
                    }
                    break;
                }
            // OwnerRank is turned into text, and a missing league object leaves "0".
            case Parameters.RankInLeague:
                {
                    if (NinjumpAPI.League != null)
                    {
                        parameterValue = NinjumpAPI.League.OwnerRank.ToString();
                    }
                    break;
                }
            case Parameters.LevelNumber:
                {
                    parameterValue = PlayerProfile.Level.ToString();
                    break;
                }
            case Parameters.MedalCount:
                {
                    parameterValue = PlayerProfile.Medals.ToString();
                    break;
                }
            case Parameters.TotalDollarPurchasesMade:
                {
                    parameterValue = PlayerInteractionEvents.TotalDollarPurchasesCount.ToString();
                    break;
                }
            case Parameters.TotalDollarsSpent:
                {
                    parameterValue = PlayerInteractionEvents.TotalDollarsSpent.ToString();
                    break;
                }
            case Parameters.PlayerDeaths:
                {
                    parameterValue = PlayerProfile.DeathsTotal.ToString();
                    break;
                }
            // Returns the literal key text, since the key itself is the outer wrapper used in
            // ProviderLogEvent.
            case Parameters.PlayerProfile:
                {
                    parameterValue = "PP";
                    break;
                }
            // Computed rather than stored: 40 played and 15 won gives "25".
            case Parameters.RacesLost:
                {
                    parameterValue = (PlayerProfile.RacesTotal - PlayerProfile.RacesWon).ToString();
                    break;
                }
            case Parameters.RacesWon:
                {
                    parameterValue = PlayerProfile.RacesWon.ToString();
                    break;
                }
            // Set empty on purpose so the check at the end reports "NA".
            case Parameters.XPValue:
                {
                    parameterValue = string.Empty;
                    break;
                }
            // No value source, so the "0" default is kept.
            case Parameters.Times:
                {
                    break;
                }
            // A null username becomes "NA" through the check at the end.
            case Parameters.Username:
                {
                    parameterValue = PlayerProfile.Username;
                    break;
                }
            case Parameters.VIA:
                {
                    parameterValue = GameEvents.ViaScreen;
                    break;
                }
            // The ping is queried at logging time, so it reflects the connection when the event
            // fires.
            case Parameters.GameServerPing:
                {
                    parameterValue = PhotonNetwork.GetPing().ToString();
                    break;
                }
            case Parameters.FriendsOnline:
                {
                    parameterValue = NinjumpAPI.Friends != null ? NinjumpAPI.Friends.OnlineCount.ToString() : "0";
                    break;
                }
            case Parameters.FriendsOffline:
                {
                    parameterValue = NinjumpAPI.Friends != null ? NinjumpAPI.Friends.OfflineCount.ToString() : "0";
                    break;
                }
            // bool.ToString gives "True" or "False". "False" is also used when there is no
            // GameManager.
            case Parameters.IsResultMismatch:
                {
                    parameterValue = GameManager.Instance != null ? GameManager.Instance.m_IsResultsMismatchedInLastRace.ToString() : "False";
                    break;
                }
            case Parameters.StreakDays:
                {
                    parameterValue = NinjumpAPI.DailyRewards != null ? NinjumpAPI.DailyRewards.LastClaimedDay.ToString() : "0";
                    break;
                }
            // Both DailyRewards and CurrentReward are checked. Either missing gives an empty
            // string, which becomes "NA" below.
            case Parameters.DailyReward:
                {
                    parameterValue = NinjumpAPI.DailyRewards != null
                        && NinjumpAPI.DailyRewards.CurrentReward != null ?
                        NinjumpAPI.DailyRewards.CurrentReward.SmallIcon : string.Empty;
                    break;
                }
            case Parameters.CostumesOwned:
                {
                    if (CharacterManager.PurchasedCharacters != null)
                    {
                        // Ids are joined with commas, so ids "a" and "b" give "a,b". An empty list
                        // joins to an empty string and becomes "NA".
                        parameterValue = string.Join(",", CharacterManager.PurchasedCharacters.ConvertAll<string>(c => c.Id).ToArray());
                    }
                    else
                    {
                        parameterValue = string.Empty;
                    }
                    break;
                }
            default:
                break;
        }

        // Turns any null or empty result, such as an empty ViaScreen, a null Username or the XP
        // case, into "NA".
        if (string.IsNullOrEmpty(parameterValue))
        {
            parameterValue = "NA"; /*Localytics VALUE for not available/not set*/
        }

        return parameterValue;
    }

    /// <summary>
    /// Fills the caller's dictionary in place with a value for each listed key it does not already
    /// hold, so values the caller passed win over live lookups. A null list or a null dictionary
    /// does nothing. Repeated keys in the list are added once, because the second is seen by
    /// ContainsKey; the two JadeCount entries of FacebookPandaPopupShown produce a single JC entry.
    /// </summary>
    private static void AddMissingParameters(string[] parameterNames, Dictionary<string, string> parameters)
    {
        if (parameterNames != null && parameters != null)
        {
            //Combine missing parameters
            foreach (var par in parameterNames)
            {
                // Skipping keys that are already present is what lets callers override lookups,
                // for example the real finishing position instead of the "0" auto-fill.
                if (!parameters.ContainsKey(par))
                {
                    parameters.Add(par, GetParameterValue(par));
                }
            }
        }
    }

    #endregion

    #region Log Event

    /// <summary>
    /// Logs with no caller values, so every parameter comes from EventParameters. A fresh
    /// dictionary is created because the filling step writes into it.
    /// </summary>
    public static void LogEvent(string eventName, bool sendToKochava = false)
    {
        LogEvent(eventName, new Dictionary<string, string>(), sendToKochava);
    }

    /// <summary>
    /// Sends one caller-supplied pair. The auto-filled parameters are added alongside it, and the
    /// given key is never overwritten.
    /// </summary>
    public static void LogEvent(string eventName, string key, string value, bool sendToKochava = false)
    {
        LogEvent(eventName, new Dictionary<string, string>() { { key, value } }, sendToKochava);
    }

    /// <summary>
    /// For names holding a {0} placeholder. The parameter list is looked up by the unformatted
    /// name, as EventParameters is keyed, and filled before formatting. For example,
    /// StoreJadeSuccessFormat with "100" fills its list, then logs "Store-Jade100-Success". The
    /// forwarded call finds no entry for the formatted name, so nothing is filled twice.
    /// </summary>
    public static void LogEvent(string eventFormat, string eventFormatParameter, Dictionary<string, string> parameterDictionary, bool sendToKochava = false)
    {
        var parameterNames = EventParameters.ContainsKey(eventFormat) ? EventParameters[eventFormat] : null;
        // A name without a placeholder passes through string.Format unchanged, so this overload
        // also works for plain event names.
        var fullEventName = string.Format(eventFormat, eventFormatParameter);
        AddMissingParameters(parameterNames, parameterDictionary);

        LogEvent(fullEventName, parameterDictionary, sendToKochava);
    }

    /// <summary>
    /// Two-value variant. It formats the name with {0} and {1} and forwards it. Parameter filling
    /// then happens in the forwarded call, under the formatted name.
    /// </summary>
    public static void LogEvent(string eventFormat, string eventFormatParameter_01, string eventFormatParameter_02, Dictionary<string, string> parameterDictionary, bool sendToKochava = false)
    {
        var parameterNames = EventParameters.ContainsKey(eventFormat) ? EventParameters[eventFormat] : null;
        var fullEventName = string.Format(eventFormat, eventFormatParameter_01, eventFormatParameter_02);

        LogEvent(fullEventName, parameterDictionary, sendToKochava);
    }

    /// <summary>
    /// The overload that every other LogEvent overload ends in. It fills missing parameters for the
    /// name as given, then hands the same dictionary to ProviderLogEvent. The caller's dictionary
    /// is modified in the process.
    /// </summary>
    public static void LogEvent(string eventName, Dictionary<string, string> parameterDictionary, bool sendToKochava = false)
    {
        //Find the list of parameters
        var parameterNames = EventParameters.ContainsKey(eventName) ? EventParameters[eventName] : null;

        // Filling must come before sending, because ProviderLogEvent flattens and sends exactly
        // what the dictionary holds at that point.
        AddMissingParameters(parameterNames, parameterDictionary);

        ProviderLogEvent(eventName, parameterDictionary, sendToKochava);
    }

    /// <summary>
    /// Sends one event to every service. Flurry receives a one-entry dictionary whose key is "PP"
    /// and whose value is the whole flat string, such as {"PP": "CC:120;LN:5"}. Google Analytics,
    /// and Kochava only when sendToKochava is true, get the flat string directly. Localytics gets
    /// the original dictionary with keys translated to long names.
    /// </summary>
    private static void ProviderLogEvent(string eventName, Dictionary<string, string> parameters, bool sendToKochava)
    {
        var flurryParamsDic = FlurryParamFromDict(parameters);
        Dictionary<string, string> paramDictionaryToBeSent = new Dictionary<string, string>();
        paramDictionaryToBeSent.Add(Parameters.PlayerProfile, flurryParamsDic);

        // Traces the exact flat payload shared by the Flurry, Kochava and Google Analytics calls
        // below.
        Util.Log("[Flurry Event]" + eventName + " - " + flurryParamsDic);

        Flurry.logEventWithParameters(eventName, paramDictionaryToBeSent);

        // Kochava receives only events that callers flag. This path does not check network
        // reachability, unlike the SendEventToKochava methods.
        if (sendToKochava)
        {
            Kochava.FireEvent(eventName, flurryParamsDic);
        }

        GoogleAnalytics.LogEvent(eventName, flurryParamsDic);

        Dictionary<string, object> localyticsParams = new Dictionary<string, object>();
        localyticsParams.Add(Parameters.PlayerProfile, parameters);

        // Localytics gets the unflattened dictionary so each parameter becomes its own attribute
        // under its long name.
        LogLocalyticsEvent(eventName, parameters);
    }

    /// <summary>
    /// Kochava-only path for {0} events. It returns at once when the device reports no network;
    /// otherwise it fills parameters by the unformatted name, formats the name and fires. Any
    /// exception is caught and logged, so it does not propagate to the caller.
    /// </summary>
    public static void SendEventToKochava(string eventFormat, string eventFormatParameter, Dictionary<string, string> parameterDictionary)
    {
        // With no network this returns without filling or sending anything.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        try
        {
            //Filling in missing parameters for PlayerLevel{0} events
            var parameterNames = EventParameters.ContainsKey(eventFormat) ? EventParameters[eventFormat] : null;
            AddMissingParameters(parameterNames, parameterDictionary);

            // Formatting happens after filling, because the parameter list is keyed by the
            // unformatted name.
            var fullEventName = string.Format(eventFormat, eventFormatParameter);
            var flurryParamsDic = FlurryParamFromDict(parameterDictionary);

            Kochava.FireEvent(fullEventName, flurryParamsDic);
        }
        catch (System.Exception ex)
        {
            Util.Log("[Kochava] - Exception: " + ex.ToString());
        }
    }

    /// <summary>
    /// Same as the method above, for names without a placeholder. LogInAppPurchase calls it right
    /// after LogEvent with a new dictionary, so the auto-filled values are read a second time.
    /// </summary>
    private static void SendEventToKochava(string eventName, Dictionary<string, string> parameters)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        try
        {
            //Find the list of parameters
            var parameterNames = EventParameters.ContainsKey(eventName) ? EventParameters[eventName] : null;
            AddMissingParameters(parameterNames, parameters);

            var flurryParamsDic = FlurryParamFromDict(parameters);
            Kochava.FireEvent(eventName, flurryParamsDic);
        }
        catch (System.Exception ex)
        {
            Util.Log("[Kochava] - Exception: " + ex.ToString());
        }
    }

    /// <summary>
    /// Builds a new dictionary keyed by long names; for example "CC" becomes "Coin-Count" and
    /// "Race" becomes "RacesPlayed". Keys not found in ParametersFullForms, such as ones a caller
    /// invents, pass through unchanged. Assignment by indexer means two short keys with the same
    /// long form keep the later value instead of throwing. Each translated pair is written to the
    /// trace log.
    /// </summary>
    private static void LogLocalyticsEvent(string eventName, Dictionary<string, string> parameters)
    {
        var localyticsParams = new Dictionary<string, string>();

        Util.Log("[Localytics] " + eventName);

        foreach (var parameter in parameters)
        {
            var parameterName = parameter.Key;
            if (Parameters.ParametersFullForms.ContainsKey(parameter.Key))
            {
                parameterName = GameEvents.Parameters.ParametersFullForms[parameter.Key];
            }

            Util.Log("[Localytics] " + parameterName + " : " + parameter.Value);
            localyticsParams[parameterName] = parameter.Value;
        }

        // App-FirstStart is compared by its literal text. It is traced above but not tagged in
        // Localytics.
        if ("App-FirstStart" != eventName)
        {
            LocalyticsAndroid.tagEventWithAttributes(eventName, localyticsParams);
        }
    }

    /// <summary>
    /// Flattens pairs as key:value separated by ';' and removes the trailing separator. For
    /// example, CC "120" and LN "5" give "CC:120;LN:5", and an empty dictionary gives an empty
    /// string. Keys and values are written as they are, so separators inside a value, as in the
    /// session race summary, stay in the output.
    /// </summary>
    public static string FlurryParamFromDict(Dictionary<string, string> d)
    {
        var sb = new StringBuilder();
        foreach (var pair in d)
        {
            sb.Append(pair.Key).Append(":").Append(pair.Value).Append(';');
        }
        string paramsString = sb.ToString();
        // TrimEnd removes every trailing ';', including any that end the last value itself.
        paramsString = paramsString.TrimEnd(';');
        return paramsString;
    }

    #endregion

    /// <summary>
    /// Starts the Flurry and Localytics sessions with the two keys defined at the top. It does not
    /// touch the session race counters, which SessionStarted resets.
    /// </summary>
    public static void Initialize()
    {
        Flurry.startSession(FLURRY_ID);
        LocalyticsAndroid.startSession(LOCALYTICS_ID);
    }

    #region In-game Event Loggers

    /// <summary>
    /// Records a completed store purchase from a tuple whose First is an offer id or a game element
    /// id and whose Third says which. For game elements it also raises the coin or jade spent total
    /// and logs the type-specific success event. When LogInAppPurchase left a first-purchase marker
    /// in local storage, it consumes the marker and logs FirstMonetaryPurchase and FirstPurchase.
    /// </summary>
    public static void LogInGameItemPurchaseSuccess(Tuple<string, string, bool> itemTuple)
    {
        var isOffer = itemTuple.Third;
        if (isOffer)
        {
            var offerId = itemTuple.First;
            Offer offer = null;
            // A null offer list and a missing match both fall through to the id-only event below.
            if (NinjumpAPI.Offers != null)
            {
                offer = NinjumpAPI.Offers.FirstOrDefault(o => o.Id == offerId);
            }

            if (offer != null)
            {
                // Cost is the offer's Cost followed directly by its Currency, so 4.99 and "USD"
                // give "4.99USD".
                LogEvent(Events.StoreSpecialOfferSuccess
                    , new Dictionary<string, string>()
                        {
                            {GameEvents.Parameters.OfferId_Custom,offerId},
                            {GameEvents.Parameters.Cost_Custom,string.Format("{0}{1}",offer.Cost,offer.Currency)}
                });
            }
            else
            {
                LogEvent(Events.StoreSpecialOfferSuccess, new Dictionary<string, string>() { { GameEvents.Parameters.OfferId_Custom, offerId } });
            }
        }
        else
        {
            var id = itemTuple.First;
            var gameElement = GameElementManager.GetGameElementById(id);

            // Marker written by LogInAppPurchase for a first dollar purchase. It is tested for
            // null and empty just below.
            var firstDollarPurchaseTypeLocally = LocalStorage.Instance.GetStringOrDefault("first_dollar_purchase_type");
            // True only for a non-null, non-empty marker, meaning this call must also report the
            // first purchase.
            var shouldLogFirstMoneyPurchaseLocally = firstDollarPurchaseTypeLocally != null
                                            && firstDollarPurchaseTypeLocally != string.Empty
                                            && firstDollarPurchaseTypeLocally != string.Empty;

            // Stays "-" when the element type matches no branch below, so FirstPurchase still has
            // a value.
            var appendMessageToFirstPurchase = "-"; /*prepend dash (-) given there is no default value*/
            // Only the first currency entry counts. A jade price raises JadeSpent and a coin price
            // raises CoinsSpent by the value cast to int, before the events below read those
            // totals, so the logged spend includes this purchase.
            if (gameElement.Currency[0].Type == "jade")
            {
                PlayerInteractionEvents.IncrementJadeSpent((int)gameElement.Currency[0].Value);
            }
            else if (gameElement.Currency[0].Type == "coin")
            {
                PlayerInteractionEvents.IncrementCoinsSpent((int)gameElement.Currency[0].Value);
            }

            // For colors the character is the element's Parent, and the color's ColorValue is
            // turned into a loggable name through CharacterColor.CharacterColorConstants. An empty
            // name is reported as "NA".
            if (gameElement.Type == "color")
            {
                var gameElementCharacter = gameElement.Parent;
                if (gameElementCharacter != null)
                {
                    var character = CharacterManager.GetCharacterById(gameElement.Parent.Id);

                    if (character != null)
                    {
                        var characterColor = character.GetCharacterColourById(gameElement.Id);
                        var theColor = characterColor.ColorValue;
                        var colorToBeSentInEventLog = CharacterColor.CharacterColorConstants[theColor];

                        if (string.IsNullOrEmpty(colorToBeSentInEventLog))
                            colorToBeSentInEventLog = "NA";

                        LogEvent(Events.StoreAvatarColorSuccess, new Dictionary<string, string> { { Parameters.Type_Custom, character.ShortName }, { Parameters.AvatarColor_Custom, colorToBeSentInEventLog } });
                        if (shouldLogFirstMoneyPurchaseLocally)
                        {
                            // Builds "color_<short name>_<color name>" from the same constants
                            // lookup used for the event above.
                            appendMessageToFirstPurchase = string.Format("color_{0}_{1}", character.ShortName, CharacterColor.CharacterColorConstants[characterColor.ColorValue]);
                        }
                    }
                }

            }
            else if (gameElement.Type == "character")
            {
                // Character purchases are reported under StoreAvatarColorSuccess with only Type
                // set, to the character's short name.
                var character = CharacterManager.GetCharacterById(gameElement.Id);
                LogEvent(Events.StoreAvatarColorSuccess, new Dictionary<string, string> { { Parameters.Type_Custom, character.ShortName } });
                if (shouldLogFirstMoneyPurchaseLocally)
                {
                    // Builds "avatar_<short name>" as the first-purchase description.
                    appendMessageToFirstPurchase = string.Format("avatar_{0}", character.ShortName);

                }
            }
            else if (gameElement.Type == "cardpacks")
            {
                // Goes through the format overload so the StoreCardsPackSuccessFormat parameter
                // list applies. A pack value of 3 logs "Store-Cards-3PackSuccess".
                LogEvent(Events.StoreCardsPackSuccessFormat, gameElement.Value.ToString(), new Dictionary<string, string>());
                if (shouldLogFirstMoneyPurchaseLocally)
                {
                    // The description is the same formatted event name that was just logged.
                    appendMessageToFirstPurchase = string.Format(Events.StoreCardsPackSuccessFormat, gameElement.Value.ToString());

                }
            }
            else if (gameElement.Type == "coin")
            {
                // A coin element of value 500 logs "Store-Coins500-Success" with that format's
                // parameter list.
                LogEvent(Events.StoreCoinsSuccessFormat, gameElement.Value.ToString(), new Dictionary<string, string>());
                if (shouldLogFirstMoneyPurchaseLocally)
                {
                    appendMessageToFirstPurchase = string.Format(Events.StoreCoinsSuccessFormat, gameElement.Value.ToString());

                }
            }
            else if (gameElement.Type == "jade")
            {
                // A jade element of value 100 logs "Store-Jade100-Success"; this is also the text
                // LogInAppPurchase stores as the marker.
                LogEvent(Events.StoreJadeSuccessFormat, gameElement.Value.ToString(), new Dictionary<string, string>());
                if (shouldLogFirstMoneyPurchaseLocally)
                {
                    appendMessageToFirstPurchase = string.Format(Events.StoreJadeSuccessFormat, gameElement.Value.ToString());
                }
            }
            else if (gameElement.Type == "taunt")
            {
                // The taunt cost is reported as "50C" for coin taunts and "1J" for any other
                // currency type, rather than read from the element's price.
                var taunt = TauntPackManager.GetTauntById(gameElement.Id);
                LogEvent(Events.StoreTauntsSuccess, new Dictionary<string, string>
                {
                    {Parameters.TauntId_Custom,taunt.Id},
                    {Parameters.Cost_Custom,taunt.CurrencyType == "coin" ? "50C" : "1J"}
                });

                if (shouldLogFirstMoneyPurchaseLocally)
                {
                    appendMessageToFirstPurchase = string.Format("taunt_{0}_{1}", taunt.Id, taunt.CurrencyType == "coin" ? "50C" : "1J");
                }
            }

            // The marker is cleared before the two events are logged, so a later purchase does not
            // report a first purchase again.
            if (shouldLogFirstMoneyPurchaseLocally)
            {
                LocalStorage.Instance.SetString("first_dollar_purchase_type", string.Empty);

                // Type holds the marker text from LogInAppPurchase, such as
                // "Store-Jade100-Success", and For holds the item description built above.
                LogEvent(GameEvents.Events.FirstMonetaryPurchase, new Dictionary<string, string>
                {
                    {Parameters.Type_Custom,firstDollarPurchaseTypeLocally},
                    {Parameters.PurchaseMadeFor_Custom,appendMessageToFirstPurchase }
                });

                // FirstPurchase carries the item description as its Type.
                LogEvent(
                    GameEvents.Events.FirstPurchase,
                    new Dictionary<string, string> { { Parameters.Type_Custom, appendMessageToFirstPurchase } }
                );
            }
        }
    }

    /// <summary>
    /// Handles a real-money purchase and ignores empty ids. Offers are logged and also sent to
    /// Kochava. For jade elements the dollar purchase count decides: at exactly 1, the formatted
    /// jade success name is stored as a marker and nothing is logged here, leaving
    /// LogInGameItemPurchaseSuccess to report it as the first purchase. At any other count the
    /// marker is cleared and the jade success event is logged and sent to Kochava. Other element
    /// types, and unknown ids, log nothing here.
    /// </summary>
    public static void LogInAppPurchase(string inAppGameElementId, bool isOffer)
    {
        if (string.IsNullOrEmpty(inAppGameElementId))
            return;

        if (isOffer)
        {
            LogEvent(Events.StoreSpecialOfferSuccess, new Dictionary<string, string>() { { Parameters.OfferId_Custom, inAppGameElementId } });
            // The offer event goes to Kochava through the reachability-checked path, in addition
            // to the LogEvent call above.
            SendEventToKochava(Events.StoreSpecialOfferSuccess, new Dictionary<string, string>() { { Parameters.OfferId_Custom, inAppGameElementId } });
        }
        else
        {
            var gameElement = GameElementManager.GetGameElementById(inAppGameElementId);
            if (gameElement != null
                && gameElement.Type == "jade")
            {
                // A count of exactly 1 is treated as the first purchase; 0, or 2 and above, takes
                // the else branch.
                var dollarPurchaseCount = PlayerInteractionEvents.TotalDollarPurchasesCount;

                /*The first money purchase is checked for dollar purchases, because coin and taunt purchases are not legitimate to this.
                   * Jade are the only purcases in paltform (other than special offers) have some dollar value attached to it*/
                bool shouldLogFirstMoneyPurchase = dollarPurchaseCount == 1;

                if (shouldLogFirstMoneyPurchase)
                {
                    // A jade element of value 100 stores "Store-Jade100-Success" for the next
                    // LogInGameItemPurchaseSuccess to consume.
                    LocalStorage.Instance.SetString("first_dollar_purchase_type", string.Format(GameEvents.Events.StoreJadeSuccessFormat, gameElement.Value.ToString()));
                }
                else
                {
                    // Clearing here means a marker left from an earlier purchase is not reported
                    // later as a first purchase.
                    LocalStorage.Instance.SetString("first_dollar_purchase_type", string.Empty);

                    LogEvent(
                        GameEvents.Events.StoreJadeSuccessFormat,
                        gameElement.Value.ToString(),
                        new Dictionary<string, string>()
                    );

                    // Sent through the format path so the jade format's parameter list is filled
                    // before the name is formatted.
                    SendEventToKochava(
                        GameEvents.Events.StoreJadeSuccessFormat,
                        gameElement.Value.ToString(),
                        new Dictionary<string, string>()
                    );
                }
            }
        }
    }

    /// <summary>
    /// Logs StorePurchaseFailed with a Type that identifies the item: "Offer-&lt;id&gt;" for
    /// offers, or the element's value, type and id for game elements.
    /// </summary>
    public static void LogPurchaseFailed(string inAppGameElementId, bool isOffer = false)
    {
        if (isOffer)
        {
            var gameElement_ = string.Format("Offer-{0}", inAppGameElementId);

            GameEvents.LogEvent(GameEvents.Events.StorePurchaseFailed
                    , new Dictionary<string, string>()
                        {
                                {GameEvents.Parameters.Type_Custom,  gameElement_} /*Type of purchase item*/
                        }
                );
        }
        else
        {
            var gameElement = GameElementManager.GetGameElementById(inAppGameElementId);
            // Value and Type are joined with no separator before the dash, so value 500, type
            // "coin" and id "c1" give "500coin-c1".
            string typeParameter = string.Format("{0}{1}-{2}"
                , gameElement.Value
                , gameElement.Type
                , gameElement.Id
                );

            GameEvents.LogEvent(GameEvents.Events.StorePurchaseFailed
                    , new Dictionary<string, string>()
                        {
                                {GameEvents.Parameters.Type_Custom, typeParameter} /*Type of purchase item*/
                        }
                );
        }
    }

    #endregion

    #region Session Starting and Ending

    /// <summary>
    /// Zeroes the three race counters. SessionEnded reports whatever has accumulated since.
    /// </summary>
    public static void SessionStarted()
    {
        practiceRaceCount = 0;
        friendsRaceCount = 0;
        quickRaceCount = 0;
	}

    /// <summary>
    /// Logs AppGoesToBG with the counters as "prac(p);quick(q);friends(f)", for example
    /// "prac(2);quick(0);friends(4)". The counters are not reset here, so without a new
    /// SessionStarted call the next report includes these races too.
    /// </summary>
    public static void SessionEnded()
    {
        LogEvent(Events.AppGoesToBG, new Dictionary<string, string>
        {
            { Parameters.RacesPlayedInSession, string.Format("prac({0});quick({1});friends({2})", practiceRaceCount, quickRaceCount, friendsRaceCount) }
        });
	}

	#endregion

	#region Race Mode Events

	/// <summary>
	/// Logs the mode-specific start event for "p", "f" or "q" and raises that mode's counter, then
	/// logs the generic RaceInit for every type. Any other type string skips the specific event and
	/// the counter but still logs RaceInit.
	/// </summary>
	public static void LogRaceInitEvent(string m_RaceType, int position)
	{
		// The start position is passed explicitly, so it overrides the starting_pos lookup in
		// GetParameterValue.
		var startPosParam = new Dictionary<string, string>
			{
				{ Parameters.StartPositionInRace_Custom, position.ToString() }
			};

		if (m_RaceType == "p")
		{
			LogEvent(Events.RaceInitPractice, startPosParam);
			// Counted at start and again at finish, so one completed practice race adds 2 to the
			// session count.
			practiceRaceCount++;
		}
		else if (m_RaceType == "f")
		{
			LogEvent(Events.RaceInitWithFriends, startPosParam);
			friendsRaceCount++;
		}
		else if (m_RaceType == "q")
		{
			LogEvent(Events.RaceInitQuick, startPosParam);
			quickRaceCount++;
		}

		// Counts the other Photon players whose custom property "ib" converts to true. Players
		// without the key count as humans.
		int botCount = 0;
		foreach (PhotonPlayer otherPlayer in PhotonNetwork.otherPlayers)
		{
			var playerProperties = otherPlayer.customProperties;
			if (playerProperties.ContainsKey("ib"))
			{
				// Convert.ToBoolean accepts bool values and the strings "True" and "False"; other
				// text throws FormatException.
				bool isBot = Convert.ToBoolean(playerProperties["ib"]);
				if (isBot)
				{
					botCount++;
				}
			}
		}

		// The player count assumes four slots, so one bot among the others gives NP "3". The full
		// race type name comes from RaceType.RaceTypeFullStringWithType.
		LogEvent(Events.RaceInit, new Dictionary<string, string>
			{
				{ Parameters.Type_Custom, RaceType.RaceTypeFullStringWithType(m_RaceType) },
				{ Parameters.NoOfPlayers_Custom, (4 - botCount).ToString() },
				{ Parameters.StartPositionInRace_Custom, position.ToString() }
			});
	}

	/// <summary>
	/// Mirrors LogRaceInitEvent for the end of a race. The mode-specific event receives the raw
	/// one-letter type, while the generic RaceFinish receives the full name. Both carry the
	/// finishing position, which overrides the "0" auto-fill.
	/// </summary>
	public static void LogRaceFinishEvent(string m_RaceType, int position)
	{
		// One dictionary is shared by the three mode branches. Only one of them runs, so the
		// filling done by LogEvent touches it once.
		var raceResultParams = new Dictionary<string, string>
			{
				{ Parameters.Type_Custom, m_RaceType },
				{ Parameters.PositionInRace_Custom, position.ToString() }
			};

		if (m_RaceType == "p")
		{
			LogEvent(Events.RaceFinishPractice, raceResultParams);
			// Raised again here after the start event already counted this race, so the session
			// summary counts each finished race twice.
			practiceRaceCount++;
		}
		else if (m_RaceType == "f")
		{
			LogEvent(Events.RaceFinishFriends, raceResultParams);
			friendsRaceCount++;
		}
		else if (m_RaceType == "q")
		{
			LogEvent(Events.RaceFinishQuick, raceResultParams);
			quickRaceCount++;
		}

		// Bots are counted again from the players in the room at finish time, so the count can
		// differ from the one logged at race start.
		int botCount = 0;
		foreach (PhotonPlayer otherPlayer in PhotonNetwork.otherPlayers)
		{
			var playerProperties = otherPlayer.customProperties;
			if (playerProperties.ContainsKey("ib"))
			{
				bool isBot = Convert.ToBoolean(playerProperties["ib"]);
				if (isBot)
				{
					botCount++;
				}
			}
		}

		// The generic finish event gets its own dictionary, so its auto-filled values are read
		// fresh after the mode-specific event was sent.
		LogEvent(Events.RaceFinish, new Dictionary<string, string>
			{
				{ Parameters.Type_Custom, RaceType.RaceTypeFullStringWithType(m_RaceType) },
				{ Parameters.NoOfPlayers_Custom, (4 - botCount).ToString() },
				{ Parameters.PositionInRace_Custom, position.ToString() }
			});
	}

	#endregion
}
