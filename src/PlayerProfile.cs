using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The local player's profile, kept in LocalStorage under the keys NinjumpAPI writes from the
/// server's stats ("coins", "jades", "current_character", "current_character_color",
/// "current_medals", "current_xp", "total_races", "total_races_won"), plus the device's own flags.
/// Values only the server knows come from the signed-in player.
/// </summary>
public static class PlayerProfile
{
	const string DEFAULT_CHARACTER = "IGR-001";

	static LocalStorage Storage
	{
		get { return LocalStorage.Instance; }
	}

	static PlayerStat Stat
	{
		get { return NinjumpAPI.Player != null ? NinjumpAPI.Player.PlayerStat : null; }
	}

	#region Setup

	/// <summary>
	/// Starts a new profile: the default character in its default colour, no currency or
	/// progress, and the install time.
	/// </summary>
	public static void Initialize()
	{
		Character character = CharacterManager.GetCharacterById(DEFAULT_CHARACTER);
		Storage.SetString("current_character", character.Id);
		Storage.SetString("current_character_color", character.DefaultCharacterColor != null ? character.DefaultCharacterColor.Id : string.Empty);
		Storage.SetBool("purchased_" + character.Id, true);
		foreach(string key in LocalStorageKeys.IMPORTANT_KEYS)
		{
			Storage.SetInt(key, 0);
		}
		Storage.SetInt("install_timestamp", Util.CurrentUTCTimestamp);
		Storage.SaveWithHash();
		Storage.Save();
	}

	/// <summary>
	/// Records the username the player registered or signed in as, lowercased as NinjumpAPI sends it and the server
	/// stores it.
	/// </summary>
	public static void SetUserDetails(string username)
	{
		JuneKeyChain.SetStringInKeyChain("username", username.ToLower());
	}

	/// <summary>
	/// Signs out of the game, Facebook and Google Play and wipes every local value, leaving a new profile.
	/// </summary>
	public static void LogoutAndClearAll()
	{
		NinjumpAPI.Logout();
		GameHubManager.Facebook.Logout();
		GameHubManager.GooglePlay.Logout();
		Storage.DeleteAll();
		Initialize();
	}

	public static void Save()
	{
		Storage.SaveWithHash();
		Storage.Save();
	}

	public static void ApplicationOnSuspending()
	{
		Save();
	}

	#endregion

	#region Identity

	public static string Username
	{
		get { return JuneKeyChain.GetStringFromKeyChain("username") ?? string.Empty; }
	}

	public static bool IsRegistered
	{
		get { return !string.IsNullOrEmpty(Username); }
	}

	/// <summary>
	/// The display name from the server, else the username.
	/// </summary>
	public static string PlayerName
	{
		get { return NinjumpAPI.Player != null && !string.IsNullOrEmpty(NinjumpAPI.Player.Name) ? NinjumpAPI.Player.Name : Username; }
	}

	/// <summary>
	/// The player has no picture of their own here (empty): screens show the character icon.
	/// </summary>
	public static string AvatarPictureURL
	{
		get { return string.Empty; }
	}

	public static string GameCenterId
	{
		get { return Storage.GetStringOrDefault("game_center_id", string.Empty); }
		set { Storage.SetString("game_center_id", value); }
	}

	public static string GooglePlayId
	{
		get { return Storage.GetStringOrDefault("google_play_id", string.Empty); }
		set { Storage.SetString("google_play_id", value); }
	}

	/// <summary>
	/// The username already tied to a signed-in Facebook or Google Play account.
	/// </summary>
	public static string MismatchName
	{
		get { return Storage.GetStringOrDefault("mismatch_name", string.Empty); }
		set { Storage.SetString("mismatch_name", value); }
	}

	public static bool IsFacebookMismatchAvailable
	{
		get { return Storage.GetBoolOrDefault("is_facebook_mismatch"); }
		set { Storage.SetBool("is_facebook_mismatch", value); }
	}

	public static bool IsGameCenterMismatchAvailable
	{
		get { return Storage.GetBoolOrDefault("is_game_center_mismatch"); }
		set { Storage.SetBool("is_game_center_mismatch", value); }
	}

