using System;
using System.Collections.Generic;

/// <summary>
/// The hourly bonus: its amount and the server's time; the player's last claim
/// (Player.LastClaimedTimeStamp) starts the hour to wait.
/// </summary>
public class HourlyReward
{
	const long SECONDS_BETWEEN_CLAIMS = 3600;

	public int CurrencyValue;

	DateTime m_NextClaimTime;

	public HourlyReward(IDictionary<string, object> data)
	{
		CurrencyValue = BaseModel.GetInt(data, Schema.APIResponse.ResultFields.CurrencyValue);
		long serverTime = BaseModel.GetLong(data, Schema.APIResponse.ResultFields.ServerTimeStamp);
		long lastClaimed = NinjumpAPI.Player != null ? NinjumpAPI.Player.LastClaimedTimeStamp : 0;
		m_NextClaimTime = DateTime.Now.AddSeconds(Math.Max(0, lastClaimed + SECONDS_BETWEEN_CLAIMS - serverTime));
	}

	public TimeSpan TimeRemainingToClaim
	{
		get
		{
			TimeSpan remaining = m_NextClaimTime - DateTime.Now;
			return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
		}
	}

	public bool CanClaim
	{
		get { return TimeRemainingToClaim == TimeSpan.Zero; }
	}
}
