using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A price of a game element: currency "coin", "jade" or "usd" and the amount.
/// </summary>
public class GameElementCurrency
{
	[XmlAttribute] public string Type;
	[XmlAttribute] public float Value;
}

public class GameElementCurrencyList : List<GameElementCurrency>
{
	public GameElementCurrency GetCurrencyByCurrencyType(string type)
	{
		return Find(c => string.Compare(c.Type, type, true) == 0);
	}
}

/// <summary>
/// Anything the player can buy, win or unlock, by id: characters ("character"), colours ("color"),
/// taunts ("taunt"), cards ("card"), card packs ("cardpacks"), coin packs ("coin"), jade packs
/// ("jade"), features ("feature") and offers ("offer"). Value is the quantity the element gives.
/// </summary>
public class GameElement
{
	[XmlAttribute] public string Id;
	[XmlAttribute] public string Type;
	[XmlAttribute] public int Value = 1;
	[XmlAttribute] public string Name;
	[XmlAttribute] public string Image;
	/// <summary>
	/// The app store product of an element sold for money.
	/// </summary>
	[XmlAttribute] public string ProductId;
	[XmlElement("Currency")] public GameElementCurrencyList Currency = new GameElementCurrencyList();
	/// <summary>
	/// What an offer gives: the ids of the elements it holds (a character and its colour, a card pack).
	/// </summary>
	[XmlElement("Holds")] public List<string> Holds = new List<string>();

	/// <summary>
	/// The character of a colour.
	/// </summary>
	[XmlIgnore] public GameElement Parent;

	public static GameElement GetElementBy(string id, string type, int value, string currencyType, double cost)
	{
		GameElement element = new GameElement { Id = id, Type = type, Value = value };
		element.Currency.Add(new GameElementCurrency { Type = currencyType, Value = (float)cost });
		return element;
	}
}

/// <summary>
/// All game elements: those of Resources/GameElements.xml plus the characters, colours, taunts and
/// cards of their own catalogues. Unlocks are kept on the signed-in player and mirrored in
/// LocalStorage ("purchased_{id}", "purchased_color_{id}") for when there is none.
/// </summary>
public static class GameElementManager
{
	static Dictionary<string, GameElement> s_Elements;

	static Dictionary<string, GameElement> Elements
	{
		get
		{
			if(s_Elements == null)
			{
				s_Elements = new Dictionary<string, GameElement>();
				foreach(GameElement element in Util.DeSerializeFromResource<List<GameElement>>("GameElements"))
				{
					s_Elements[element.Id] = element;
				}
				foreach(Character character in CharacterManager.AllCharacters)
				{
					GameElement parent = Add(character.Id, "character", character.CurrencyTypeStr, character.CurrencyValue);
					foreach(CharacterColor color in character.Colors)
					{
						Add(color.Id, "color", color.CurrencyTypeStr, color.CurrencyValue).Parent = parent;
					}
				}
				List<TauntPackInfo> packs = TauntPackManager.ManualPacks;
				packs.AddRange(TauntPackManager.AutoPacks);
				foreach(TauntPackInfo pack in packs)
				{
					pack.Taunts.ForEach(t => Add(t.Id, "taunt", t.CurrencyType, t.CurrencyValue));
				}
				CardManager.AllCards.ForEach(card => Add(card.Id, "card", null, 0));
			}
			return s_Elements;
		}
	}

	static GameElement Add(string id, string type, string currencyType, int cost)
	{
		GameElement element = new GameElement { Id = id, Type = type };
		if(currencyType != null)
		{
			element.Currency.Add(new GameElementCurrency { Type = currencyType.ToLower(), Value = cost });
		}
		s_Elements[id] = element;
		return element;
	}

	public static GameElement GetGameElementById(string id)
	{
		GameElement element;
		return id != null && Elements.TryGetValue(id, out element) ? element : null;
	}

	/// <summary>
	/// Elements of one type, in catalogue order.
	/// </summary>
	public static List<GameElement> GetGameElementsByType(string type)
	{
		List<GameElement> result = new List<GameElement>();
		foreach(GameElement element in Elements.Values)
		{
			if(element.Type == type)
			{
				result.Add(element);
			}
		}
		return result;
	}

	/// <summary>
	/// Whether the signed-in player owns the element; without a player, the local flag.
	/// </summary>
	public static bool IsUnlocked(string id, string localKey)
	{
		if(NinjumpAPI.Player != null && NinjumpAPI.Player.UnlockedContent != null)
		{
			return NinjumpAPI.Player.UnlockedContent.Contains(id);
		}
		return LocalStorage.Instance.GetBoolOrDefault(localKey);
	}

	/// <summary>
	/// Records an element as the player's: features and cards in their own lists, characters,
	/// colours and taunts in the unlocked content and the local flags. Packs of coins, jade, cards
	/// and offers are not kept (the server's stats and cards carry what they gave).
	/// </summary>
	public static void AddToUnlockedContent(string id)
	{
		GameElement element = GetGameElementById(id);
		if(element == null)
		{
			return;
		}
		Player player = NinjumpAPI.Player;
		switch(element.Type)
		{
		case "feature":
			if(player != null && !player.GameFeaturesUnlocked.Contains(id))
			{
				player.GameFeaturesUnlocked.Add(id);
			}
			break;
		case "card":
			if(player != null && !player.CardsUnlocked.Contains(id))
			{
				player.CardsUnlocked.Add(id);
			}
			break;
		case "character":
		case "color":
		case "taunt":
			if(player != null && !player.UnlockedContent.Contains(id))
			{
				player.UnlockedContent.Add(id);
			}
			LocalStorage.Instance.SetBool((element.Type == "color" ? "purchased_color_" : "purchased_") + id, true);
			break;
		}
	}

	/// <summary>
	/// Gives a gift: a currency ("coin"/"jade", or a coin/jade pack times its quantity), cards, or
	/// an element to unlock.
	/// </summary>
	public static void AcceptGift(string id, int quantity)
	{
		GameElement element = GetGameElementById(id);
		string type = element != null ? element.Type : id.ToLower().TrimEnd('s');
		int amount = element != null ? element.Value * quantity : quantity;
		Player player = NinjumpAPI.Player;
		switch(type)
		{
		case "coin":
			int coins = PlayerProfile.Coins + amount;
			if(player != null && player.PlayerStat != null)
			{
				player.PlayerStat.Coins = coins;
			}
			LocalStorage.Instance.SetInt("coins", coins);
			break;
		case "jade":
			int jades = PlayerProfile.Jades + amount;
			if(player != null && player.PlayerStat != null)
			{
				player.PlayerStat.Jade = jades;
			}
			LocalStorage.Instance.SetInt("jades", jades);
			break;
		case "card":
			if(player != null && player.Cards != null)
			{
				player.Cards.AddCard(id, quantity);
			}
			break;
		case "character":
		case "color":
		case "taunt":
		case "feature":
			AddToUnlockedContent(id);
			break;
		}
	}
}
