using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A power card (Resources/Cards.xml): the power it gives in a race and the player level that
/// unlocks it.
/// </summary>
public class CardInfo
{
	[XmlAttribute] public string Id;
	[XmlAttribute] public string Name;
	[XmlAttribute] public string ShortName;
	[XmlAttribute] public PowerUpType PowerType;
	[XmlAttribute] public string Icon;
	[XmlAttribute] public string CardImage;
	[XmlAttribute] public int UnlockLevel;
	[XmlAttribute] public string ShortDescription;
	[XmlAttribute] public string Description;

	/// <summary>
	/// How many of this card the signed-in player holds.
	/// </summary>
	public int Count
	{
		get { return NinjumpAPI.Player != null && NinjumpAPI.Player.Cards != null ? NinjumpAPI.Player.Cards.GetCardCount(Id) : 0; }
	}

	public bool IsOwned
	{
		get { return Count > 0; }
	}

	public bool IsUnlocked
	{
		get { return UnlockLevel <= PlayerLevelManager.CurrentPlayerLevel.Level; }
	}
}

/// <summary>
/// The cards of Resources/Cards.xml.
/// </summary>
public static class CardManager
{
	static List<CardInfo> s_Cards;
	static Dictionary<string, CardInfo> s_CardIdList;

	static List<CardInfo> Cards
	{
		get
		{
			if(s_Cards == null)
			{
				s_Cards = Util.DeSerializeFromResource<List<CardInfo>>("Cards");
				s_CardIdList = new Dictionary<string, CardInfo>();
				foreach(CardInfo card in s_Cards)
				{
					s_CardIdList.Add(card.Id, card);
				}
			}
			return s_Cards;
		}
	}

	/// <summary>
	/// Cards by id.
	/// </summary>
	public static Dictionary<string, CardInfo> CardIdList
	{
		get { return Cards != null ? s_CardIdList : null; }
	}

	public static List<CardInfo> AllCards
	{
		get { return new List<CardInfo>(Cards); }
	}

	public static CardInfo GetCardById(string id)
	{
		CardInfo card;
		return id != null && CardIdList.TryGetValue(id, out card) ? card : null;
	}

	public static CardInfo GetCardByPowerType(PowerUpType powerType)
	{
		return Cards.Find(c => c.PowerType == powerType);
	}

	public static CardInfo GetCardByPowerIcon(string icon)
	{
		return Cards.Find(c => c.Icon == icon);
	}

	public static CardInfo GetCardByImageName(string image)
	{
		return Cards.Find(c => c.CardImage == image);
	}

	/// <summary>
	/// The cards of the ids in order, one entry per id (ids may repeat); unknown ids are skipped.
	/// </summary>
	public static List<CardInfo> GetCardsFromIds(string[] ids)
	{
		List<CardInfo> cards = new List<CardInfo>();
		foreach(string id in ids)
		{
			CardInfo card = GetCardById(id);
			if(card != null)
			{
				cards.Add(card);
			}
		}
		return cards;
	}
}
