// The menu jobs through the start program: boot, registration, home screen, settings, sign-in links, help and tutorial.
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

/// <summary>
/// Drives the game's menus through the start program's text commands (tap, type, wait, drag) and
/// checks labels, sprites and static game state afterwards. Most tests boot from SplashScene and
/// may register a player. Some then restart on the same data folder to check what a second run
/// reads back. The constructor signs out of the session and both sign-in hubs, so no login carries
/// over from an earlier test.
/// </summary>
public class MenuJobsTests : GameTest
{
	/// <summary>
	/// The GameTest base constructor runs first, resetting statics, the engine and the data folder;
	/// these logouts follow it.
	/// </summary>
	public MenuJobsTests()
	{
		// The session, the sign-in stand-ins and the hubs are static: each test starts as a new process would.
		NinjumpAPI.Logout();
		GameHubManager.Facebook.Logout();
		GameHubManager.GooglePlay.Logout();
		GameHubManager.IgnoreGameCenter = false;
	}

	// A second run of the program on the same data folder.
	private static void Restart()
	{
		// Only the engine is reset; DataDir and GAME_DATA_DIR set by GameTest stay, so the saved
		// profile is read again, and the session is dropped so the boot does not reuse the first
		// run's.
		Engine.Reset();
		NinjumpAPI.Logout();
		Scenes.Register();
		Boot();
	}

