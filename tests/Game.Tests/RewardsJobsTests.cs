// Jobs 7-11, 30, 31: daily and hourly rewards, video ads for coins, remove ads, share and rate, the event log,
// interstitial ads - through the main menu and the game's own scripts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so the constructor runs before every test. It resets
/// static state that outlives the engine's reset and sends engine log output into m_Log. Dispose
/// puts the earlier sink back.
/// </summary>
public class RewardsJobsTests : GameTest, IDisposable
{
	/// <summary>
	/// Every message logged during one test, in order. The remove-ads, share and analytics tests
	/// assert on these lines instead of on UI state.
	/// </summary>
	readonly List<string> m_Log = new List<string>();
	/// <summary>
	/// The sink that was set before this test started, kept so that Dispose can restore it.
	/// </summary>
	readonly Action<string, LogType> m_Sink = Engine.LogSink;

	public RewardsJobsTests()
	{
		// A new run starts at the root scene with no calendar cached (statics outlive the engine's reset).
		SceneManager.PopScenesTill(SceneManager.ROOT_SCENE);
		// Both cached calendars must be empty, or the main menu would show a calendar left over
		// from an earlier test. The API's copy is cleared through its property by reflection.
		DailyRewardsScript.Rewards = null;
		typeof(NinjumpAPI).GetProperty("DailyRewards").SetValue(null, null);
		// Only the message text is kept; the log type is dropped.
		Engine.LogSink = (message, type) => m_Log.Add(message);
	}

	public void Dispose()
	{
		Engine.LogSink = m_Sink;
	}

	static MainMenu Menu
	{
		get { return UnityEngine.Object.FindObjectOfType<MainMenu>(); }
	}

	/// <summary>
	/// Unlike the race tests' Label, this reads the first UILabel on the object or any of its
	/// children. That lets a button's caption be read through the button's own path.
	/// </summary>
	static string Label(string path)
	{
		return Engine.FindActive(path).GetComponentInChildren<UILabel>().text;
	}

	[Fact]
	public void DailyRewardCalendarOpensAndTheClaimAddsTheDayToCoins()
	{
		BootAndRegister("dailyninja");
		// The calendar lists twenty days.
		Assert.Equal(20, Engine.FindActive("m_DailyRewardsPanel/m_List").transform.childCount);
		Assert.Equal("Day 1 Reward", Label("m_DailyRewardsPanel/m_Title"));

		Run("tap m_DailyRewardsPanel/m_Button", "wait 3");
		// A newly registered player starts with 500 coins, as the event row in the analytics test
		// shows. Day one's reward is therefore 25, giving 525.
		Assert.Equal(525, PlayerProfile.Coins);
		Assert.Equal("525", Label("m_CoinsHud/m_Coins"));
		Assert.Equal("Done", Label("m_DailyRewardsPanel/m_Button"));

		// One claim a day: the server refuses a second one.
		string refused = null;
		// A second claim is sent straight to the API, outside the UI. It returns an error message,
		// and the later tap on Done closes the panel without adding coins.
		NinjumpAPI.ClaimDailyRewards((items, message) => refused = message);
		Run("wait 1", "tap m_DailyRewardsPanel/m_Button");
		Assert.False(string.IsNullOrEmpty(refused));
		Assert.Equal(525, PlayerProfile.Coins);
		Assert.Null(Engine.FindActive("m_DailyRewardsPanel"));
	}

