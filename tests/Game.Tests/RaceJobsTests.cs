using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

// Jobs 25-29 through the start program's commands, as run/examples/race.txt drives them.
public class RaceJobsTests : GameTest
{
	// The runner is the root object; the minimap's icon of the same name comes first in the scene.
	const string Runner = "/GenericPlayer(Clone)";

	static string Label(string path)
	{
		return Engine.FindActive(path).GetComponent<UILabel>().text;
	}

	static void StartPractice(string map)
	{
		Run("tap m_PlayButton", "wait 2", "tap m_PracticeButton", "tap " + map, "wait 3");
	}

	static void FinishRace()
	{
		Run("wait 25", "trigger WinningPoint " + Runner, "wait 10");
	}

	// Job 25: countdown, jump and land, the held power, rank, finish.
	[Fact]
	public void PracticeRaceCountsDownJumpsUsesPowerAndFinishes()
	{
		BootAndRegister("racer");
		StartPractice("m_Map1");
		Assert.Equal(LevelManager.GetLevelInfoByLevelNumber(1).MapName, Engine.LoadedScene);
		Assert.Equal(4, GameManager.Instance.m_InGamePlayers.Count);
		List<string> counts = new List<string>();
		while (!CameraControl.instance.m_RaceStarted)
		{
			string sprite = Engine.FindActive("HUDManager/m_CounterSprite").GetComponent<UISprite>().spriteName;
			if (counts.Count == 0 || counts[counts.Count - 1] != sprite)
				counts.Add(sprite);
			Run("wait 0.1");
		}
		counts.Add(Engine.FindActive("HUDManager/m_CounterSprite").GetComponent<UISprite>().spriteName);
		Assert.Equal(new[] { "2", "1", "Go" }, counts.GetRange(counts.Count - 3, 3));

		PlayerController runner = GameManager.Instance.m_IngameHumanPlayer;
		float startX = runner.transform.position.x;
		Run("wait 1", "key Space", "wait 0.2");
		Assert.True(runner.transform.position.x > startX + 100f);
		Assert.True(runner.transform.position.y > 0);
		Run("wait 1.5", "key Space", "wait 0.2");
		Assert.True(runner.transform.position.y > 0);

		Assert.Same(HUDManager.Instance.m_SpeedPower, HUDManager.Instance.m_ActivePowerIcon);
		Run("key LeftShift", "wait 2");
		Assert.Equal(PowerUpType.None, runner.m_CurrentPower.m_PowerType);
		Assert.Null(HUDManager.Instance.m_ActivePowerIcon);
		Assert.Equal("1", Label("HUDManager/m_PlayerRank"));
		Assert.Equal("st", Label("HUDManager/m_PlayerRankSuperScript"));
		// The jumper throws the runner above a double jump.
		Run("trigger Jumper " + Runner, "wait 0.5");
		Assert.True(runner.transform.position.y > 520f);

		FinishRace();
		Assert.Equal("WinningScreen", Engine.LoadedScene);
		Assert.Equal("racer", GameManager.Instance.m_TimeChart[0].m_PlayerInfo.m_sUserName);
		Assert.Equal(GameStats.XP_BY_POSITION[0], GameManager.m_PlayerStats.m_iXPEarned);
	}

	// Job 26: pause freezes the race clock, resume runs it on, Home leaves for race selection.
	[Fact]
	public void PauseStopsTimeResumeRunsOnAndHomeLeaves()
	{
		BootAndRegister("pauser");
		StartPractice("m_Map2");
		Run("wait 6", "tap m_PauseButton");
		float paused = GameTimer.instance.GetCurrentRaceTime();
		Run("wait 2");
		Assert.Equal(paused, GameTimer.instance.GetCurrentRaceTime());
		Run("tap m_ResumeButton", "wait 1");
		Assert.True(GameTimer.instance.GetCurrentRaceTime() > paused + 0.5f);
		Assert.Null(Engine.FindActive("m_HomeButton"));
		// Coming back to the app leaves the race running; leaving it pauses.
		HUDManager.Instance.gameObject.SendMessage("OnApplicationFocus", true);
		Assert.Null(Engine.FindActive("m_HomeButton"));
		HUDManager.Instance.gameObject.SendMessage("OnApplicationFocus", false);
		Assert.Equal(0f, Time.timeScale);
		Run("tap m_ResumeButton", "wait 1");
		Run("tap m_PauseButton", "tap m_HomeButton", "wait 2");
		Assert.Equal("RaceSelection", Engine.LoadedScene);
		Assert.Equal(1f, Time.timeScale);
	}

