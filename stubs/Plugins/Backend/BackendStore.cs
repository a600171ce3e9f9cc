// Stand-in for the game backend's database: players, sessions, requests, leagues and gifts, kept as JSON in
// backend.json in the data folder (Application.persistentDataPath), plus the small tables the server owns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

internal class BackendStore
{
	// Server-owned tables (prices of game elements come from the game's own catalogue).
	public const int StartCoins = 500;
	public const int StartJade = 15;
	public static readonly string[] StartCharacters = { "IGR-001", "IGR-002" };
	public static readonly string[] StartTaunts = { "IGT-MGR-001", "IGT-MBR-001", "IGT-MIN-001", "IGT-MTH-001", "IGT-MSF-001",
		"IGT-APH-001", "IGT-AGH-001", "IGT-ALB-001", "IGT-AWN-001", "IGT-ALO-001" };
	public const string FacebookRewardCharacter = "IGR-005";
	public const int HourlyRewardCoins = 50;
	public const long HourlyRewardSeconds = 3600;
	public const int VideoAdCoins = 25;
	public const string LeagueFeature = "GFL-001";
	public const int LeagueUnlockLevel = 4;
	public const int LeagueJoinCoins = 100;
	public const long LeagueSeconds = 24 * 3600;
	public const int LeagueSize = 20;
	public const long RaceInviteSeconds = 600;
	public static readonly string[] LeagueTypes = { "bronze", "silver", "gold", "platinum" };

	public Dictionary<string, PlayerRecord> Players = new Dictionary<string, PlayerRecord>();
	public Dictionary<string, string> Sessions = new Dictionary<string, string>();
	public List<RequestRecord> Requests = new List<RequestRecord>();
	public Dictionary<string, LeagueRecord> Leagues = new Dictionary<string, LeagueRecord>();
	public List<GiftRecord> Gifts = new List<GiftRecord>();
	public int LastId;

	static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "backend.json"); }
	}

	public static BackendStore Load()
	{
		// Every call reads the whole store back from the file on the device, and a missing file
		// starts all tables empty, so deleting the data folder removes every player, session and
		// league; the server this stands in for keeps its data off the device.
		return File.Exists(FilePath) ? JsonSerializer.Deserialize<BackendStore>(File.ReadAllText(FilePath), s_Json) : new BackendStore();
	}

	public void Save()
	{
		File.WriteAllText(FilePath, JsonSerializer.Serialize(this, s_Json));
	}

	public static long Now
	{
		// Time here is the device's own clock, so the server time stamps sent to the game and the
		// hourly and league timers follow any change to that clock rather than a server's.
		get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	}

	public string NewId(string prefix)
	{
		return prefix + (++LastId);
	}

	public PlayerRecord Find(string username)
	{
		PlayerRecord player;
		return username != null && Players.TryGetValue(username.ToLower(), out player) ? player : null;
	}

	public PlayerRecord FindBy(Func<PlayerRecord, bool> match)
	{
		foreach (PlayerRecord player in Players.Values)
			if (match(player))
				return player;
		return null;
	}

	/// <summary>The player whose session this is; null for an unknown or replaced session.</summary>
	public PlayerRecord WithSession(string username, string sessionId)
	{
		string owner;
		return sessionId != null && Sessions.TryGetValue(sessionId, out owner) && string.Compare(owner, username, true) == 0 ? Find(owner) : null;
	}

	/// <summary>A new session for the player; it replaces the player's other sessions.</summary>
	public string NewSession(PlayerRecord player)
	{
		foreach (string old in new List<string>(Sessions.Keys))
			if (Sessions[old] == player.Username)
				Sessions.Remove(old);
		string sessionId = Guid.NewGuid().ToString("N");
		Sessions[sessionId] = player.Username;
		return sessionId;
	}
}

internal class PlayerRecord
{
	public string Username, Name, Email, Password, DeviceId, FacebookId, GameCenterId, GooglePlayId, PushToken;
	public int Coins, Jade, XP, Medals, Trophies, RacesTotal, RacesWon, Deaths, Hits;
	public string Shield = "bronze", Character, Colour;
	public List<string> Unlocked = new List<string>(), Features = new List<string>(), CardsUnlocked = new List<string>(),
		Cards = new List<string>(), Taunts = new List<string>(), Friends = new List<string>();
	public long LastHourlyClaim;
	public int DaysClaimed;
	public string LastDailyClaim;
	public string LeagueId;

	public void Unlock(string id)
	{
		if (id != null && !Unlocked.Contains(id))
			Unlocked.Add(id);
	}

	/// <summary>A character comes with its default colour.</summary>
	public void UnlockCharacter(string characterId)
	{
		Unlock(characterId);
		global::Character character = CharacterManager.GetCharacterById(characterId);
		if (character != null && character.DefaultCharacterColor != null)
			Unlock(character.DefaultCharacterColor.Id);
	}
}

internal class RequestRecord
{
	public string Type, From, To, FromName, FromCharacter, FromColour, Room, Zone, Signature;
	public long Time;
}

internal class LeagueRecord
{
	public string Id, Type;
	public long End;
	public List<string> Members = new List<string>();
}

internal class GiftRecord
{
	public string Id, To, Element, Message;
	public int Quantity;
}
