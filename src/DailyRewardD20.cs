using System.Collections.Generic;

/// <summary>
/// The characters on offer for day 20: data (the characters).
/// </summary>
public class DailyRewardD20
{
	public List<DailyRewardD20Item> Rewards;

	public DailyRewardD20(IDictionary<string, object> data)
	{
		Rewards = BaseModel.GetList(data, "data").ConvertAll(i => new DailyRewardD20Item(i as IDictionary<string, object>));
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