	// Job 27: help -> tutorial map; the runner's jumps tick off the jump lesson.
	[Fact]
	public void TutorialMapTicksTheJumpLesson()
	{
		BootAndRegister("trainee");
		Run("tap m_HelpButton", "wait 1", "tap MainMenu/GameHelpPrefab(Clone)/m_NextButton", "tap MainMenu/GameHelpPrefab(Clone)/m_NextButton", "wait 15");
		Assert.Equal("Ninjump_DoubleTutorial", Engine.LoadedScene);
		InGameTutorialMessageHandler tutorial = InGameTutorialMessageHandler.Instance;
		tutorial.ShowMessage("Tap to jump", InGameTutorialType.TUTORIAL_TYPE_JUMP);
		Run("key Space", "wait 1.5");
		Assert.Equal("TickMarkEnabled", tutorial.m_TickMark_01.spriteName);
		Assert.Equal("TickMarkDisabled", tutorial.m_TickMark_02.spriteName);
		Run("key Space", "wait 1.5");
		Assert.Equal("TickMarkEnabled", tutorial.m_TickMark_02.spriteName);
	}

	// Job 28: the podium lists the racers with their times and the coins; Home and Shop go where they say.
	[Theory]
	[InlineData("m_HomeButton", "MainMenu")]
	[InlineData("m_ShopButton", "Store")]
	public void ResultsShowPodiumAndTheButtonsGoWhereTheySay(string button, string scene)
	{
		BootAndRegister("winner");
		StartPractice("m_Map1");
		FinishRace();
		Run("wait 5");
		GameOverScene results = Object.FindObjectOfType<GameOverScene>();
		Assert.Equal("winner", results.m_PlayerResultItems[0].m_PlayerName.text);
		Assert.Equal("AI1", results.m_PlayerResultItems[1].m_PlayerName.text);
		Assert.Equal(PlayerProfile.Coins.ToString(), results.m_TotalCoins.text);
		// A practice race hides the taunts.
		Assert.Null(Engine.FindActive("m_GreetingsTauntButton"));
		Run("tap GameOverScene/" + button, "wait 2");
		Assert.Equal(scene, Engine.LoadedScene);
	}

	// Job 27: the tutorial map's lessons show in order (zones start the triggered ones); the finish brings the end
	// popup, whose Next goes to the main menu.
	[Fact]
	public void TutorialShowsItsStepsThenTheEndPopup()
	{
		BootAndRegister("pupil");
		Run("tap m_HelpButton", "wait 1", "tap MainMenu/GameHelpPrefab(Clone)/m_NextButton", "tap MainMenu/GameHelpPrefab(Clone)/m_NextButton", "wait 15");
		UILabel message = InGameTutorialMessageHandler.Instance.m_MessageLabel;
		Assert.Equal("Tap to jump", message.text);
		Run("key Space", "wait 1.5", "key Space", "wait 3.5");
		Assert.Equal("Tap again in the air to double jump", message.text);
		Run("trigger TUTORIAL_TYPE_COLLECT_POWER " + Runner, "trigger PowerBox " + Runner, "wait 3");
		Assert.Equal("Tap the left side to shoot", message.text);
		Run("key LeftShift", "wait 3");
		Assert.Equal(PowerUpType.None, GameManager.Instance.m_IngameHumanPlayer.m_CurrentPower.m_PowerType);
		Run("trigger WinningPoint " + Runner, "wait 12");
		Run("tap InGameTutorialEndPopup(Clone)/m_NextButton", "wait 3");
		Assert.Equal("MainMenu", Engine.LoadedScene);
	}

	// Jobs 28-29 follow an online race: job 24's start with a second player, then the finish line. The remote's client
	// reports its racer's finish (at 21 s, or 40 s after the player's) with WinningPoint's UpdatePlayerPodiumData RPC.
	static GameOverScene FinishOnlineRace(bool rivalFirst)
	{
		LobbyJobsTests.StartOnlineRace("rival");
		Run("wait 30");
		if (rivalFirst)
			Run("remote finish rival 21");
		Engine.Trigger(WinningPoint.instance.gameObject, GameManager.Instance.m_IngameHumanPlayer.gameObject);
		if (!rivalFirst)
			Run("remote finish rival 40");
		Run("wait 25");
		return Object.FindObjectOfType<GameOverScene>();
	}

