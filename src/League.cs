using System;
using System.Collections.Generic;

/// <summary>
/// The player's league as the backend sends it: id, tp (type), et (end time) and sts (the
/// server's time, both Unix seconds), ll (the player came back after it ended) and pl (members in
/// rank order).
/// </summary>
public class League
{
	public string Id;
	public string Type;
	public bool IsLateLogin;
	public LeaguePlayerCollection Players = new LeaguePlayerCollection();

	DateTime m_EndTime;

	League(IDictionary<string, object> data)
	{
		Id = BaseModel.GetString(data, "id");
		Type = BaseModel.GetString(data, "tp");
		IsLateLogin = BaseModel.GetBool(data, "ll");
		// The end is kept on the local clock, from how long the server says is left.
		m_EndTime = DateTime.Now.AddSeconds(BaseModel.GetLong(data, "et") - BaseModel.GetLong(data, "sts"));
		Players.AddRange(BaseModel.GetList(data, "pl").ConvertAll(p => new LeaguePlayer(p as IDictionary<string, object>)));
	}

	public static League GetLeagueFromJSON(IDictionary<string, object> data)
	{
		return new League(data);
	}

	public TimeSpan TimeRemaining
	{
		get { return m_EndTime - DateTime.Now; }
	}

	public bool HasExpired
	{
		get { return TimeRemaining.TotalSeconds <= 0; }
	}

	/// <summary>
	/// The tier above this one; the top tier stays.
	/// </summary>
	public LeagueType NextLeagueType
	{
		get
		{
			int index = Schema.LeagueType.LeagueIndex(Type);
			return (LeagueType)Math.Min(index + 1, (int)LeagueType.Platinum);
		}
	}

	public LeaguePlayer Owner
	{
		get { return Players.Find((p) => { return p.IsOwner; }); }
	}

	/// <summary>
	/// The owner's 1-based rank.
	/// </summary>
	public int OwnerRank
	{
		get { return Players.IndexOf(Owner) + 1; }
	}

	/// <summary>
	/// Takes the owner's new stats; the members keep their order until the league is fetched again.
	/// </summary>
	public void UpdateOwnerStats(PlayerStat playerStat)
	{
		if(Owner != null)
		{
			Owner.PlayerStat.UpdatePlayerStats(playerStat);
		}
	}

	/// <summary>
	/// Gives the other members who raced (the usernames in finishing order) the medals of their
	/// position and returns the owner's 1-based rank by medals.
	/// </summary>
	public int UpdatedMedalsAndGetRank(List<string> racers)
	{
		LeaguePlayer owner = Owner;
		int rank = 1;
		foreach(LeaguePlayer player in Players)
		{
			int position = racers.FindIndex((name) => { return string.Compare(name, player.Username, true) == 0; }) + 1;
			if(player != owner && position > 0)
			{
				player.PlayerStat.Medals += PlayerLevelManager.GetPlayerLevelInfoByXP(player.PlayerStat.XP).Medals(position);
			}
		}
		foreach(LeaguePlayer player in Players)
		{
			if(owner != null && player != owner && player.Medals > owner.Medals)
			{
				rank++;
			}
		}
		return rank;
	}

	/// <summary>
	/// Schedules a local reminder the given minutes before the league ends and remembers that this
	/// league has one.
	/// </summary>
	public void SetReminderFor(double minutes)
	{
		DateTime reminder = m_EndTime.AddMinutes(-minutes);
		if(reminder > DateTime.Now)
		{
			LocalNotificationManager.ScheduleNotification("Your league ends soon. Race now to keep your rank!", reminder);
		}
		PlayerProfile.LeagueNotificationId = Id;
	}
}