	/// <summary>
	/// Set when a screen starts that should report a session taken over by another device.
	/// </summary>
	public static bool StartSessionConflictCheck { get; set; }

	#endregion

	#region Currency and progress

	public static int Coins
	{
		get { return Storage.GetInt("coins"); }
	}

	public static int Jades
	{
		get { return Storage.GetInt("jades"); }
	}

	public static int XP
	{
		get { return Storage.GetInt("current_xp"); }
	}

	public static int Medals
	{
		get { return Storage.GetInt("current_medals"); }
	}

	public static int RacesTotal
	{
		get { return Storage.GetInt("total_races"); }
	}

	public static int RacesWon
	{
		get { return Storage.GetInt("total_races_won"); }
	}

	public static int OnLineRacesTotal
	{
		get { return RacesTotal; }
	}

	public static int Trophies
	{
		get { return Stat != null ? Stat.Trophies : 0; }
	}

	public static int DeathsTotal
	{
		get { return Stat != null ? Stat.Deaths : 0; }
	}

	public static int Level
	{
		get { return PlayerLevelManager.CurrentPlayerLevel.Level; }
	}

	public static float LevelCompletionPercentage
	{
		get { return PlayerLevelManager.GetLevelCompletionPercentage(XP); }
	}

	public static int DaysSinceInstall
	{
		get { return (int)((Util.CurrentUTCTimestamp - Storage.GetIntOrDefault("install_timestamp", Util.CurrentUTCTimestamp)) / 86400); }
	}

	public static bool IsLeagueUnlocked
	{
		get { return NinjumpAPI.Player != null && NinjumpAPI.Player.GameFeaturesUnlocked != null && NinjumpAPI.Player.GameFeaturesUnlocked.Contains("GFL-001"); }
	}

	/// <summary>
	/// The app version the player last ran (its update notes were shown).
	/// </summary>
	public static float LastAppVersion
	{
		get { return Storage.GetFloatOrDefault("last_app_version"); }
		set { Storage.SetFloat("last_app_version", value); }
	}

	#endregion

	#region Character

	/// <summary>
	/// The equipped character; the default one when none is stored.
	/// </summary>
	public static Character CurrentCharacter
	{
		get { return CharacterManager.GetCharacterById(CurrentCharacterId) ?? CharacterManager.GetCharacterById(DEFAULT_CHARACTER); }
	}

	public static string CurrentCharacterId
	{
		get { return Stat != null && !string.IsNullOrEmpty(Stat.CurrentCharacter) ? Stat.CurrentCharacter : Storage.GetStringOrDefault("current_character", DEFAULT_CHARACTER); }
	}

	public static string CurrentCharacterName
	{
		get { return CurrentCharacter.Name; }
	}

	public static string CurrentCharacterAtlas
	{
		get { return CurrentCharacter.CharacterAtlas; }
	}

	public static string CurrentCharacterColourId
	{
		get { return Stat != null && !string.IsNullOrEmpty(Stat.CurrentCharacter) ? Stat.CurrentCharacterColour : Storage.GetStringOrDefault("current_character_color", string.Empty); }
	}

	/// <summary>
	/// The colour code of the equipped colour, or empty.
	/// </summary>
	public static string CurrentCharacterColor
	{
		get
		{
			CharacterColor color = CurrentCharacter.GetCharacterColourById(CurrentCharacterColourId);
			return color != null ? color.ColorValue : string.Empty;
		}
	}

	public static string CurrentCharacterHeadIcon
	{
		get { return CurrentCharacter.GetHeadIconForColorValue(CurrentCharacterColor); }
	}

	#endregion

	#region Cards

	public static Cards CardsOwned
	{
		get { return NinjumpAPI.Player != null ? NinjumpAPI.Player.Cards : null; }
	}

	public static string[] CardsUnlocked
	{
		get { return NinjumpAPI.Player != null && NinjumpAPI.Player.CardsUnlocked != null ? NinjumpAPI.Player.CardsUnlocked.ToArray() : new string[0]; }
		set { if (NinjumpAPI.Player != null) NinjumpAPI.Player.CardsUnlocked = new List<string>(value); }
	}

