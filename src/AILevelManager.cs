using System.Collections.Generic;

/// <summary>
/// Computer racers of single-player races: their tuning resource and who they are.
/// </summary>
public static class AILevelManager
{
	/// <summary>
	/// One of the level's AI tunings ("Level{n}"), picked at random; "Level5" when it lists none.
	/// </summary>
	public static string GetAILevelResourceNameFromLevel(LevelInfo level)
	{
		string[] levels = level.AILevelCSV.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
		return levels.Length > 0 ? "Level" + levels[UnityEngine.Random.Range(0, levels.Length)].Trim() : "Level5";
	}

	/// <summary>
	/// A computer racer for the map, wearing (in its default colour) a character no racer in the
	/// list has yet, when there is one.
	/// </summary>
	public static PlayerInfo GetAIForMap(string mapName, List<PlayerInfo> players)
	{
		List<Character> free = CharacterManager.AllCharacters.FindAll(c => !players.Exists(p => p.m_sCharacterName == c.Name));
		if(free.Count == 0)
		{
			free = CharacterManager.AllCharacters;
		}
		Character character = free[UnityEngine.Random.Range(0, free.Count)];
		string name = "AI" + players.Count;
		return new PlayerInfo
		{
			m_sUserName = name,
			m_sPlayerName = name,
			m_sCharacterName = character.Name,
			m_sCharacterAtlas = character.CharacterAtlas,
			m_sCharacterColor = character.DefaultCharacterColorValue,
			isAIPlayer = true
		};
	}
}