	// Job 28: from 460 xp (level 4, leagues open) a win's 40 xp counts up from the server's race end to level 5, whose
	// card unlock pops up; level 4's medals for 1st show as medals and trophies; the coins total is the player's.
	// An earlier practice race's results are gone and count nothing.
	[Fact]
	public void OnlineResultsCountXPAndLevelUp()
	{
		BootAndRegister("climber");
		NinjumpAPI.RaceEnd("room1", 1, 450, 60f, 0, 0, null, null);
		StartPractice("m_Map1");
		FinishRace();
		Run("wait 5", "tap GameOverScene/m_HomeButton", "wait 3");
		GameOverScene results = FinishOnlineRace(false);
		Assert.Equal(500, PlayerProfile.XP);
		Assert.All(results.m_XPLabels, label => Assert.Equal("8 xp", label.text));
		Assert.Equal("5", results.m_Level.text);
		Assert.True(results.IsUserLeveledUp);
		Assert.Equal("Punch Box", Label("GameOverScene/m_SingleCardUnlock/m_SCTitle"));
		Assert.Equal("6", results.m_MedalsLabel.text);
		Assert.Equal("6", results.m_TrophiesLabel.text);
		Assert.Equal(PlayerProfile.Coins.ToString(), results.m_TotalCoins.text);
		// The unlock's OK goes on to the league: its first race explains the medals.
		Assert.NotNull(Engine.FindActive("GameOverScene/m_SingleCardUnlock"));
		Run("tap GameOverScene/m_SingleCardUnlock/m_SingleCardOkButton", "wait 1");
		Assert.Null(Engine.FindActive("GameOverScene/m_SingleCardUnlock"));
		Assert.NotNull(Engine.FindActive("GameOverScene/m_SenseiTutorial"));
		Assert.Equal("When you're in a league you also\nwin medals.", results.m_SenseiTutorialMessage.text);
	}

	// Job 28: Race again from an online podium goes back to the lobby, where the next race starts.
	[Fact]
	public void OnlineRaceAgainStartsTheNextRace()
	{
		BootAndRegister("again");
		FinishOnlineRace(false);
		Run("tap GameOverScene/m_MultiplayerReplayButton", "wait 3", "remote join rival Kunoichi 8e24aa", "tap m_StartGameButton", "wait 18",
			"remote racer rival", "wait 3", "remote loaded rival", "wait 8");
		Assert.True(GameManager.Instance.m_IngameHumanPlayer.m_bStartEngine);
	}

	// Job 29: second behind the rival (a player registered on this device before, as run/examples/online.txt has it),
	// the greeting taunt shows in the player's podium slot and the rival's add-friend button sends it a friend request.
	[Fact]
	public void OnlineResultsTauntAndAddAFriend()
	{
		BootAndRegister("rival");
		Run("tap m_SettingsButton", "tap m_LogoutButton", "wait 12", "tap m_ReturningPlayerButton", "type m_UsernameInput social", "tap m_UsernameOkButton", "wait 2");
		GameOverScene results = FinishOnlineRace(true);
		Run("tap m_TauntButtons/m_GreetingsTauntButton", "wait 1");
		Assert.Equal(1, results.m_PlayerIndex);
		Assert.Equal(PlayerProfile.TauntGreet.Taunt, Label("m_PlayerSpeechBubbles1/m_Message"));
		Run("tap GameOverScene/m_AddFriendsButton1", "wait 2", "tap GameOverScene/m_HomeButton", "wait 3", "tap m_SettingsButton", "tap m_LogoutButton", "wait 12",
			"tap m_ReturningPlayerButton", "type m_UsernameInput rival", "tap m_UsernameOkButton", "wait 2");
		string requests = null;
		NinjumpDashAPIClient.RequestFriendRequests("rival", NinjumpAPI.SessionId, r => requests = SimpleJson.SimpleJson.SerializeObject(r["requests"]));
		Run("wait 1");
		Assert.Contains("\"su\":\"social\"", requests);
	}
}
