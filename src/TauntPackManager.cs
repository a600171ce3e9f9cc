using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// One taunt line; "&lt;ninja&gt;" in the text stands for the name of the racer it is said to.
/// </summary>
public class TauntInfo
{
	[XmlAttribute] public string Id;
	[XmlAttribute("Text")] public string Taunt;
	[XmlAttribute] public string CurrencyType = "coin";
	[XmlAttribute] public int CurrencyValue;

	[XmlIgnore] public TauntPackInfo PackInfo;

	public bool IsPurchased
	{
		get { return GameElementManager.IsUnlocked(Id, "purchased_" + Id); }
	}

	public string GetCustomTaunt(string name)
	{
		return Taunt.Replace("<ninja>", name);
	}
}

/// <summary>
/// A pack of taunts for one moment: said by the player (manual) or by the game for the player
/// (auto: power hit, getting hit, lobby, win, loss).
/// </summary>
public class TauntPackInfo
{
	[XmlAttribute] public string Name;
	[XmlAttribute] public bool IsAuto;
	[XmlElement("Taunt")] public List<TauntInfo> Taunts = new List<TauntInfo>();
}

/// <summary>
/// The taunt packs of Resources/Taunts.xml.
/// </summary>
public static class TauntPackManager
{
	static List<TauntPackInfo> s_Packs;

	static List<TauntPackInfo> Packs
	{
		get
		{
			if(s_Packs == null)
			{
				s_Packs = Util.DeSerializeFromResource<List<TauntPackInfo>>("Taunts");
				foreach(TauntPackInfo pack in s_Packs)
				{
					pack.Taunts.ForEach(t => t.PackInfo = pack);
				}
			}
			return s_Packs;
		}
	}

	public static List<TauntPackInfo> ManualPacks
	{
		get { return Packs.FindAll(p => !p.IsAuto); }
	}

	public static List<TauntPackInfo> AutoPacks
	{
		get { return Packs.FindAll(p => p.IsAuto); }
	}

	public static TauntPackInfo GetPackByName(string name)
	{
		return Packs.Find(p => p.Name == name);
	}

	public static TauntInfo GetTauntById(string id)
	{
		foreach(TauntPackInfo pack in Packs)
		{
			TauntInfo taunt = pack.Taunts.Find(t => t.Id == id);
			if(taunt != null)
			{
				return taunt;
			}
		}
		return null;
	}
}
