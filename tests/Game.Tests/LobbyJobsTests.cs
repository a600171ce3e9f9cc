using UnityEngine;
using UnityEngine.Headless;
using Xunit;

// Jobs 21-24: leagues, race selection, online lobby, online race start (one local client).
public class LobbyJobsTests : GameTest
{
	static string Label(string path)
	{
		return Engine.FindActive(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void LeaguesJoinShowsRankingAndCountdown()
	{
		BootAndRegister("leaguer");
		Assert.Null(Engine.FindActive("m_LeaguesButton"));
		// Leagues open at level 4, which a race's 450 xp gives.
		NinjumpAPI.RaceEnd("room1", 1, 450, 60f, 0, 0, null, null);
		Run("wait 1");
		Engine.LoadScene("MainMenu");
		Run("wait 2", "tap m_LeaguesButton", "wait 3");
		Assert.Equal("1", Label("m_PlayersGrid/m_LeagueItemPrefab(Clone)/m_Rank"));
		Assert.Contains("h : ", Label("LeaguesScript/m_TimeLeft"));
		Run("tap m_FriendsTab", "wait 2");
		Assert.Equal("Leaguer", Label("m_PlayersGrid/m_LeaderboardFriendItemPrefab(Clone)/Name"));

		// After a logout the next player gets their own calendar and joins a league: the earlier player's row, then theirs.
		Run("tap m_BackButton", "wait 2", "tap m_SettingsButton", "tap m_LogoutButton", "wait 14", "tap m_ReturningPlayerButton",
			"type m_UsernameInput second", "tap m_UsernameOkButton", "wait 2");
		Assert.Equal("Day 1 Reward", Label("m_DailyRewardsPanel/m_Title"));
		NinjumpAPI.RaceEnd("room2", 1, 450, 60f, 0, 0, null, null);
		Run("wait 1");
		Engine.LoadScene("MainMenu");
		Run("wait 2", "tap m_LeaguesButton", "wait 4");
		Assert.Equal("Second", Engine.FindActive("m_LeagueItemPrefab(Clone)[1]").transform.Find("m_PlayerName").GetComponent<UILabel>().text);
	}

	[Fact]
	public void RaceSelectionCarouselAndPracticeMapLoads()
	{
		BootAndRegister("selector");
		Run("tap m_PlayButton", "wait 2", "tap m_NextCharacterButton", "wait 1");
		Assert.Equal("Kunoichi", Label("m_CharacterSelectionControl/m_ButtonMessage"));
		Run("drag m_CharacterSelectionControl -300 0", "wait 1");
		Assert.Equal("Samurai", Label("m_CharacterSelectionControl/m_ButtonMessage"));
		// Panda's button links Facebook; the popup closes on Panda unlocked, ready to select.
		Run("tap m_NextCharacterButton", "tap m_NextCharacterButton", "wait 1",
			"tap m_CharacterSelectionControl/m_BuyButton", "tap m_FBConnect/m_ConnectButton", "wait 2", "tap m_FBConnect/m_ConnectButton");
		Assert.Equal("SELECT", Label("m_CharacterSelectionControl/m_ActionLabel"));
		Run("tap m_PracticeButton", "tap m_Map1", "wait 3");
		Assert.Equal("Ninjump_SlopesOfAkita", Engine.LoadedScene);
	}

	[Fact]
	public void QuickRaceCreatesRoomWithPodiumAndTaunt()
	{
		BootAndRegister("racer");
		Run("tap m_PlayButton", "wait 2", "tap m_QuickRaceButton", "wait 3", "tap m_GreetingsTauntButton", "wait 1");
		Assert.True(PhotonNetwork.inRoom);
		Assert.Equal("Waiting for players to join...", Label("NetworkController/m_Status"));
		Assert.Equal("racer", Label("m_ConnectedPlayerNames0/m_PlayerName"));
		Assert.NotEqual("", Label("m_ConnectedPlayerNames0/m_SpeechBubble/m_Message"));
		Run("wait 12");
		Assert.Equal(1, PhotonNetwork.room.customProperties["ba"]);
		// A second player who joins and leaves again goes from the podium, and the wait goes on.
		Run("remote join rival Kunoichi 8e24aa", "wait 1");
		Assert.Equal("rival", Label("m_ConnectedPlayerNames1/m_PlayerName"));
		Run("remote leave rival", "wait 1");
		Assert.Null(Engine.FindActive("m_ConnectedPlayerNames1/m_PlayerName"));
		Assert.Equal("Waiting for players to join...", Label("NetworkController/m_Status"));
		Run("tap NetworkController/m_BackButton", "wait 2");
		Assert.False(PhotonNetwork.inRoom);
		Assert.Equal("RaceSelection", Engine.LoadedScene);
	}

	[Fact]
	public void FriendsRaceAloneRunsOutOfPlayersAndLeaves()
	{
		BootAndRegister("loner");
		Run("tap m_PlayButton", "wait 2", "tap m_FBRaceButton", "wait 3", "tap m_StartGameButton", "wait 32");
		Assert.Equal("Disconnected from Server!", Label("NetworkController/m_Popup/m_BodyText"));
		Run("tap NetworkController/m_Popup/m_PositiveButton", "wait 2");
		Assert.Equal("RaceSelection", Engine.LoadedScene);
	}

	// Job 24's start, shared with the results tests: a second player joins the registered player's quick room and the
	// master's Go loads the map. The remote runs no code here: its client's part comes from the start program's remote
	// commands - it joins; on the InstantiatePlayer RPC its racer arrives; its map load is reported. Returns its racer.
	internal static PlayerController StartOnlineRace(string rival)
	{
		Run("tap m_PlayButton", "wait 2", "tap m_QuickRaceButton", "wait 3", "remote join " + rival + " Kunoichi 8e24aa",
			"tap m_StartGameButton", "wait 18", "remote racer " + rival, "wait 3", "remote loaded " + rival);
		return NetManager.instance.m_PlayerControllerList.Find(p => !p.photonView.isMine);
	}

	// Job 24: a quick race with a second player in the room runs from the lobby's Go to the race on the map.
	[Fact]
	public void QuickRaceWithSecondPlayerLoadsMapAndStartsRace()
	{
		BootAndRegister("master");
		PlayerController rival = StartOnlineRace("rival");
		PlayerController racer = GameManager.Instance.m_IngameHumanPlayer;
		Assert.True(racer is NetworkedPlayerController && racer.photonView.isMine && !rival.photonView.isMine && rival.CompareTag("Ghost"));
		Assert.Equal(LevelManager.GetLevelInfoByLevelNumber(NetManager.instance.GetCurrentLevelNumberFromRoom()).MapName.ToString(), Engine.LoadedScene);
		float startX = racer.transform.position.x;
		Run("wait 8");
		// Both loads counted: the master gave the finish line a view id of its own (scene ids are below 1000).
		Assert.True(((WinningPoint)Object.FindObjectOfType(typeof(WinningPoint))).photonView.viewID >= PhotonNetwork.MAX_VIEW_IDS);
		Assert.True(racer.m_bStartEngine);
		Assert.True(racer.transform.position.x > startX);
		// The rival's racer follows the position (and speed) its client sends in its view's update.
		Run("remote send rival 3000,0,0 0,0,0", "wait 1");
		Assert.Equal(3000f, rival.transform.position.x, 0.1f);
		Run("remote send rival 5000,0,0 600,0,0", "wait 1");
		Assert.InRange(rival.transform.position.x, 5500f, 5700f);
		// The rival's client leaves mid-race: the race's own code ends it for the one left.
		Run("remote leave rival", "wait 1");
		Assert.False(PhotonNetwork.inRoom);
		Assert.Equal("Game ended because all other players were disconnected!", Label("HUDManager/m_PopUpWindow/m_BodyText"));
		// Back leaves the race for race selection and pauses nothing there.
		Run("key Escape", "wait 3");
		Assert.Equal("RaceSelection", Engine.LoadedScene);
		Assert.False(AudioListener.pause);
	}

	// Job 23 cards: arriving from the podium's card tutorial the card select popup opens; its OK enters the room, and
	// an owned card ticked fills the podium's first power slot, marked, one fewer shown, sent as a player property.
	[Fact]
	public void QuickRaceCardSelectPopupThenCardEquipped()
	{
		BootAndRegister("carder");
		NinjumpAPI.RaceEnd("room1", 1, 150, 60f, 0, 0, null, null);
		NinjumpAPI.Player.Cards.AddCard("IGA-002", 2);
		NinjumpAPI.Player.Cards.AddCard("IGA-008", 1);
		SceneManager.VIA_SCENE = "PodiumCardTutorial";
		Run("tap m_PlayButton", "wait 2", "tap m_QuickRaceButton", "wait 3");
		Assert.NotNull(Engine.FindActive("NetworkController/m_CardSelectPopup"));
		Assert.False(PhotonNetwork.inRoom);
		Run("tap m_CardSelectOkButton", "wait 3", "tap m_SpecialPowers1", "wait 1");
		Assert.Null(Engine.FindActive("NetworkController/m_CardSelectPopup"));
		Assert.True(PhotonNetwork.inRoom);
		Assert.Equal("sheild", Engine.FindActive("m_ConnectedPlayerNames0/m_Power_01").GetComponent<UISprite>().spriteName);
		Assert.True(Engine.FindActive("m_SpecialPowers1/m_CheckMark").GetComponent<UISprite>().enabled);
		Assert.Equal("1", Label("m_SpecialPowers1/m_CardCountBadge/m_CardCount"));
		Assert.Equal((int)PowerUpType.Shield, PhotonNetwork.player.customProperties["p1"]);
		// A card the player holds none of stays unticked.
		Run("tap m_SpecialPowers0", "wait 1");
		Assert.False(Engine.FindActive("m_SpecialPowers0").GetComponent<UIToggle>().value);
		// A coin multiplier card is kept as its own (the race start reports it used).
		Run("tap m_SpecialPowers7", "wait 1");
		Assert.True(NetManager.instance.Tripler);
		Assert.False(NetManager.instance.Doubler);
	}

	// Job 21: a race's xp reaching level 4 unlocks leagues (GFL-001) on the client (the menu shows its button from then).
	[Fact]
	public void LevelFourFromRaceEndUnlocksLeagues()
	{
		BootAndRegister("climber");
		Assert.False(PlayerProfile.IsLeagueUnlocked);
		NinjumpAPI.RaceEnd("room1", 1, 300, 60f, 0, 0, null, null);
		Run("wait 1");
		Assert.Equal(4, PlayerLevelManager.CurrentPlayerLevel.Level);
		Assert.True(PlayerProfile.IsLeagueUnlocked);
	}
}
