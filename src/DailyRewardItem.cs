using System.Collections.Generic;

/// <summary>
/// One day of the daily rewards calendar: tp (coin, jade, box, character...), si, li (small and
/// large icon), ds (description), cl (claimed).
/// </summary>
public class DailyRewardItem
{
	public string Type;
	public string SmallIcon;
	public string LargeIcon;
	public string Description;
	public bool IsClaimed;

	public DailyRewardItem(IDictionary<string, object> data)
	{
		Type = BaseModel.GetString(data, "tp");
		SmallIcon = BaseModel.GetString(data, "si");
		LargeIcon = BaseModel.GetString(data, "li");
		Description = BaseModel.GetString(data, "ds");
		IsClaimed = BaseModel.GetBool(data, "cl");
	}
}
