using System.Collections.Generic;

/// <summary>
/// A player's stats as the backend sends them (the player's own record, a leaderboard row or a
/// league member): un, nm, coin, jade, xp, md (medals), tr (trophies), rt (races), rw (wins),
/// dt (deaths), ht (hits), sh (shield), ch (character), cl (character colour).
/// </summary>
public class PlayerStat : BaseModel
{
	public string Username;
	public string Name;
	public int Coins;
	public int Jade;
	public int XP;
	public int Medals;
	public int Trophies;
	public int RacesTotal;
	public int RacesWon;
	public int Deaths;
	public int Hits;
	public string ShieldType = "bronze";
	public string CurrentCharacter;
	public string CurrentCharacterColour;

	public PlayerStat(IDictionary<string, object> data)
	{
		UpdatePlayerStats(data);
	}

	public int Level
	{
		get { return PlayerLevelManager.GetPlayerLevelInfoByXP(XP).Level; }
	}

	public float LevelCompletionPercentage
	{
		get { return PlayerLevelManager.GetLevelCompletionPercentage(XP); }
	}

	public string CurrentCharacterAtlas
	{
		get
		{
			Character character = CharacterManager.GetCharacterById(CurrentCharacter);
			return character != null ? character.CharacterAtlas : null;
		}
	}

	/// <summary>
	/// Takes the stats present in the data; the others keep their values.
	/// </summary>
	public void UpdatePlayerStats(IDictionary<string, object> data)
	{
		if(data == null)
		{
			return;
		}
		if(data.ContainsKey("un")) Username = GetString(data, "un");
		if(data.ContainsKey("nm")) Name = GetString(data, "nm");
		if(data.ContainsKey("coin")) Coins = GetInt(data, "coin");
		if(data.ContainsKey("jade")) Jade = GetInt(data, "jade");
		if(data.ContainsKey("xp")) XP = GetInt(data, "xp");
		if(data.ContainsKey("md")) Medals = GetInt(data, "md");
		if(data.ContainsKey("tr")) Trophies = GetInt(data, "tr");
		if(data.ContainsKey("rt")) RacesTotal = GetInt(data, "rt");
		if(data.ContainsKey("rw")) RacesWon = GetInt(data, "rw");
		if(data.ContainsKey("dt")) Deaths = GetInt(data, "dt");
		if(data.ContainsKey("ht")) Hits = GetInt(data, "ht");
		if(data.ContainsKey("sh")) ShieldType = GetString(data, "sh");
		if(data.ContainsKey("ch")) CurrentCharacter = GetString(data, "ch");
		if(data.ContainsKey("cl")) CurrentCharacterColour = GetString(data, "cl");
	}

	public void UpdatePlayerStats(PlayerStat stat)
	{
		Username = stat.Username;
		Name = stat.Name;
		Coins = stat.Coins;
		Jade = stat.Jade;
		XP = stat.XP;
		Medals = stat.Medals;
		Trophies = stat.Trophies;
		RacesTotal = stat.RacesTotal;
		RacesWon = stat.RacesWon;
		Deaths = stat.Deaths;
		Hits = stat.Hits;
		ShieldType = stat.ShieldType;
		CurrentCharacter = stat.CurrentCharacter;
		CurrentCharacterColour = stat.CurrentCharacterColour;
	}

	/// <summary>
	/// The rows of a leaderboard, in rank order, from its "players" list.
	/// </summary>
	public static List<PlayerStat> GetPlayerStatsFromJSON(IDictionary<string, object> leaderboard)
	{
		return GetList(leaderboard, "players").ConvertAll(r => new PlayerStat(r as IDictionary<string, object>));
	}
}
