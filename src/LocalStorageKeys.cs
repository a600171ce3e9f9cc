/// <summary>
/// Names of the LocalStorage entries that more than one class reads.
/// </summary>
public static class LocalStorageKeys
{
	public const string DATA_VERSION = "data_version";
	public const string DATA_VERSION_GAME_ELEMENT = "data_version_game_element";
	public const string DATA_VERSION_PLAYER_LEVEL = "data_version_player_level";
	public const string IS_KEY_CHAIN_ACCESSIBLE = "is_key_chain_accessible";

	/// <summary>
	/// The currency and progress values covered by the storage hash: changing one outside the game
	/// makes ValidateStorage fail.
	/// </summary>
	public static readonly string[] IMPORTANT_KEYS = new string[]
	{
		"coins", "jades", "current_xp", "current_medals", "total_races", "total_races_won"
	};
}
