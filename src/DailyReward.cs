using System.Collections.Generic;

/// <summary>
/// The daily rewards calendar: lc (days claimed so far), cc (today's reward can be claimed),
/// tl (seconds to the next day) and cal (the 20 days).
/// </summary>
public class DailyReward
{
	public int LastClaimedDay;
	public bool CanClaimToday;
	public long SecondsToNextDay;
	public List<DailyRewardItem> Calendar = new List<DailyRewardItem>();

	public DailyReward(IDictionary<string, object> data)
	{
		LastClaimedDay = BaseModel.GetInt(data, "lc");
		CanClaimToday = BaseModel.GetBool(data, "cc");
		SecondsToNextDay = BaseModel.GetLong(data, "tl");
		foreach(object day in BaseModel.GetList(data, "cal"))
		{
			Calendar.Add(new DailyRewardItem(day as IDictionary<string, object>));
		}
	}

	/// <summary>
	/// The reward of the next day to claim; null once the calendar is done.
	/// </summary>
	public DailyRewardItem CurrentReward
	{
		get { return LastClaimedDay >= 0 && LastClaimedDay < Calendar.Count ? Calendar[LastClaimedDay] : null; }
	}

	public void UpdateCanClaimTodayStatus(bool canClaimToday)
	{
		CanClaimToday = canClaimToday;
	}
}
