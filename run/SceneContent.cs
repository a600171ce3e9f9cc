// What the scene files hold that blank placeholders cannot stand for: the items of the lists the code indexes (podium
// slots, lobby cards, colour swatches) and the numbers on the map buttons. Runs inside the scene builder, so what it
// makes are placeholders too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class SceneContent
{
	// "Script.field" -> the items the scene holds in that list (for lobby cards: each card's power).
	static readonly Dictionary<string, string[]> Lists = new Dictionary<string, string[]>
	{
		{ "CharacterSelectCarouselControl.m_ColorPickers", new[] { "0", "1", "2", "3" } },
		{ "StoreScene.m_ColorPickers", new[] { "0", "1", "2", "3" } },
		{ "StoreScene.m_CoinItems", new[] { "0", "1", "2" } },
		{ "StoreScene.m_JadeItems", new[] { "0", "1", "2", "3", "4", "5" } },
		{ "StoreScene.m_ManualTauntPacks", new[] { "0", "1", "2", "3", "4" } },
		{ "StoreScene.m_AutoTauntPacks", new[] { "0", "1", "2", "3", "4" } },
		{ "StoreScene.m_MyCards", new[] { "card_superrun", "card_shield", "card_rocket", "card_portal", "card_punchbox", "card_egg", "card_doubler", "card_tripler", "card_fourplay" } },
		{ "NetworkController.m_ConnectedPlayerNames", new[] { "0", "1", "2", "3" } },
		{ "LobbyTutorial.m_ConnectedPlayerNames", new[] { "0", "1", "2", "3" } },
		{ "NetworkController.m_SpecialPowers", new[] { "SuperRun", "Shield", "HomingRocket", "PortalGun", "Trap", "Egg", "Doubler", "Tripler", "Fourplay" } },
		{ "AssetManager.m_FrontCharacterSkeletons", new[] { "ClassicFrontSkeletonData", "KunoichiFrontSkeletonData", "SamuraiFrontSkeletonData", "MonkFrontSkeletonData", "PandaFrontSkeletonData" } },
		{ "GameOverScene.m_BackgroundImages", new[] { "Default" } },
		{ "GameOverScene.m_XPLabels", new[] { "0", "1", "2", "3", "4" } },
		{ "GameOverScene.m_PlayersAnimatedSprite", new[] { "0", "1", "2", "3" } },
		{ "GameOverScene.m_PlayerIndicators", new[] { "0", "1", "2", "3" } },
		{ "GameOverScene.m_PlayerSpeechBubbles", new[] { "0", "1", "2", "3" } },
		{ "GameOverScene.m_PlayerResultItems", new[] { "0", "1", "2", "3" } },
		{ "PicSetter.m_UiFaces", new[] { "face_01" } },
		{ "ConnectedPlayersWidget.m_SpawnParticles", new[] { "Default" } },
	};

	// "Script.field": objects the scene holds hidden until the code shows them (popups; for a script, its object).
	static readonly HashSet<string> Hidden = new HashSet<string>
	{
		"NetworkController.m_CardSelectPopup", "NetworkController.m_NoFriendsTutorial", "NetworkController.m_FBIntroPopup",
		"NetworkController.m_MapSelection", "RaceSelectionSceneScript.m_MapSelection",
		"NetworkController.m_Popup", "NetworkController.m_CoinsTradePopup", "NetworkController.PurchaseLoading",
		"RaceSelectionSceneScript.m_Popup", "RaceSelectionSceneScript.m_CoinsTradePopup", "RaceSelectionSceneScript.PurchaseLoading",
		"MainMenu.m_UpdateNotes", "MainMenu.m_MultiplayerUnlockedPopup", "MainMenu.m_DailyRewardsPanel",
		"MainMenu.m_FriendsCenter",
		"MainMenu.m_SettingsGroup", "MainMenu.m_Credits", "MainMenu.m_FBConnectedPopup", "MainMenu.m_MismatchPopup",
		"MainMenu.m_SharePopup", "MainMenu.m_WatchVideoLoading", "MainMenu.m_LeaguesButton",
		"MainMenu.m_Popup", "MainMenu.PurchaseLoading", "MainMenu.m_PowersIntro",
		"DailyRewardsScript.m_CoinsTradePopup", "DailyRewardsScript.PurchaseLoading", "DailyRewardsScript.m_CharacterPanel",
		"DailyRewardsScript.m_BoxPanel",
		"DailyRewardItemCharacterScript.m_ClaimedText",
		"StoreScene.m_SpecialOfferLoadingPanel", "StoreScene.PurchaseLoading", "StoreScene.m_CoinsTradePopup", "StoreScene.m_Popup",
		"StoreScene.m_SpecialOfferSuccessPanel", "StoreScene.m_CardDetails", "StoreScene.m_NoOffersScreen", "StoreScene.m_FBConnect",
		"StoreScene.m_CostumesButtonBadge",
		"StoreUIMyCharacter.m_FreeTag", "TauntInfoPrefab.Checked", "CharacterSelectCarouselControl.m_FBConnect",
		"GameOverScene.m_SharePopup", "GameOverScene.m_WatchVideoButton_Small", "GameOverScene.m_WatchVideoButton_Big",
		"GameOverScene.m_WatchVideoPracticeButton_Small", "GameOverScene.m_WatchVideoPracticeButton_Big",
		"GameOverScene.m_AddFriendsButton1", "GameOverScene.m_AddFriendsButton2", "GameOverScene.m_AddFriendsButton3", "GameOverScene.m_AddFriendsButton4",
		"GameOverScene.m_LeagueIntroPopup", "GameOverScene.m_JoinLeaguePopup", "GameOverScene.m_JoinLeagueLoader", "GameOverScene.m_ProfileEditPanel", "GameOverScene.m_CardPackPanel",
		"GameOverScene.m_SenseiTutorial", "GameOverScene.m_BoostCards", "GameOverScene.m_BuyCards", "GameOverScene.m_SingleCardUnlock",
		"GameOverScene.PurchaseLoading", "GameOverScene.m_SpecialOffersButton_Small", "GameOverScene.m_SpecialOffersButton_Big",
		"GameOverScene.m_ChangeProfilePicButton", "GameOverScene.m_Popup", "GameOverScene.m_CoinsTradePopup",
		"HUDManager.m_PauseMenu", "HUDManager.m_SpeedPower", "HUDManager.m_DoubleSpeedPower", "HUDManager.m_ShurikenPower",
		"HUDManager.m_DoubleShurikenPower", "HUDManager.m_RocketPower", "HUDManager.m_DoubleRocketPower", "HUDManager.m_ShieldPower",
		"HUDManager.m_DoubleShieldPower", "HUDManager.m_PortalPower", "HUDManager.m_DoublePortalPower", "HUDManager.m_TimeFreezePower",
		"HUDManager.m_MegaTrapPower", "HUDManager.m_TrapPower",
		"StoreScene.m_CardsLockedButton", "StoreScene.m_OffersLockedButton",
		"MainMenu.m_SotreButtonBadge", "GameOverScene.m_LeagueRank", "GameOverScene.m_LevelUpParticle",
		"LeagueItemPrefab.m_SelectedIcon", "LeagueItemPrefab.m_YouIcon", "LeaderboardFriendItemPrefab.m_SelectedIcon",
		"LeaderboardFriendItemPrefab.m_YouIcon", "WinningLeagueItemPrefab.m_YouIcon",
		"StoreScene.m_SpecialOfferImage", "StoreScene.m_SpecialOfferImageOverlay", "StoreScene.m_SpecialOfferBuyButton",
		"StoreScene.m_SpecialOfferCancelButton", "StoreScene.m_SpecialOfferTitle", "StoreScene.m_SpecialOfferTitleBG",
		"StoreScene.m_SpecialOfferCharacterPanel",
		"CoinsHudScript.m_Popup", "GameOverScene.m_TutorialCompletetionSection", "GameOverScene.m_SinglePlayerResults",
		"GameOverScene.m_SenseiMessageRaceOnline", "GameOverScene.m_RaceOnlineLabel", "GameOverScene.m_RaceEndCallToActionWidget",
	};

	// "Script.field": fields the scene leaves empty (the code sets them; a row's list, by PopulateItem).
	static readonly HashSet<string> Empty = new HashSet<string>
	{
		"MainMenu.m_HelpScript", "FriendsPlayItemPrefab.m_FriendsPanel", "FriendRequestItemPrefab.m_FriendsPanel",
		"GameInvitePrefab.m_GameInviteList",
	};

	// "Script.field" (a prefab, or an object) -> the script the prefab holds, its parts as Hidden and Empty say (the
	// privacy button holds its tween).
	static readonly Dictionary<string, Type> PrefabScripts = new Dictionary<string, Type>
	{
		{ "StoreScene.m_MyCharacterPrefab", typeof(StoreUIMyCharacter) },
		{ "StoreScene.m_TauntItemPrefab", typeof(TauntInfoPrefab) },
		{ "DailyRewardsScript.m_DRCharacterPrefab", typeof(DailyRewardItemCharacterScript) },
		{ "LeaguesScript.m_LeagueItemPrefab", typeof(LeagueItemPrefab) },
		{ "LeaguesScript.m_LeaderboardFriendItemPrefab", typeof(LeaderboardFriendItemPrefab) },
		{ "GameOverScene.m_WinningLeagueItemPrefab", typeof(WinningLeagueItemPrefab) },
		{ "FriendsEditPopupScript.m_FriendItemPrefab", typeof(FriendsPlayItemPrefab) },
		{ "FriendsEditPopupScript.m_FriendRequestItemPrefab", typeof(FriendRequestItemPrefab) },
		{ "GameInvitesPopupScript.m_GameInviteItemPrefab", typeof(GameInvitePrefab) },
		{ "MainMenu.m_PrivacyPolicy", typeof(TweenAlpha) },
	};

	// "Script.field" -> "Script.field": the object (for a list, each item) is a child of that one (the results' taunt
	// buttons sit in their group, the menu's settings buttons in the settings group, the race's Home and Resume in the
	// pause menu, a popup's own buttons and pictures in the popup, the colour swatches in their row, the store's parts in
	// their screen: a hidden screen hides them).
	static readonly Dictionary<string, string> Parents = new Dictionary<string, string>
	{
		{ "StoreScene.m_ColorPickers", "StoreScene.m_ColorSelection" },
		{ "CharacterSelectCarouselControl.m_ColorPickers", "CharacterSelectCarouselControl.m_ColorSelection" },
		{ "MainMenu.m_RateButton", "MainMenu.m_SharePopup" },
		{ "MainMenu.m_ShareCloseButton", "MainMenu.m_SharePopup" },
		{ "MainMenu.m_ShareFBButton", "MainMenu.m_SharePopup" },
		{ "MainMenu.m_ShareTwitterButton", "MainMenu.m_SharePopup" },
		{ "MainMenu.m_ShareSMSButton", "MainMenu.m_SharePopup" },
		{ "MainMenu.m_ShareEmailButton", "MainMenu.m_SharePopup" },
		{ "GameOverScene.m_RateButton", "GameOverScene.m_SharePopup" },
		{ "GameOverScene.m_ShareCloseButton", "GameOverScene.m_SharePopup" },
		{ "MainMenu.m_FBConnectPopupOkButton", "MainMenu.m_FBConnectedPopup" },
		{ "MainMenu.m_FBConnectedPopupWithPanda", "MainMenu.m_FBConnectedPopup" },
		{ "MainMenu.m_FBConnectedPopupWithoutPanda", "MainMenu.m_FBConnectedPopup" },
		{ "GameOverScene.m_SingleCardOkButton", "GameOverScene.m_SingleCardUnlock" },
		{ "GameOverScene.m_LeagueIntroButton", "GameOverScene.m_LeagueIntroPopup" },
		{ "GameOverScene.m_JoinLeagueButton", "GameOverScene.m_JoinLeaguePopup" },
		{ "GameOverScene.m_JoinLeagueLoader", "GameOverScene.m_JoinLeaguePopup" },
		{ "GameOverScene.m_ProfileEditConnectButton", "GameOverScene.m_ProfileEditPanel" },
		{ "GameOverScene.m_ProfileEditCloseButton", "GameOverScene.m_ProfileEditPanel" },
		{ "GameOverScene.m_CardPackBuyButton", "GameOverScene.m_CardPackPanel" },
		{ "GameOverScene.m_CardPackCloseButton", "GameOverScene.m_CardPackPanel" },
		{ "DailyRewardsScript.m_BoxButton", "DailyRewardsScript.m_BoxPanel" },
		{ "DailyRewardsScript.m_CharacterCloseButton", "DailyRewardsScript.m_CharacterPanel" },
		{ "MainMenu.m_SoundButton", "MainMenu.m_SettingsGroup" },
		{ "MainMenu.m_SoundFxButton", "MainMenu.m_SettingsGroup" },
		{ "MainMenu.m_DoneButton", "MainMenu.m_SettingsGroup" },
		{ "MainMenu.m_GameCenterButton", "MainMenu.m_SettingsGroup" },
		{ "MainMenu.m_PrivacyPolicy", "MainMenu.m_SettingsGroup" },
		{ "MainMenu.m_CreditsButton", "MainMenu.m_SettingsGroup" },
		{ "MainMenu.m_RemoveAdsButton", "MainMenu.m_SettingsGroup" },
		{ "MainMenu.m_RestorePurchasesButton", "MainMenu.m_SettingsGroup" },
		{ "MainMenu.m_EmailSupportButton", "MainMenu.m_SettingsGroup" },
		{ "MainMenu.m_LogoutButton", "MainMenu.m_SettingsGroup" },
		{ "HUDManager.m_HomeButton", "HUDManager.m_PauseMenu" },
		{ "HUDManager.m_ResumeButton", "HUDManager.m_PauseMenu" },
		{ "GameOverScene.m_GreetingsTauntButton", "GameOverScene.m_TauntButtons" },
		{ "GameOverScene.m_SaveFaceTauntButton", "GameOverScene.m_TauntButtons" },
		{ "GameOverScene.m_InsultTauntButton", "GameOverScene.m_TauntButtons" },
		{ "GameOverScene.m_FarewellTauntButton", "GameOverScene.m_TauntButtons" },
		{ "StoreScene.m_JadesButton", "StoreScene.m_StoreSelection" },
		{ "StoreScene.m_CoinsButton", "StoreScene.m_StoreSelection" },
		{ "StoreScene.m_CostumesButton", "StoreScene.m_StoreSelection" },
		{ "StoreScene.m_CardsButton", "StoreScene.m_StoreSelection" },
		{ "StoreScene.m_TauntsButton", "StoreScene.m_StoreSelection" },
		{ "StoreScene.m_SpecialOfferButton", "StoreScene.m_StoreSelection" },
		{ "StoreScene.m_CardsLockedButton", "StoreScene.m_StoreSelection" },
		{ "StoreScene.m_OffersLockedButton", "StoreScene.m_StoreSelection" },
		{ "StoreScene.m_CostumesButtonBadge", "StoreScene.m_StoreSelection" },
		{ "StoreScene.m_CharacterItemsList", "StoreScene.m_CharacterScreen" },
		{ "StoreScene.m_CharacterNameAndButton", "StoreScene.m_CharacterScreen" },
		{ "StoreScene.m_CharacterSelectButton", "StoreScene.m_CharacterScreen" },
		{ "StoreScene.m_ColorSelection", "StoreScene.m_CharacterScreen" },
		{ "StoreScene.m_CardItemsList", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CardPacks", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CardsAnimation", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CardPack3CoinsButton", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CardPack6CoinsButton", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CardPack9CoinsButton", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CardPack6RareMessage", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CardPack9RareMessage", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CardDetails", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_PackOf3", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_PackOf6", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_PackOf9", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_MyCardsButton", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CoinItemsGrid", "StoreScene.m_CoinsScreen" },
		{ "StoreScene.m_CoinItems", "StoreScene.m_CoinsScreen" },
		{ "StoreScene.m_JadeItemsGrid", "StoreScene.m_JadesScreen" },
		{ "StoreScene.m_JadeItems", "StoreScene.m_JadesScreen" },
		{ "StoreScene.m_ManualTauntPacks", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_AutoTauntPacks", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_EquipTauntButton", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_TauntsScrollContent", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_CharacterAndTauntContent", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_ManualTabButton", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_AutoTabButton", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_ManualTauntPacksContent", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_AutoTauntPacksContent", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_TauntPackArrow", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_MyCards", "StoreScene.m_MyCardsScreen" },
		{ "StoreScene.m_MyCardDetails", "StoreScene.m_MyCardsScreen" },
		{ "StoreScene.m_MyCardLabelDetails", "StoreScene.m_MyCardsScreen" },
		{ "StoreScene.m_MyCardsBuyButton", "StoreScene.m_MyCardsScreen" },
		{ "StoreScene.m_SpecialOfferImageOverlay", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOfferBuyButton", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOfferCancelButton", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOfferTitleBG", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOfferCharacterPanel", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOfferLoadingPanel", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOfferSuccessPanel", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_NoOffersScreen", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOfferSuccessCharacter", "StoreScene.m_SpecialOfferSuccessPanel" },
		{ "StoreScene.m_SpecialOfferSuccessButton", "StoreScene.m_SpecialOfferSuccessPanel" },
		{ "StoreScene.m_SpecialOfferCard1", "StoreScene.m_SpecialOfferSuccessPanel" },
		{ "StoreScene.m_SpecialOfferCard2", "StoreScene.m_SpecialOfferSuccessPanel" },
		{ "MainMenu.m_CreditsCloseButton", "MainMenu.m_Credits" },
		{ "MainMenu.m_FriendsCenterCloseButton", "MainMenu.m_FriendsCenter" },
		{ "MainMenu.m_MultiplayerUnlockedOkButton", "MainMenu.m_MultiplayerUnlockedPopup" },
		{ "MainMenu.m_PowersIntroNextButton", "MainMenu.m_PowersIntro" },
		{ "MainMenu.m_UpdateNotesOkButton", "MainMenu.m_UpdateNotes" },
		{ "DailyRewardsScript.m_CharacterLoader", "DailyRewardsScript.m_CharacterPanel" },
		{ "NetworkController.m_MapCloseButton", "NetworkController.m_MapSelection" },
		{ "NetworkController.m_MapSelectionContent", "NetworkController.m_MapSelection" },
		{ "RaceSelectionSceneScript.m_MapCloseButton", "RaceSelectionSceneScript.m_MapSelection" },
		{ "RaceSelectionSceneScript.m_MapSelectionContent", "RaceSelectionSceneScript.m_MapSelection" },
		{ "NetworkController.m_CardSelectOkButton", "NetworkController.m_CardSelectPopup" },
		{ "NetworkController.m_FBIntroLoginButton", "NetworkController.m_FBIntroPopup" },
		{ "NetworkController.m_FBIntroCloseButton", "NetworkController.m_FBIntroPopup" },
		{ "NetworkController.m_NoFriendsTutorialOkButton", "NetworkController.m_NoFriendsTutorial" },
		{ "GameOverScene.m_SenseiTutorialContent", "GameOverScene.m_SenseiTutorial" },
		{ "GameOverScene.m_SenseiTutorialHideButton", "GameOverScene.m_SenseiTutorial" },
		{ "GameOverScene.m_BoostCardsContent", "GameOverScene.m_BoostCards" },
		{ "GameOverScene.m_BoostCardsOkButton", "GameOverScene.m_BoostCards" },
		{ "GameOverScene.m_BuyCardsContent", "GameOverScene.m_BuyCards" },
		{ "GameOverScene.m_BuyCardsStep1", "GameOverScene.m_BuyCards" },
		{ "GameOverScene.m_BuyCardsStep2", "GameOverScene.m_BuyCards" },
		{ "GameOverScene.m_BuyCardsOkButton", "GameOverScene.m_BuyCards" },
		{ "GameOverScene.m_SingleCardUnlockContent", "GameOverScene.m_SingleCardUnlock" },
	};

	// "Script.field" (an object) -> "Script.field" (a script): the object holds that script, as the popup holds its own.
	static readonly Dictionary<string, string> Holds = new Dictionary<string, string>
	{
		{ "MainMenu.m_DailyRewardsPanel", "MainMenu.m_DailyRewardsScript" },
	};

	// "Script.field" (a script) -> "Script.field" (an object): the script's object sits inside that object (the friends list
	// and the race invites inside the friends centre, the Facebook button and the bot box inside the settings group, the
	// hourly bonus's labels inside their parts, a screen's or popup's labels, pictures and lists inside it, each loading
	// label inside its loading popup).
	static readonly Dictionary<string, string> Inside = new Dictionary<string, string>
	{
		{ "HourlyBonusScript.m_RewardText", "HourlyBonusScript.m_RewardContent" },
		{ "HourlyBonusScript.m_TimerText", "HourlyBonusScript.m_TimerContent" },
		{ "HourlyBonusScript.m_DoneButtonText", "HourlyBonusScript.m_DoneButton" },
		{ "MainMenu.m_FacebookButton", "MainMenu.m_SettingsGroup" },
		{ "MainMenu.m_BotCheckBox", "MainMenu.m_SettingsGroup" },
		{ "MainMenu.m_FriendsPanel", "MainMenu.m_FriendsCenter" },
		{ "MainMenu.m_GameInvitesPopup", "MainMenu.m_FriendsCenter" },
		{ "StoreScene.m_CardsLockedButtonText", "StoreScene.m_CardsLockedButton" },
		{ "StoreScene.m_OffersLockedButtonText", "StoreScene.m_OffersLockedButton" },
		{ "StoreScene.m_CharacterDragablePanel", "StoreScene.m_CharacterScreen" },
		{ "StoreScene.m_CharacterDetails", "StoreScene.m_CharacterScreen" },
		{ "StoreScene.m_CharacterGlowAndShadow", "StoreScene.m_CharacterScreen" },
		{ "StoreScene.m_CardItemsGrid", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CardClippedPanel", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CardDragablePanel", "StoreScene.m_CardsScreen" },
		{ "StoreScene.m_CardDetailsTexture", "StoreScene.m_CardDetails" },
		{ "StoreScene.m_TauntPacksScroll", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_TauntPacksPanel", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_TauntPacksGrid", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_TauntsScroll", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_TauntsPanel", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_TauntsGrid", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_TauntsCharacter", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_Speech", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_TauntPriceIcon", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_TauntPrice", "StoreScene.m_TauntsScreen" },
		{ "StoreScene.m_MyCard", "StoreScene.m_MyCardsScreen" },
		{ "StoreScene.m_MyCardLabel", "StoreScene.m_MyCardsScreen" },
		{ "StoreScene.m_SpecialOfferImage", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOfferTitle", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOffersScrollView", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOffersGrid", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOffersScrollPanel", "StoreScene.m_SpecialOffersScreen" },
		{ "StoreScene.m_SpecialOfferSuccessMessage", "StoreScene.m_SpecialOfferSuccessPanel" },
		{ "StoreScene.m_SpecialOfferLoading", "StoreScene.m_SpecialOfferLoadingPanel" },
		{ "StoreScene.m_SpecialOfferCharacter", "StoreScene.m_SpecialOfferCharacterPanel" },
		{ "StoreScene.m_SpecialOfferPrice", "StoreScene.m_SpecialOfferBuyButton" },
		{ "StoreScene.m_SpecialOfferPriceIcon", "StoreScene.m_SpecialOfferBuyButton" },
		{ "MainMenu.PurchaseLoadingLabel", "MainMenu.PurchaseLoading" },
		{ "StoreScene.PurchaseLoadingLabel", "StoreScene.PurchaseLoading" },
		{ "NetworkController.PurchaseLoadingLabel", "NetworkController.PurchaseLoading" },
		{ "RaceSelectionSceneScript.PurchaseLoadingLabel", "RaceSelectionSceneScript.PurchaseLoading" },
		{ "GameOverScene.PurchaseLoadingLabel", "GameOverScene.PurchaseLoading" },
		{ "DailyRewardsScript.PurchaseLoadingLabel", "DailyRewardsScript.PurchaseLoading" },
		{ "MainMenu.m_CreditsScroll", "MainMenu.m_Credits" },
		{ "MainMenu.m_MultiplayerUnlockedName", "MainMenu.m_MultiplayerUnlockedPopup" },
		{ "DailyRewardsScript.m_CharactersScrollView", "DailyRewardsScript.m_CharacterPanel" },
		{ "DailyRewardsScript.m_CharactersGrid", "DailyRewardsScript.m_CharacterPanel" },
		{ "GameOverScene.m_SenseiTutorialMessage", "GameOverScene.m_SenseiTutorial" },
		{ "GameOverScene.m_BoostCard1", "GameOverScene.m_BoostCards" },
		{ "GameOverScene.m_BoostCard2", "GameOverScene.m_BoostCards" },
		{ "GameOverScene.m_BoostCard3", "GameOverScene.m_BoostCards" },
		{ "GameOverScene.m_BCCard1", "GameOverScene.m_BuyCards" },
		{ "GameOverScene.m_BCCard2", "GameOverScene.m_BuyCards" },
		{ "GameOverScene.m_BCCard3", "GameOverScene.m_BuyCards" },
		{ "GameOverScene.m_BCCard1Count", "GameOverScene.m_BuyCards" },
		{ "GameOverScene.m_BCCard2Count", "GameOverScene.m_BuyCards" },
		{ "GameOverScene.m_BCCard3Count", "GameOverScene.m_BuyCards" },
		{ "GameOverScene.m_BCSenseiMessage", "GameOverScene.m_BuyCards" },
		{ "GameOverScene.m_SCCard", "GameOverScene.m_SingleCardUnlock" },
		{ "GameOverScene.m_SCCount", "GameOverScene.m_SingleCardUnlock" },
		{ "GameOverScene.m_SCDescription", "GameOverScene.m_SingleCardUnlock" },
		{ "GameOverScene.m_SCTitle", "GameOverScene.m_SingleCardUnlock" },
		{ "GameOverScene.m_TutorialCompletetionMessage", "GameOverScene.m_TutorialCompletetionSection" },
		{ "GameOverScene.m_AddFriendsButton1Icon", "GameOverScene.m_AddFriendsButton1" },
		{ "GameOverScene.m_AddFriendsButton2Icon", "GameOverScene.m_AddFriendsButton2" },
		{ "GameOverScene.m_AddFriendsButton3Icon", "GameOverScene.m_AddFriendsButton3" },
		{ "GameOverScene.m_AddFriendsButton4Icon", "GameOverScene.m_AddFriendsButton4" },
	};

	// "Script.field" -> the script the notice prefab holds: the banners are prefabs, not scene objects, tagged "MainPrefab",
	// and a race invite banner leaves empty its script's Yes and No buttons and its list.
	static readonly Dictionary<string, Type> Notices = new Dictionary<string, Type>
	{
		{ "GameManager.m_GameInvitePrefab", typeof(GameInvitePrefab) },
		{ "GameManager.m_InRaceGameInvitePrefab", typeof(GameInvitePrefab) },
		{ "GameManager.m_FriendRequestPrefab", typeof(FriendRequestPrefab) },
		{ "GameManager.m_FriendOnlineNotificationPrefab", typeof(FriendOnlineNotificationPrefab) },
	};
	static readonly string[] BannerEmpty = { "m_YesButton", "m_NoButton", "m_GameInviteList" };

	// "Script.field.member" -> the value the scene gives that member of the script the field holds (the main menu's
	// friends centre lists requests and deletes friends; the lobby's invites; race selection's background spans the
	// screen); "Script.field" -> the field's own value (a hit's message shows as long as its taunt's bubble, 2 s; the
	// splash turns its five status lines over the 10 s it waits, and its tips twice).
	static readonly Dictionary<string, object> Values = new Dictionary<string, object>
	{
		{ "MainMenu.m_FriendsPanel.m_IsEditable", true },
		{ "RaceSelectionSceneScript.m_BackgroundTexture.width", Screen.width },
		{ "HUDManager.m_fConsoleWindowDisplayTime", 2f },
		{ "SplashScript.m_Background.m_MessageChangeInterval", 5f },
		{ "SplashScript.m_Background.m_BottomMessageChangeInterval", 2f },
	};

	// Resource path -> the script its prefab holds (a prefab with no data file is a blank placeholder).
	static readonly Dictionary<string, Type> Prefabs = new Dictionary<string, Type>
	{
		{ "Prefabs/InGameTutorialEndPopup", typeof(InGameTutorialEndPopupScript) },
		{ "GenericNetworkPlayer", typeof(NetworkedPlayerController) },
		{ "GenericAINetworkPlayer", typeof(AINetworkedPlayerController) },
	};

	// Resource path -> the tag its prefab holds: another device's racer is a "Ghost" (SetPlayer retags the local one).
	static readonly Dictionary<string, string> PrefabTags = new Dictionary<string, string> { { "GenericNetworkPlayer", "Ghost" } };

	// Resource path -> the script its prefab's PhotonView observes (what its racer's position updates go through).
	static readonly Dictionary<string, Type> Observed = new Dictionary<string, Type>
	{
		{ "GenericNetworkPlayer", typeof(NetworkRigidbody) },
		{ "GenericAINetworkPlayer", typeof(NetworkRigidbody) },
	};

	// The scripts on each UI scene's root: the root holds a UIPanel at depth 0, as an NGUI UI root does, and the other
	// panels the scene holds, the scroll views' own, lie above it.
	static readonly Type[] UIRoots = { typeof(SplashScript), typeof(MainMenu), typeof(StoreScene), typeof(RaceSelectionSceneScript), typeof(NetworkController), typeof(LobbyTutorial), typeof(LeaguesScript), typeof(GameOverScene), typeof(Loading), typeof(HUDManager) };

	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public;

	public static void Fill()
	{
		foreach (MonoBehaviour script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			Hide(script);
			foreach (FieldInfo field in script.GetType().GetFields(Fields))
			{
				string key = script.GetType().Name + "." + field.Name;
				if (Values.ContainsKey(key))
					field.SetValue(script, Values[key]);
				object target = field.GetValue(script);
				foreach (KeyValuePair<string, object> value in Values)
					if (target != null && value.Key.StartsWith(script.GetType().Name + "." + field.Name + "."))
						target.GetType().GetField(value.Key.Substring(value.Key.LastIndexOf('.') + 1)).SetValue(target, value.Value);
				IList list = field.GetValue(script) as IList;
				if (list != null && list.Count == 0 && !field.FieldType.IsArray)
					field.SetValue(script, FillList(script.GetType().Name + "." + field.Name, field.FieldType, Parent(script, key)));
				if (list != null && list.Count == 0 && field.FieldType.IsArray)
				{
					IList items = FillList(script.GetType().Name + "." + field.Name, typeof(List<>).MakeGenericType(field.FieldType.GetElementType()), Parent(script, key));
					Array array = Array.CreateInstance(field.FieldType.GetElementType(), items.Count);
					items.CopyTo(array, 0);
					field.SetValue(script, array);
				}
				string holder;
				if (field.GetValue(script) is GameObject && Holds.TryGetValue(script.GetType().Name + "." + field.Name, out holder))
				{
					FieldInfo held = script.GetType().GetField(holder.Substring(holder.IndexOf('.') + 1));
					UnityEngine.Object.DestroyImmediate(((Component)held.GetValue(script)).gameObject);
					held.SetValue(script, ((GameObject)field.GetValue(script)).AddComponent(held.FieldType));
					Hide((Component)held.GetValue(script));
				}
				Type notice;
				if (field.GetValue(script) is GameObject && Notices.TryGetValue(script.GetType().Name + "." + field.Name, out notice))
					field.SetValue(script, Notice((GameObject)field.GetValue(script), field.Name, notice));
				// m_Map1..m_Map8: the map buttons in the map selection, labelled with their level number.
				GameObject button = field.GetValue(script) as GameObject;
				int map;
				if (button != null && field.Name.StartsWith("m_Map") && int.TryParse(field.Name.Substring(5), out map))
				{
					button.transform.parent = Sibling(script, "m_MapSelection").transform;
					Child(button, "Label").AddComponent<UILabel>().text = map.ToString();
				}
			}
		}
		HourlyBonus();
		StoreCostumes();
		Panels();
		foreach (KeyValuePair<string, Type> prefab in Prefabs)
		{
			GameObject go = (GameObject)Resources.Load(prefab.Key, typeof(GameObject));
			if (go.GetComponents(prefab.Value).Length == 0)
				go.AddComponent(prefab.Value);
			string tag;
			if (PrefabTags.TryGetValue(prefab.Key, out tag))
				go.tag = tag;
			Type observed;
			if (Observed.TryGetValue(prefab.Key, out observed))
				go.GetComponent<PhotonView>().observed = go.GetComponent(observed);
		}
		if (Application.loadedLevelName == "Ninjump_DoubleTutorial")
			TutorialMap();
	}

	// Hides what Hidden names among a script's fields, empties what Empty names and puts what Inside and Parents name in
	// their objects; a prefab named in PrefabScripts gets its script, parts likewise.
	static void Hide(Component script)
	{
		foreach (FieldInfo field in script.GetType().GetFields(Fields))
		{
			string key = script.GetType().Name + "." + field.Name;
			Component component = field.GetValue(script) as Component;
			GameObject go = component != null ? component.gameObject : field.GetValue(script) as GameObject;
			Type prefab;
			if (go != null && PrefabScripts.TryGetValue(key, out prefab))
				Hide(go.AddComponent(prefab));
			if (go != null && Hidden.Contains(key))
				go.SetActive(false);
			if (go != null && Empty.Contains(key))
			{
				UnityEngine.Object.DestroyImmediate(go);
				field.SetValue(script, null);
			}
			string inside;
			if (go != null && (Inside.TryGetValue(key, out inside) || Parents.TryGetValue(key, out inside)))
				go.transform.parent = Sibling(script, inside).transform;
		}
	}

	// The object a script's field's object sits in: the one Parents names, else the script's own.
	static GameObject Parent(Component script, string key)
	{
		string parent;
		return Parents.TryGetValue(key, out parent) ? Sibling(script, parent) : script.gameObject;
	}

	// The object in the script's field named by "Script.field" (or "field").
	static GameObject Sibling(Component script, string key)
	{
		return (GameObject)script.GetType().GetField(key.Substring(key.IndexOf('.') + 1)).GetValue(script);
	}

	// The tutorial map: its lessons in order; along the track the zones that start the triggered ones (an AI's super run,
	// the AI held back, the power lesson, the jumper lesson), the power box and the jumper; the end popup's prefab holds
	// its script.
	static void TutorialMap()
	{
		InGameTutorialMessageHandler tutorial = UnityEngine.Object.FindObjectOfType<InGameTutorialMessageHandler>();
		tutorial.m_TutorialSteps.Add(new TutorialStep { m_TutorialType = InGameTutorialType.TUTORIAL_TYPE_JUMP, m_Message = "Tap to jump", m_NextStepDelay = 2 });
		tutorial.m_TutorialSteps.Add(new TutorialStep { m_TutorialType = InGameTutorialType.TUTORIAL_TYPE_DOUBLE_JUMP, m_Message = "Tap again in the air to double jump", m_NextStepDelay = 2 });
		tutorial.m_TutorialSteps.Add(new TutorialStep { m_TutorialType = InGameTutorialType.TUTORIAL_TYPE_COLLECT_POWER, m_Message = "Run through the box to collect a power", m_NextStepDelay = 1, m_WaitForTrigger = true });
		tutorial.m_TutorialSteps.Add(new TutorialStep { m_TutorialType = InGameTutorialType.TUTORIAL_TYPE_SHOOT, m_Message = "Tap the left side to shoot", m_NextStepDelay = 2 });
		tutorial.m_TutorialSteps.Add(new TutorialStep { m_TutorialType = InGameTutorialType.TUTORIAL_TYPE_JUMPER_JUMP, m_Message = "Run onto the jumper", m_WaitForTrigger = true });
		InGameTutorialType[] zones = { InGameTutorialType.TUTORIAL_TYPE_SPEED_RUN, InGameTutorialType.TUTORIAL_TYPE_STOP_AI, InGameTutorialType.TUTORIAL_TYPE_COLLECT_POWER, InGameTutorialType.TUTORIAL_TYPE_JUMPER_JUMP };
		for (int i = 0; i < zones.Length; i++)
		{
			GameObject zone = new GameObject(zones[i].ToString());
			zone.transform.position = new Vector3(2000 + 3000 * i, 0, 0);
			zone.AddComponent<TutorialStepTrigger>().m_TutorialType = zones[i];
		}
		new GameObject("PowerBox").AddComponent<PowerUps>().transform.position = new Vector3(8500, 0, 0);
		ShootUp jumper = new GameObject("Jumper").AddComponent<ShootUp>();
		jumper.transform.position = new Vector3(11500, 0, 0);
		jumper.m_fShootForce = Scenes.JumperForce;
	}

	// A notice prefab, kept outside the scene as Resources keeps a prefab (its placeholder in the scene goes).
	static GameObject Notice(GameObject placeholder, string name, Type type)
	{
		GameObject prefab = (GameObject)Resources.Load(name, typeof(GameObject));
		if (placeholder != prefab)
			UnityEngine.Object.DestroyImmediate(placeholder);
		if (prefab.GetComponents(type).Length > 0)
			return prefab;
		prefab.tag = "MainPrefab";
		Component script = prefab.AddComponent(type);
		foreach (string empty in BannerEmpty)
		{
			FieldInfo field = type.GetField(empty);
			if (field == null)
				continue;
			object part = field.GetValue(script);
			UnityEngine.Object.DestroyImmediate(part is Component ? ((Component)part).gameObject : (GameObject)part);
			field.SetValue(script, null);
		}
		return prefab;
	}

	// The home screen's hourly bonus popup, held hidden: it reports to the menu, and the scene's bonus button shows it
	// and starts it.
	static void HourlyBonus()
	{
		MainMenu menu = UnityEngine.Object.FindObjectOfType<MainMenu>();
		if (menu == null)
			return;
		GameObject popup = Child(menu.gameObject, "HourlyBonus");
		popup.SetActive(false);
		HourlyBonusScript bonus = popup.AddComponent<HourlyBonusScript>();
		Hide(bonus);
		UnityEngine.Object.DestroyImmediate(bonus.m_Target.gameObject);
		bonus.m_Target = menu;
		UnityEngine.Object.DestroyImmediate(bonus.m_HourlyBonusPopup);
		bonus.m_HourlyBonusPopup = popup;
		UIEventListener.Get(Child(menu.gameObject, "m_HourlyBonusButton")).onClick += go => { popup.SetActive(true); bonus.InitHourlyBonus(); };
	}

	// The store's costume row: its grid lies inside the scroll view, whose own panel clips it.
	static void StoreCostumes()
	{
		StoreScene store = UnityEngine.Object.FindObjectOfType<StoreScene>();
		if (store == null)
			return;
		store.m_CharacterItemsGrid.transform.parent = store.m_CharacterDragablePanel.transform;
		UnityEngine.Object.DestroyImmediate(store.m_CharacterClippedPanel.gameObject);
		store.m_CharacterClippedPanel = store.m_CharacterDragablePanel.GetComponent<UIPanel>();
	}

	// The scene's panels: the scroll views' at depth 1, the UI root's at depth 0.
	static void Panels()
	{
		foreach (GameObject go in UnityEngine.Headless.Engine.Objects)
			foreach (UIPanel panel in go.GetComponents<UIPanel>())
				panel.depth = 1;
		foreach (Type root in UIRoots)
		{
			Component script = (Component)UnityEngine.Object.FindObjectOfType(root);
			if (script != null)
				script.gameObject.AddComponent<UIPanel>();
		}
	}

	static IList FillList(string key, Type listType, GameObject parent)
	{
		IList list = (IList)Activator.CreateInstance(listType);
		string[] items;
		if (Lists.TryGetValue(key, out items))
			for (int i = 0; i < items.Length; i++)
				list.Add(Item(listType.GetGenericArguments()[0], parent, key.Substring(key.IndexOf('.') + 1) + i, items[i], i));
		return list;
	}

	static object Item(Type type, GameObject parent, string name, string item, int index)
	{
		if (type == typeof(string))
			return item;
		if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
		{
			UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
			asset.name = item;
			return asset;
		}
		GameObject go = Child(parent, name);
		// My Cards: each card shows the texture of its card's image.
		if (name.StartsWith("m_MyCards"))
			go.AddComponent<UITexture>().mainTexture = Resources.Load<Texture>(item);
		if (type == typeof(GameObject))
			return go;
		if (typeof(Component).IsAssignableFrom(type))
		{
			Component component = Add(go, type);
			if (component is LobbyCardItem)
			{
				// A lobby card: its count sits on a badge of its own, and its toggle reports to the lobby.
				LobbyCardItem card = (LobbyCardItem)component;
				card.m_PowerType = (PowerUpType)Enum.Parse(typeof(PowerUpType), item);
				card.m_CardCount.transform.parent = Child(go, "m_CardCountBadge").transform;
				EventDelegate.Add(card.GetComponent<UIToggle>().onChange, parent.GetComponent<NetworkController>().OnSpecialPowerCheckBoxTap);
			}
			return component;
		}
		// A serializable holder (a podium slot): its objects are children of the item's object.
		object holder = Activator.CreateInstance(type);
		foreach (FieldInfo field in type.GetFields(Fields))
		{
			if (field.FieldType == typeof(GameObject))
			{
				field.SetValue(holder, Child(go, field.Name));
				// The first podium's character is the player's own.
				if (field.Name == "m_PlayerCharacter" && index == 0)
					((GameObject)field.GetValue(holder)).tag = "Player";
			}
			else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
				field.SetValue(holder, Add(Child(go, field.Name), field.FieldType));
			else if (field.FieldType.IsEnum)
				field.SetValue(holder, Enum.Parse(field.FieldType, item));
			else if (field.FieldType == typeof(int) && field.Name == "m_Index")
				field.SetValue(holder, index);
			else if (field.FieldType == typeof(string) && field.Name == "Name")
				field.SetValue(holder, item);
			else if (field.GetValue(holder) == null && typeof(IList).IsAssignableFrom(field.FieldType) && !field.FieldType.IsArray)
				field.SetValue(holder, FillList(type.Name + "." + field.Name, field.FieldType, go));
		}
		return holder;
	}

	// Adds a script with its lists filled before it wakes, as a scene's would be.
	static Component Add(GameObject go, Type type)
	{
		go.SetActive(false);
		Component component = go.AddComponent(type);
		foreach (FieldInfo field in type.GetFields(Fields))
			if (field.GetValue(component) is IList && ((IList)field.GetValue(component)).Count == 0 && !field.FieldType.IsArray)
				field.SetValue(component, FillList(type.Name + "." + field.Name, field.FieldType, go));
		go.SetActive(true);
		return component;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}
}
