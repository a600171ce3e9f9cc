/*
 * Builds SQL INSERT text for the events table and passes it to Database.ExecuteNonQuery. Each
 * insert starts with the same seven profile columns. The column names come from
 * INSERT_STMT_STD_COLUMNS and the matching values from INSERT_STMT_STD_COLUMN_VALUES, which reads
 * player state at call time, so both properties must keep their fields in the same order. Text
 * values go through EscapeSql and are wrapped in single quotes; numbers are written in unquoted.
 */
using System;
using UnityEngine;

public class AppEvents {

	private static readonly string TABLE_NAME = "events";

	public static class COLUMNS{
		public static readonly string id = "id"; // int auto_increment
		public static readonly string timestamp = "timestamp";
		public static readonly string event_type= "event_type";
		public static readonly string event_data= "event_data";	

		public static readonly string player_character = "player_character";
		public static readonly string player_name = "player_name";
		public static readonly string player_trophies = "player_trophies";
		public static readonly string player_coins = "player_coins";
		public static readonly string player_gems = "player_gems";
		public static readonly string time_in_game = "time_in_game";
		public static readonly string current_level_number = "current_level_number";
	}

	static string INSERT_STMT_STD_COLUMNS { 
		get {
			return string.Format("{0},{1},{2},{3},{4},{5},{6}", 
				COLUMNS.player_character, COLUMNS.player_name, COLUMNS.player_trophies, 
				COLUMNS.player_coins, COLUMNS.player_gems, COLUMNS.current_level_number, 
				COLUMNS.time_in_game);
		}
	}

	/// <summary>
	/// Each value here lines up with a column in INSERT_STMT_STD_COLUMNS: the two names are quoted
	/// text and the rest are raw numbers. The last value is seconds since
	/// GameManager.LAST_ON_FOCUS_TIMESTAMP, and Convert.ToInt64 rounds it, so 12.6 becomes 13.
	/// </summary>
	static string INSERT_STMT_STD_COLUMN_VALUES {
		get {
			return string.Format("'{0}','{1}',{2},{3},{4},{5},{6}",
				EscapeSql (PlayerProfile.CurrentCharacterName), EscapeSql (PlayerProfile.PlayerName), PlayerProfile.Trophies, 
				PlayerProfile.Coins, PlayerProfile.Medals, PlayerLevelManager.CurrentPlayerLevel.Level,
				Convert.ToInt64((System.DateTime.Now - GameManager.LAST_ON_FOCUS_TIMESTAMP).TotalSeconds));
		}
	}

	/// <summary>
	/// Doubling each quote keeps the text inside its quotes, so O'Neil becomes O''Neil. A null
	/// input gives null, which string.Format writes as nothing, so the column receives ''.
	/// </summary>
	static string EscapeSql(object value) {
		if (value == null) {
			return null;
		}
		return value.ToString().Replace("'", "''");
	}

	public static void LogEvent(string eventType) { 
		Database.ExecuteNonQuery(string.Format("INSERT INTO {0} ({1},{2}) VALUES ({3},'{4}')", 
			TABLE_NAME, INSERT_STMT_STD_COLUMNS, COLUMNS.event_type,
			INSERT_STMT_STD_COLUMN_VALUES, EscapeSql(eventType)));
	}

	/// <summary>
	/// Works like the one-argument overload but also fills event_data, with both strings escaped
	/// and quoted.
	/// </summary>
	public static void LogEvent(string eventType, string eventData) { 
		Database.ExecuteNonQuery(string.Format("INSERT INTO {0} ({1},{2},{3}) VALUES ({4},'{5}','{6}')", 
			TABLE_NAME, INSERT_STMT_STD_COLUMNS, COLUMNS.event_type, 
			COLUMNS.event_data, INSERT_STMT_STD_COLUMN_VALUES, 
			EscapeSql(eventType), EscapeSql(eventData)));
	}
}