	private static string Label(string path)
	{
		return Engine.FindActive(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void BootFillsTheProgressBarThenLoadsMainMenu()
	{
		// The splash is loaded directly instead of through Boot, so the progress bar can be read
		// mid-load; the 2 and then 12 waits end on the main menu.
		Engine.LoadScene("SplashScene");
		Run("wait 2");
		SplashScript splash = Object.FindObjectOfType<SplashScript>();
		Assert.InRange(splash.m_ProgressBar.fillAmount, 0.05f, 0.5f);
		Assert.Equal("CONNECTING...", splash.m_LoadingText.text);
		Run("wait 12");
		Assert.Equal("MainMenu", Engine.LoadedScene);
	}

	[Fact]
	public void RegisteringTheSuggestedNameIsShownAndKeptForTheNextRun()
	{
		Boot();
		Run("tap m_ReturningPlayerButton", "wait 1");
		// The popup pre-fills a suggested name, and OK without typing registers that name.
		string suggested = Engine.FindActive("m_UsernameInput").GetComponent<UIInput>().text;
		Assert.False(string.IsNullOrEmpty(suggested));
		Run("tap m_UsernameOkButton", "wait 2");
		Assert.Equal(suggested, PlayerProfile.Username);

		// The name on the home widget and the missing login popup must come from the profile saved
		// in the first run.
		Restart();
		Assert.Equal(suggested, Label("m_PlayerInfoWidget/m_PlayerName"));
		Assert.Null(Engine.FindActive("m_UserLoginPopup/m_UsernameOkButton"));
	}

	[Fact]
	public void HomeScreenShowsNameLevelCoinsVersionAndBadges()
	{
		BootAndRegister("homeninja");
		// The checks run on the second run, so the labels shown are those read back from the data
		// folder.
		Restart();
		Assert.Equal("homeninja", Label("m_PlayerInfoWidget/m_PlayerName"));
		Assert.Equal(PlayerLevelManager.CurrentPlayerLevel.Level.ToString(), Label("m_PlayerInfoWidget/m_LevelNumber"));
		Assert.Equal(PlayerProfile.Coins.ToString(), Label("m_CoinsHud/m_Coins"));
		Assert.StartsWith("V 1.2 #", Label("MainMenu/m_VersionNumber"));
		// No friend requests: the invites badge is hidden.
		Assert.Null(Engine.FindActive("MainMenu/m_InvitesCount"));
	}

	[Fact]
	public void SettingsToggleSoundAndBotThenLogoutClearsTheData()
	{
		BootAndRegister("settingsninja");
		// Each tap flips one setting; the button sprites, Settings flags and GameManager.PlayAsAI
		// must all reflect the flip.
		Run("tap m_SettingsButton", "tap m_SoundButton", "tap m_SoundFxButton", "tap m_BotCheckBox");
		Assert.Equal("Sound_Off", Engine.FindActive("m_SoundButton").GetComponentInChildren<UISprite>().spriteName);
		Assert.Equal("SoundFX_Off", Engine.FindActive("m_SoundFxButton").GetComponentInChildren<UISprite>().spriteName);
		Assert.False(Settings.IsBackgroundMusicOn);
		Assert.False(Settings.IsSoundFxOn);
		Assert.True(GameManager.Instance.PlayAsAI);

		// Logout goes straight to SplashScene; after 14 more waits the main menu shows an
		// unregistered profile with 0 coins.
		Run("tap m_LogoutButton", "wait 1");
		Assert.Equal("SplashScene", Engine.LoadedScene);
		Run("wait 14");
		Assert.Equal("MainMenu", Engine.LoadedScene);
		Assert.False(PlayerProfile.IsRegistered);
		Assert.Equal("0", Label("m_CoinsHud/m_Coins"));
	}

	[Fact]
	public void FacebookAndGooglePlayLinkToThePlayerOnTheServer()
	{
		BootAndRegister("linkninja");
		Run("tap m_SettingsButton", "tap m_FacebookButton", "wait 2");
		Assert.Equal("Your Facebook account is now linked.", Label("m_AccountLinkedMessage"));
		Assert.True(GameHubManager.Facebook.IsLinked);

		// Dismisses the linked message, reopens settings and links Google Play through the Game
		// Center button.
		Run("tap m_AccountLinkedOkButton", "tap m_SettingsButton", "tap m_GameCenterButton", "wait 2");
		Assert.Equal("Your Google Play account is now linked.", Label("m_AccountLinkedMessage"));
		Assert.True(GameHubManager.GooglePlay.IsLinked);
		Player owner = null;
		// The backend answers on a later frame, so owner is read only after wait 1; finding
		// linkninja shows the Google Play id was stored with this player.
		NinjumpAPI.GetPlayerByGooglePlayId(GooglePlayGamesSDK.PlayerId, p => owner = p);
		Run("wait 1");
		Assert.Equal("linkninja", owner.Username);

		// Tapped again while linked, the Facebook button disconnects.
		Run("tap m_SettingsButton", "tap m_FacebookButton");
		Assert.False(GameHubManager.Facebook.IsLoggedIn);
	}

	[Fact]
	public void HelpStartsTheTutorialLobbyWithThreeAIRacersThenTheTutorialMap()
	{
		Boot();
		Run("tap m_HelpButton", "wait 1");
		// ResetStatics puts this counter back before each test, so the value counts only this
		// test's tap.
		Assert.Equal(1, PlayerInteractionEvents.TutorialControlsPopupShownCount);
		Run("tap MainMenu/GameHelpPrefab(Clone)/m_NextButton", "wait 5");
		Assert.Equal("LobbyTutorial", Engine.LoadedScene);
		// The tutorial lobby is filled with AI racers; 10 more waits take it to the tutorial
		// level's map.
		Assert.Equal(3, GameManager.Instance.m_LobbyPlayers.FindAll(p => p.isAIPlayer).Count);
		Run("wait 10");
		Assert.Equal(LevelManager.GetTutorialLevel.MapName, Engine.LoadedScene);
	}

	[Fact]
	public void SignInWithoutASessionShowsTheNoConnectionPopup()
	{
		// Boot without registering leaves no session, so the Facebook button shows the No
		// Connection popup and never signs in.
		Boot();
		Run("tap m_SettingsButton", "tap m_FacebookButton");
		Assert.Equal("No Connection", Label("MainMenu/m_Popup/m_HeaderText"));
		Assert.False(GameHubManager.Facebook.IsLoggedIn);
	}

	// A Facebook id linked to another player: the mismatch popup offers that player; yes switches to it, no signs out.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void FacebookLinkedToAnotherPlayerShowsTheMismatchPopup(bool accept)
	{
		BootAndRegister("firstninja");
		// firstninja links Facebook and logs out; the 14 waits cover the return through
		// SplashScene to the main menu.
		Run("tap m_SettingsButton", "tap m_FacebookButton", "wait 2", "tap m_SettingsButton", "tap m_LogoutButton", "wait 14");
		Run("tap m_ReturningPlayerButton", "type m_UsernameInput secondninja", "tap m_UsernameOkButton", "wait 2");
		// The logout signed out of Facebook too: the first tap signs in.
		Run("tap m_SettingsButton", "tap m_FacebookButton", "wait 1");
		Assert.Equal("FACEBOOK ID IN USE", Label("m_MismatchPopup/m_HeaderText"));

		Run("tap MainMenu/m_MismatchPopup/" + (accept ? "m_PositiveButton" : "m_NegativeButton"), "wait 14");
		Assert.Equal(accept ? "firstninja" : "secondninja", PlayerProfile.Username);
		Assert.Equal(accept, GameHubManager.Facebook.IsLoggedIn);
	}
}
