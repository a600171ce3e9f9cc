using System.Collections.Generic;

/// <summary>
/// One racer's record of a race, keyed in GameManager.m_GameStats by user name: start and end,
/// times, the powers collected and the hits given and taken. HandleGameOver turns the finish
/// positions into the XP and medals the local player earned.
/// </summary>
public class GameStats
{
	/// <summary>
	/// XP earned by finish position 1 to 4.
	/// </summary>
	public static readonly int[] XP_BY_POSITION = { 40, 30, 20, 10 };

	public string room_name;
	public int start_timestamp;
	public string level_name;
	public string level_map;
	public string ai_level;
	public int player_level;
	public string player_name;
	public string player_avatar;
	public bool is_multiplayer;
	public bool is_ai;
	public int starting_pos;
	public int ending_pos;
	public float player_time;
	public float time_p1;
	public float time_p2;
	public float time_p3;
	public float time_p4;
	public string opponent_positions = string.Empty;
	public int xp_earned_in_race;
	public int num_of_deaths;
	public int total_hits;
	public string cards_used_in_race = string.Empty;

	public int total_powers_collected;
	public int egg_collected;
	public int portal_collected;
	public int shield_collected;
	public int speedrun_collected;
	public int time_freeze_collected;
	public int punchbox_collected;

	public int shield_deflections;
	public int hit_by_timefreeze;
	public int hit_by_punchbox;
	public int hit_by_portal;
	public int portal_hit;
	public float portal_total_distance;
	public float portal_min_distance = float.MaxValue;
	public float portal_max_distance;

	public GameStats(string roomName)
	{
		room_name = roomName;
	}

	/// <summary>
	/// The cards used, "|" separated, or null when none.
	/// </summary>
	public string CardUsedInRaceFormattedString
	{
		get { return string.IsNullOrEmpty(cards_used_in_race) ? null : cards_used_in_race.Replace(",", "|"); }
	}

	/// <summary>
	/// Gives each racer the XP of its finish position and records the local player's XP and
	/// medals (the backend adds them to the trophies too) for the results screen.
	/// </summary>
	public static void HandleGameOver(List<GameStats> stats)
	{
		foreach (GameStats stat in stats)
		{
			stat.xp_earned_in_race = (stat.ending_pos >= 1 && stat.ending_pos <= XP_BY_POSITION.Length) ? XP_BY_POSITION[stat.ending_pos - 1] : 0;
			if (!stat.is_ai)
			{
				GameManager.m_PlayerStats.m_iXPEarned = stat.xp_earned_in_race;
				GameManager.m_PlayerStats.m_iMedalsEarned = PlayerLevelManager.CurrentPlayerLevel.Medals(stat.ending_pos);
				GameManager.m_PlayerStats.m_iTrophiesEarned = GameManager.m_PlayerStats.m_iMedalsEarned;
			}
		}
	}
}
