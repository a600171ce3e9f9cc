using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A race level (Resources/Levels.xml): its map scene, the AI tunings its computer racers draw
/// from and its power distribution.
/// </summary>
public class LevelInfo
{
	[XmlAttribute] public int LevelNumber;
	[XmlAttribute] public string Name;
	[XmlAttribute] public string MapName;
	/// <summary>
	/// Numbers of the AI tuning resources ("Level{n}") for this level, comma separated.
	/// </summary>
	[XmlAttribute] public string AILevelCSV = string.Empty;
	[XmlAttribute] public bool IsTutorial;
	[XmlAttribute] public string PowerDistributionResource = "PowerDistributionAll";

	/// <summary>
	/// A fresh copy of the level's power distribution, one entry per race position.
	/// </summary>
	public List<PowerStruct> PowerDistribution
	{
		get { return Util.DeSerializeFromResource<List<PowerStruct>>(PowerDistributionResource); }
	}
}

/// <summary>
/// The levels of Resources/Levels.xml: the maps of MapNames and the tutorial level.
/// </summary>
public static class LevelManager
{
	static List<LevelInfo> s_Levels;

	static List<LevelInfo> Levels
	{
		get
		{
			if(s_Levels == null)
			{
				s_Levels = Util.DeSerializeFromResource<List<LevelInfo>>("Levels");
			}
			return s_Levels;
		}
	}

	public static LevelInfo GetLevelInfoByLevelNumber(int levelNumber)
	{
		return Levels.Find(l => l.LevelNumber == levelNumber);
	}

	public static LevelInfo GetLevelByMapName(string mapName)
	{
		return Levels.Find(l => l.MapName == mapName);
	}

	public static LevelInfo GetTutorialLevel
	{
		get { return Levels.Find(l => l.IsTutorial); }
	}
}
