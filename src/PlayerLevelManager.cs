using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// One player level: the XP it starts at, the coin fee of a race at this level and the medals
/// won per finishing position (Resources/PlayerLevels.xml).
/// </summary>
public class PlayerLevelInfo
{
	[XmlAttribute] public int Level;
	[XmlAttribute] public int XP;
	[XmlAttribute] public int RaceFee;
	/// <summary>
	/// Medals for positions 1, 2, 3... separated by commas.
	/// </summary>
	[XmlAttribute("Medals")] public string MedalsByPosition = string.Empty;

	/// <summary>
	/// Medals won for finishing at the 1-based position; none past the listed positions.
	/// </summary>
	public int Medals(int position)
	{
		string[] medals = MedalsByPosition.Split(',');
		return position >= 1 && position <= medals.Length ? int.Parse(medals[position - 1]) : 0;
	}
}

/// <summary>
/// Player levels by XP.
/// </summary>
public static class PlayerLevelManager
{
	static List<PlayerLevelInfo> s_Levels;

	static List<PlayerLevelInfo> Levels
	{
		get
		{
			if(s_Levels == null)
			{
				s_Levels = Util.DeSerializeFromResource<List<PlayerLevelInfo>>("PlayerLevels");
				s_Levels.Sort((a, b) => a.XP.CompareTo(b.XP));
			}
			return s_Levels;
		}
	}

	public static PlayerLevelInfo CurrentPlayerLevel
	{
		get { return GetPlayerLevelInfoByXP(PlayerProfile.XP); }
	}

	/// <summary>
	/// The highest level whose starting XP has been reached.
	/// </summary>
	public static PlayerLevelInfo GetPlayerLevelInfoByXP(int xp)
	{
		PlayerLevelInfo result = Levels[0];
		foreach(PlayerLevelInfo level in Levels)
		{
			if(level.XP <= xp)
			{
				result = level;
			}
		}
		return result;
	}

	/// <summary>
	/// Share (0 to 1) of the way from the start of the level at this XP to the next level; 1 at the
	/// last level.
	/// </summary>
	public static float GetLevelCompletionPercentage(int xp)
	{
		PlayerLevelInfo current = GetPlayerLevelInfoByXP(xp);
		int index = Levels.IndexOf(current);
		if(index + 1 >= Levels.Count)
		{
			return 1f;
		}
		PlayerLevelInfo next = Levels[index + 1];
		return Math.Max(0f, Math.Min(1f, (float)(xp - current.XP) / (next.XP - current.XP)));
	}

	public static bool HasLeveledUp(int oldXP, int newXP)
	{
		return GetPlayerLevelInfoByXP(newXP).Level > GetPlayerLevelInfoByXP(oldXP).Level;
	}

	/// <summary>
	/// The lowest level at which a card unlocks.
	/// </summary>
	public static int GetUnlockLevelForFirstCard()
	{
		int level = int.MaxValue;
		foreach(CardInfo card in CardManager.AllCards)
		{
			level = Math.Min(level, card.UnlockLevel);
		}
		return level;
	}
}
