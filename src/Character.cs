using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public enum CurrencyType
{
	CURRENCY_COIN,
	CURRENCY_JADE
}

/// <summary>
/// A costume colour of a character (Resources/Characters.xml).
/// </summary>
public class CharacterColor
{
	/// <summary>
	/// Names of the colour codes, as sent with events.
	/// </summary>
	public static readonly Dictionary<string, string> CharacterColorConstants = new Dictionary<string, string>
	{
		{"ffffff", "White"}, {"e53935", "Red"}, {"1e88e5", "Blue"}, {"43a047", "Green"},
		{"fdd835", "Yellow"}, {"8e24aa", "Purple"}, {"fb8c00", "Orange"}, {"212121", "Black"}
	};

	[XmlAttribute] public string Id;
	[XmlAttribute] public string ColorValue;
	[XmlAttribute] public string HeadIcon;
	[XmlAttribute] public bool IsDefault;
	[XmlAttribute] public string CurrencyTypeStr = "Coin";
	[XmlAttribute] public int CurrencyValue;

	/// <summary>
	/// Owned by the signed-in player, or (without one) marked purchased on this device.
	/// </summary>
	public bool IsPurchased
	{
		get { return GameElementManager.IsUnlocked(Id, "purchased_color_" + Id); }
	}
}

/// <summary>
/// A playable character and its colours (Resources/Characters.xml).
/// </summary>
public class Character
{
	const string NO_COLOR = "ffffff";

	[XmlAttribute] public string Id;
	[XmlAttribute] public string Name;
	[XmlAttribute] public string ShortName;
	/// <summary>
	/// The line shown under the name in the costume store.
	/// </summary>
	[XmlAttribute] public string Quote;
	[XmlAttribute] public string CharacterAtlas;
	[XmlAttribute] public string HeadIcon;
	[XmlAttribute] public string Trail;
	[XmlAttribute] public float HeightOffset;
	[XmlAttribute] public bool IsNew;
	[XmlAttribute] public float NewTagPos;
	/// <summary>
	/// "x,y" of the new/free tag on the costume list.
	/// </summary>
	[XmlAttribute] public string NewTagScrollCords = string.Empty;
	[XmlAttribute] public string CurrencyTypeStr = "Coin";
	[XmlAttribute] public int CurrencyValue;

	/// <summary>
	/// Skeleton slots that take the costume colour; null when the character's colour cannot be chosen.
	/// </summary>
	[XmlArray("Attachments"), XmlArrayItem("Slot")] public string[] ColorableAttachments;

	[XmlElement("Color")] public List<CharacterColor> Colors = new List<CharacterColor>();

	public CurrencyType CurrencyType
	{
		get { return string.Compare(CurrencyTypeStr, "jade", true) == 0 ? CurrencyType.CURRENCY_JADE : CurrencyType.CURRENCY_COIN; }
	}

	public bool IsPurchased
	{
		get { return GameElementManager.IsUnlocked(Id, "purchased_" + Id); }
	}

	/// <summary>
	/// The colour can be chosen: the character has colourable slots (Monk and Panda have only their default colour).
	/// </summary>
	public bool HasColors
	{
		get { return ColorableAttachments != null; }
	}

	public List<string> AvailableColors
	{
		get { return Colors.ConvertAll(c => c.ColorValue); }
	}

	public CharacterColor DefaultCharacterColor
	{
		get { return Colors.Find(c => c.IsDefault); }
	}

	public string DefaultCharacterColorValue
	{
		get { return DefaultCharacterColor != null ? DefaultCharacterColor.ColorValue : NO_COLOR; }
	}

	/// <summary>
	/// The colour last chosen for this character (NinjumpAPI stores its id), or null.
	/// </summary>
	public string LastSelectedColorValue
	{
		get
		{
			CharacterColor color = GetCharacterColourById(LocalStorage.Instance.GetString("last_colour_" + Id));
			return color != null ? color.ColorValue : null;
		}
	}

	public CharacterColor GetCharacterColorByValue(string colorValue)
	{
		return Colors.Find(c => string.Compare(c.ColorValue, colorValue, true) == 0);
	}

	public CharacterColor GetCharacterColourById(string colorId)
	{
		return Colors.Find(c => c.Id == colorId);
	}

	public string GetHeadIconForColorValue(string colorValue)
	{
		CharacterColor color = GetCharacterColorByValue(colorValue);
		return color != null && !string.IsNullOrEmpty(color.HeadIcon) ? color.HeadIcon : HeadIcon;
	}

	/// <summary>
	/// Tints the colourable slots of the skeleton.
	/// </summary>
	public void SetCharacterColor(Spine.Skeleton skeleton, Color color)
	{
		if(skeleton == null || ColorableAttachments == null)
		{
			return;
		}
		foreach(string slotName in ColorableAttachments)
		{
			Spine.Slot slot = skeleton.FindSlot(slotName);
			if(slot != null)
			{
				slot.r = color.r;
				slot.g = color.g;
				slot.b = color.b;
				slot.a = color.a;
			}
		}
	}
}
