/*
 * Holds the values that FBPlayerInfoWidget.Populate displays, filled in by hand or taken from a
 * Player's stats.
 */
using UnityEngine;

public class PlayerInfoWidgetData
{
	public string playerName;
	public int playerLevel;
	public string characterHeadIcon;
	public float playerLevelPercentage;
	
	public PlayerInfoWidgetData()
	{
		
	}
	
	public PlayerInfoWidgetData(Player player)
	{
		// With a null player every field keeps its default: null name and icon, and zero level and
		// progress.
		if(player != null)
		{
			playerName 		= player.Name;
			playerLevel 	= player.PlayerStat.Level;
			
			Character _Character = CharacterManager.GetCharacterByAtlas(player.PlayerStat.CurrentCharacterAtlas);
			characterHeadIcon = _Character.GetHeadIconForColorValue(player.PlayerStat.CurrentCharacterColour);
			
			playerLevelPercentage = player.PlayerStat.LevelCompletionPercentage;
		}
	}
}
