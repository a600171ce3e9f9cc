using System.Collections.Generic;

/// <summary>
/// The daily rewards calendar: lc (days claimed so far), cc (today's reward can be claimed) and
/// cal (the 20 days).
/// </summary>
public class DailyReward
{
	public int LastClaimedDay;
	public bool CanClaimToday;
	public List<DailyRewardItem> Calendar;

	public DailyReward(IDictionary<string, object> data)
	{
		LastClaimedDay = BaseModel.GetInt(data, "lc");
		CanClaimToday = BaseModel.GetBool(data, "cc");
		Calendar = BaseModel.GetList(data, "cal").ConvertAll(d => new DailyRewardItem(d as IDictionary<string, object>));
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
