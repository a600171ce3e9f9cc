using System.Collections.Generic;

/// <summary>
/// A league member: the player's stats plus rwv, rwt (the reward for the current rank and its
/// currency) and ow (the signed-in player).
/// </summary>
public class LeaguePlayer : BaseModel
{
	public PlayerStat PlayerStat;
	public int RewardValue;
	public string RewardType;
	public bool IsOwner;

	public LeaguePlayer(IDictionary<string, object> data)
	{
		PlayerStat = new PlayerStat(data);
		RewardValue = GetInt(data, "rwv");
		RewardType = GetString(data, "rwt");
		IsOwner = GetBool(data, "ow");
	}

	public string Username
	{
		get { return PlayerStat.Username; }
	}

	public int Medals
	{
		get { return PlayerStat.Medals; }
	}
}
