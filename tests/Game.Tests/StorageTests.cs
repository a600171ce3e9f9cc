// Storage, profile, catalogue and event database, through the game's own LocalStorage,
// PlayerProfile, CharacterManager, PlayerLevelManager and AppEvents.
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class StorageTests : GameTest
{
	public StorageTests()
	{
		NinjumpAPI.Logout();
		PlayerProfile.Initialize();
	}

	static string Rot47(string s)
	{
		char[] c = s.ToCharArray();
		for (int i = 0; i < c.Length; i++)
			if (c[i] >= 33 && c[i] <= 126)
				c[i] = (char)(33 + (c[i] + 14) % 94);
		return new string(c);
	}

	[Fact]
	public void ProfileValueSurvivesANewStorageInstance()
	{
		LocalStorage.Instance.SetInt("coins", 321);
		PlayerProfile.SetUserDetails("tester");
		PlayerProfile.Save();

		Engine.Reset();
		LocalStorage reloaded = new ROTSecuredLocalStorage();

		Assert.Equal(321, reloaded.GetInt("coins"));
		Assert.Equal("tester", reloaded.GetString("username"));
		Assert.True(reloaded.ValidateStorage());
		Assert.Equal(321, PlayerProfile.Coins);
		Assert.True(PlayerProfile.IsRegistered);
	}

	[Fact]
	public void TamperingWithAnImportantKeyFailsValidation()
	{
		LocalStorage.Instance.SetInt("jades", 7);
		Assert.True(LocalStorage.Instance.ValidateStorage());

		string stored = Rot47(PlayerPrefs.GetString(JSONLocalStorage.PREFS_KEY));
		Assert.Contains("\"jades\":\"7\"", stored);
		PlayerPrefs.SetString(JSONLocalStorage.PREFS_KEY, Rot47(stored.Replace("\"jades\":\"7\"", "\"jades\":\"7000\"")));

		Assert.Equal(7000, PlayerProfile.Jades);
		Assert.False(LocalStorage.Instance.ValidateStorage());
	}

	[Fact]
	public void ABoughtCharacterIsReportedPurchased()
	{
		Character panda = CharacterManager.GetCharacterById("IGR-005");
		Assert.False(panda.IsPurchased);
		Assert.True(PlayerProfile.CurrentCharacter.IsPurchased);

		GameElementManager.AddToUnlockedContent(panda.Id);

		Assert.True(panda.IsPurchased);
		Assert.Contains(CharacterManager.PurchasedCharacters, c => c.Id == "IGR-005");
	}

	[Fact]
	public void PlayerLevelFollowsXP()
	{
		Assert.Equal(0, PlayerProfile.Level);
		LocalStorage.Instance.SetInt("current_xp", 60);
		Assert.Equal(2, PlayerProfile.Level);
		Assert.Equal(2, PlayerLevelManager.CurrentPlayerLevel.Level);
		Assert.True(PlayerLevelManager.HasLeveledUp(50, 60));
		Assert.False(PlayerLevelManager.HasLeveledUp(60, 100));
		Assert.Equal(0.5f, PlayerLevelManager.GetLevelCompletionPercentage(105), 3);
	}

	[Fact]
	public void LogEventAddsARowToTheEventsTable()
	{
		Database.MigrateSchemaToLatest();
		AppEvents.LogEvent("CoinPurchase", "IGC-001");

		using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(DataDir, "game.db")))
		{
			connection.Open();
			SqliteCommand command = connection.CreateCommand();
			command.CommandText = "SELECT COUNT(*) FROM events WHERE event_type = $type AND event_data = $data";
			command.Parameters.AddWithValue("$type", "CoinPurchase");
			command.Parameters.AddWithValue("$data", "IGC-001");
			Assert.Equal(1L, (long)command.ExecuteScalar());
		}
	}
}