	public static int TotalCardsOwnedCount
	{
		get { return CardsOwned != null ? CardsOwned.TotalCardCount : 0; }
	}

	/// <summary>
	/// The held cards as "SHORTNAME:count" joined by commas, e.g. "SR:2,SH:1"; empty when none.
	/// </summary>
	public static string GetCardShortNamesWithCountsAsFormattedString()
	{
		List<string> parts = new List<string>();
		foreach(CardInfo card in CardManager.AllCards)
		{
			if(card.Count > 0)
			{
				parts.Add(card.ShortName + ":" + card.Count.ToString(CultureInfo.InvariantCulture));
			}
		}
		return string.Join(",", parts.ToArray());
	}

	#endregion

	#region Taunts

	/// <summary>
	/// The taunt the player has active in the pack, or null without a player.
	/// </summary>
	static TauntInfo ActiveTaunt(string packName)
	{
		TauntPackInfo pack = TauntPackManager.GetPackByName(packName);
		if(NinjumpAPI.Player == null || pack == null)
		{
			return null;
		}
		string text = NinjumpAPI.Player.GetTauntByPackName(packName);
		return pack.Taunts.Find(t => t.Taunt == text);
	}

	public static TauntInfo TauntGreet { get { return ActiveTaunt("Greet"); } }
	public static TauntInfo TauntFarewell { get { return ActiveTaunt("Farewell"); } }
	public static TauntInfo TauntBrag { get { return ActiveTaunt("Brag"); } }
	public static TauntInfo TauntInsult { get { return ActiveTaunt("Insult"); } }
	public static TauntInfo TauntSaveFace { get { return ActiveTaunt("Save Face"); } }
	public static TauntInfo TauntPowerHit { get { return ActiveTaunt("Power Hit"); } }
	public static TauntInfo TauntGettingHit { get { return ActiveTaunt("Getting Hit"); } }
	public static TauntInfo TauntLobby { get { return ActiveTaunt("Lobby"); } }
	public static TauntInfo TauntWin { get { return ActiveTaunt("Win"); } }
	public static TauntInfo TauntLoss { get { return ActiveTaunt("Loss"); } }

	#endregion

	#region Prompts and first-time flags

	public static bool ShowMultiplayerUnlocked
	{
		get { return Storage.GetBoolOrDefault("show_multiplayer_unlocked"); }
		set { Storage.SetBool("show_multiplayer_unlocked", value); }
	}

	public static bool ShowLeagueFirstRaceMessage
	{
		get { return Storage.GetBoolOrDefault("show_league_first_race_message"); }
		set { Storage.SetBool("show_league_first_race_message", value); }
	}

	public static bool LeagueFirstRaceTutorialShown
	{
		get { return Storage.GetBoolOrDefault("league_first_race_tutorial_shown"); }
		set { Storage.SetBool("league_first_race_tutorial_shown", value); }
	}

	public static string LeagueNotificationId
	{
		get { return Storage.GetStringOrDefault("league_notification_id", string.Empty); }
		set { Storage.SetString("league_notification_id", value); }
	}

	public static int PodiumLeaguePopupShownCount
	{
		get { return Storage.GetIntOrDefault("podium_league_popup_shown_count"); }
		set { Storage.SetInt("podium_league_popup_shown_count", value); }
	}

	public static bool IsAddFriendsFirstTime
	{
		get { return Storage.GetBoolOrDefault("is_add_friends_first_time", true); }
		set { Storage.SetBool("is_add_friends_first_time", value); }
	}

	public static bool IsFriendsFirstTime
	{
		get { return Storage.GetBoolOrDefault("is_friends_first_time", true); }
		set { Storage.SetBool("is_friends_first_time", value); }
	}

	public static bool ShowRateUs
	{
		get { return Storage.GetBoolOrDefault("show_rate_us"); }
		set { Storage.SetBool("show_rate_us", value); }
	}

	public static bool HasShownRateUsPopUpForCurrentLevel
	{
		get { return Storage.GetBoolOrDefault("rate_us_shown_level_" + Level); }
		set { Storage.SetBool("rate_us_shown_level_" + Level, value); }
	}

	public static bool HasRatedTheApp
	{
		get { return Settings.IsRated; }
	}

	#endregion
}