	[Fact]
	public void DayTwentyOffersCharactersAndClaimsOneFree()
	{
		BootAndRegister("twentyninja");
		string file = Path.Combine(DataDir, "backend.json");
		JsonNode store = JsonNode.Parse(File.ReadAllText(file));
		// Setting DaysClaimed to 19 in the backend's store file puts this player on day twenty.
		// The calendar caches are cleared again so the reloaded menu fetches the edited data.
		store["Players"]["twentyninja"]["DaysClaimed"] = 19;
		File.WriteAllText(file, store.ToJsonString());
		DailyRewardsScript.Rewards = null;
		typeof(NinjumpAPI).GetProperty("DailyRewards").SetValue(null, null);
		Engine.LoadScene("MainMenu");
		// A returning player sees the update notes first; the calendar opens from its button.
		Run("wait 2", "tap m_UpdateNotesOkButton", "tap m_DailyRewardsButton", "wait 2");
		Assert.Equal("View", Label("m_DailyRewardsPanel/m_Button"));

		Run("tap m_DailyRewardsPanel/m_Button", "wait 2");
		Assert.NotNull(Engine.FindActive("m_DailyRewardsPanel/m_CharacterPanel"));
		Transform grid = Engine.FindActive("m_DailyRewardsPanel/m_CharacterPanel/m_CharactersGrid").transform;
		// Day twenty offers three characters. Claiming the first one disables the buttons of the
		// others.
		Assert.Equal(3, grid.childCount);
		DailyRewardItemCharacterScript first = grid.GetChild(0).GetComponent<DailyRewardItemCharacterScript>();
		UICamera.Tap(first.m_Button);
		Run("wait 2");
		Assert.True(first.m_ClaimedText.activeSelf);
		Assert.False(grid.GetChild(1).GetComponent<DailyRewardItemCharacterScript>().m_Button.activeSelf);
		Assert.Contains(first.m_RewardItem.CharacterId, NinjumpAPI.Player.UnlockedContent);
	}

	[Fact]
	public void HourlyBonusIsWonThenCountsDownToTheNextHour()
	{
		BootAndRegister("hourlyninja");
		Run("tap m_HourlyBonusButton", "wait 1");
		HourlyBonusScript bonus = UnityEngine.Object.FindObjectOfType<HourlyBonusScript>();
		Assert.Equal("YOU WON 50 COINS", bonus.m_RewardText.text);

		Run("tap HourlyBonus/m_DoneButton", "wait 2");
		// 500 starting coins plus the 50 won gives 550.
		Assert.Equal(550, PlayerProfile.Coins);
		Assert.Equal("DONE", bonus.m_DoneButtonText.text);
		Assert.True(bonus.m_TimerContent.activeSelf);
		Assert.False(bonus.m_RewardText.gameObject.activeInHierarchy);
		// The timer counts toward the next hour, so right after the claim it reads 59 minutes and
		// some seconds.
		Assert.StartsWith("59m", bonus.m_TimerText.text);
		Run("tap HourlyBonus/m_DoneButton");
		Assert.Null(Engine.FindActive("HourlyBonus"));
		Run("tap m_HourlyBonusButton", "wait 1");
		// Reopening within the hour goes straight to the timer, without a new reward.
		Assert.True(bonus.m_TimerContent.activeInHierarchy);

		// Within the hour the server gives nothing more.
		bool claimed = true;
		NinjumpAPI.ClaimHourlyReward((status) => claimed = status);
		Run("wait 1");
		Assert.False(claimed);
		Assert.Equal(550, PlayerProfile.Coins);
	}

	[Fact]
	public void WatchedVideoAdAddsCoins()
	{
		BootAndRegister("videoninja");
		Run("tap m_WatchVideoButton", "wait 3");
		Assert.Equal(525, PlayerProfile.Coins);
		Assert.Equal("525", Label("m_CoinsHud/m_Coins"));
	}

	[Fact]
	public void VideoAdWithoutSessionGivesNothing()
	{
		// The value starts non-empty so the assertion can tell that the callback ran and passed an
		// empty or null currency. If the callback never ran, "none" would remain and the test
		// would fail.
		string currency = "none";
		// No player is registered in this test, so there is no session.
		NinjumpAPI.VideoAdWatched(0, (type, amount) => currency = type);
		Engine.RunSeconds(1);
		Assert.True(string.IsNullOrEmpty(currency));
	}

