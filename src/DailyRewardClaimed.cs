using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// What a daily reward claim gave: one item a reward.
/// </summary>
public class DailyRewardClaimed : List<DailyRewardClaimedItem>
{
	public DailyRewardClaimed(JsonArray rewards)
	{
		AddRange(rewards.ConvertAll(r => new DailyRewardClaimedItem(r as IDictionary<string, object>)));
	}
}

/// <summary>
/// id (game element, or "coin"/"jade"), rt (reward type), qt (quantity).
/// </summary>
public class DailyRewardClaimedItem
{
	public string GameElementId;
	public string RewardType;
	public int Quantity;

	public DailyRewardClaimedItem(IDictionary<string, object> data)
	{
		GameElementId = BaseModel.GetString(data, "id");
		RewardType = BaseModel.GetString(data, "rt");
		Quantity = BaseModel.GetInt(data, "qt");
	}
}
