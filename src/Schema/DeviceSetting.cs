/*
 * Holds the string keys of the per-device settings the backend sends: matchmaking status, range
 * and level, bot wait time, game element and player level versions, and the AdColony ids.
 */
namespace Schema
{
	public class DeviceSetting
	{
		/// <summary>
		/// Keys of the settings the backend sends for a device.
		/// </summary>
		public static class SettingKeys
		{
			public const string MatchMakingStatus = "matchmaking_status";
			public const string MatchMakingRangeMin = "matchmaking_range_min";
			public const string MatchMakingRangeMax = "matchmaking_range_max";
			public const string MatchMakingLevel = "matchmaking_level";
			public const string BotsWaitTime = "bots_wait_time";
			public const string GameElementVersion = "game_element_version";
			public const string PlayerLevelVersion = "player_level_version";
			public const string AdColonyAppId = "adcolony_app_id";
			public const string AdColonyZoneId = "adcolony_zone_id";
		}
	}
}