	[Fact]
	public void RemoveAdsUnpaidKeepsAdsAndPaidTurnsThemOff()
	{
		BootAndRegister("adsninja");
		// Without a payment the Remove Ads purchase is cancelled, and Restore Purchases only
		// raises an alert. Both outcomes are checked through the captured log.
		Run("tap m_SettingsButton", "tap m_RemoveAdsButton", "wait 1", "tap m_RemoveAdsButton", "wait 2", "tap m_RestorePurchasesButton");
		Assert.Contains(m_Log, (line) => line.Contains("remove_ads cancelled"));
		Assert.Contains(m_Log, (line) => line.Contains("ShowAlert Restore Purchases"));
		Assert.False(Settings.IsAdDisabled);
		Assert.NotNull(Engine.FindActive("m_RemoveAdsButton"));

		// The paid flag and the restore item are static, so the finally block puts them back even
		// when the tap fails. Later tests then start unpaid.
		BillingStore.SetPaidForTests(true);
		try
		{
			Run("tap m_RemoveAdsButton", "wait 3");
		}
		finally
		{
			BillingStore.SetPaidForTests(false);
			Store.RemoveAdRestoreItem = null;
		}
		Assert.True(Settings.IsAdDisabled);
		Assert.Null(Engine.FindActive("m_RemoveAdsButton"));
		// With ads off the game goes on at once after a race, with no ad.
		bool resumed = false;
		AdHandler.ShowGameInterstitial(() => resumed = true);
		// The callback has already run when ShowGameInterstitial returns, with no frame in
		// between.
		Assert.True(resumed);
	}

	[Fact]
	public void ShareAndRateRequestsAreLogged()
	{
		BootAndRegister("shareninja");
		// The rate button only appears after the share button is tapped.
		Assert.Null(Engine.FindActive("m_RateButton"));
		Run("tap m_ShareButton", "tap m_RateButton", "tap m_ShareTwitterButton");
		Assert.Contains("[NativeShare] OpenStoreRatingPage", m_Log);
		Assert.Contains(m_Log, (line) => line.StartsWith("[NativeShare] twitter") && line.Contains("shareninja"));
	}

	[Fact]
	public void EventsGoToTheAnalyticsLogsAndAppEventsToTheDatabase()
	{
		BootAndRegister("eventninja");
		Run("tap m_ShareButton");
		// One share tap logs Home-RateUsTap to both analytics logs.
		Assert.Contains(m_Log, (line) => line.StartsWith("[Flurry] Home-RateUsTap"));
		Assert.Contains(m_Log, (line) => line.StartsWith("[Localytics] Home-RateUsTap"));

		// The apostrophe in the data checks that the text is stored exactly as given, quote
		// included.
		AppEvents.LogEvent("CoinPurchase", "O'Neil pack");
		using (SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(DataDir, "game.db")))
		{
			db.Open();
			SqliteCommand query = db.CreateCommand();
			query.CommandText = "SELECT event_type, event_data, player_name, player_coins, time_in_game FROM events";
			using (SqliteDataReader row = query.ExecuteReader())
			{
				Assert.True(row.Read());
				// player_coins is read back as a 64-bit integer, so the expected 500 is written as
				// a long for the comparison to match. time_in_game depends on the run, so it is
				// only checked to be non-null.
				Assert.Equal(new object[] { "CoinPurchase", "O'Neil pack", "eventninja", 500L },
					new object[] { row.GetString(0), row.GetString(1), row.GetString(2), row.GetInt64(3) });
				Assert.False(row.IsDBNull(4));
			}
		}

		// A store success event carries the player details listed for its name format.
		Run("tap m_StoreButton", "wait 3", "tap m_CoinsButton", "wait 1", "tap m_CoinItems0", "wait 2");
		// Buying the first coin item succeeds in the store, and its event line carries the
		// player's name.
		Assert.Contains(m_Log, (line) => line.StartsWith("[Flurry Event]Store-Coins500-Success") && line.Contains("Uname:eventninja"));
	}

	[Fact]
	public void GameInterstitialIsShownClosedAndTheGameResumes()
	{
		BootAndRegister("interninja");
		bool resumed = false;
		AdHandler.ShowGameInterstitial(() => resumed = true);
		Run("wait 2");
		Assert.True(resumed);
		// A new ad is loaded for the next time, and play resumes after it too.
		Assert.NotNull(DFPAdHandler.Instance.AndroidAdsService);
		resumed = false;
		AdHandler.ShowGameInterstitial(() => resumed = true);
		Run("wait 2");
		Assert.True(resumed);
	}
}
