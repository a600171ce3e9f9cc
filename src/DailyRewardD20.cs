using System.Collections.Generic;

/// <summary>
/// The characters on offer for day 20: lc (days claimed) and data (the characters).
/// </summary>
public class DailyRewardD20
{
	public int LastClaimedDay;
	public List<DailyRewardD20Item> Rewards = new List<DailyRewardD20Item>();

	public DailyRewardD20(IDictionary<string, object> data)
	{
		LastClaimedDay = BaseModel.GetInt(data, "lc");
		foreach(object item in BaseModel.GetList(data, "data"))
		{
			Rewards.Add(new DailyRewardD20Item(item as IDictionary<string, object>));
		}
	}
}

/// <summary>
/// ch, cl (character and colour), cs ("claimed" or "unclaimed"), ud (the day it is free on).
/// </summary>
public class DailyRewardD20Item
{
	public string CharacterId;
	public string CharacterColorId;
	public string ClaimedState;
	public int UnlocksOnDay;

	public DailyRewardD20Item(IDictionary<string, object> data)
	{
		CharacterId = BaseModel.GetString(data, "ch");
		CharacterColorId = BaseModel.GetString(data, "cl");
		ClaimedState = BaseModel.GetString(data, "cs");
		UnlocksOnDay = BaseModel.GetInt(data, "ud");
	}
}
