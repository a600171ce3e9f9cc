using System.Collections.Generic;

/// <summary>
/// The signed-in player as the backend sends it: un (username), nm (name), em (email), fbid,
/// uc (unlocked game elements), fu (game features), cu (cards unlocked), cd (cards owned, one
/// entry a card), tn (active taunts), lct (last hourly reward claim) and the stats of PlayerStat.
/// </summary>
public class Player
{
	public string Username;
	public string Name;
	public string Email;
	public string FacebookId;
	public PlayerStat PlayerStat;
	public List<string> UnlockedContent;
	public List<string> GameFeaturesUnlocked;
	public List<string> CardsUnlocked;
	public Cards Cards;
	public List<string> ActiveTaunts;
	public long LastClaimedTimeStamp;

	public Player(IDictionary<string, object> data)
	{
		Username = BaseModel.GetString(data, "un");
		Name = BaseModel.GetString(data, "nm");
		Email = BaseModel.GetString(data, "em");
		FacebookId = BaseModel.GetString(data, "fbid");
		PlayerStat = new PlayerStat(data);
		UnlockedContent = BaseModel.GetStrings(data, "uc");
		GameFeaturesUnlocked = BaseModel.GetStrings(data, "fu");
		CardsUnlocked = BaseModel.GetStrings(data, "cu");
		Cards = new Cards(BaseModel.GetStrings(data, "cd"));
		ActiveTaunts = BaseModel.GetStrings(data, "tn");
		LastClaimedTimeStamp = BaseModel.GetLong(data, "lct");
	}

	public void SetEmail(string email)
	{
		Email = email;
	}

	public void UpdateLastClaimedTimeStamp(long timestamp)
	{
		LastClaimedTimeStamp = timestamp;
	}

	/// <summary>
	/// One taunt a pack is active: the given taunt replaces the active one of its pack.
	/// </summary>
	public void UpdateActiveTaunt(string tauntId)
	{
		TauntInfo taunt = TauntPackManager.GetTauntById(tauntId);
		if(taunt != null)
		{
			ActiveTaunts.RemoveAll((id) =>
			{
				TauntInfo active = TauntPackManager.GetTauntById(id);
				return active != null && active.PackInfo.Name == taunt.PackInfo.Name;
			});
		}
		ActiveTaunts.Add(tauntId);
	}

	/// <summary>
	/// The text of the active taunt of the pack; null when none is active.
	/// </summary>
	public string GetTauntByPackName(string packName)
	{
		foreach(string id in ActiveTaunts)
		{
			TauntInfo taunt = TauntPackManager.GetTauntById(id);
			if(taunt != null && taunt.PackInfo.Name == packName)
			{
				return taunt.Taunt;
			}
		}
		return null;
	}
}
