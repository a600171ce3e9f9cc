/*
 * Fills a small player card from a PlayerInfoWidgetData, with name, level, head icon and a
 * progress bar whose width grows with level completion. Clear blanks the card and shows the
 * "Classic" character's default head.
 */
using System;
using UnityEngine;

public class FBPlayerInfoWidget : MonoBehaviour 
{
	private const float PROGRESS_WIDTH = 145f;
	
	public UILabel m_PlayerName;
	public UILabel m_LevelNumber;
	public UISprite m_LevelProgress;
	public UISprite m_CharacterIcon;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	public void Populate(PlayerInfoWidgetData playerData)
	{
		m_PlayerName.text = playerData.playerName;
		m_LevelNumber.text = string.Format("{0}", playerData.playerLevel);
		Util.SetHeadIcon(m_CharacterIcon, playerData.characterHeadIcon);
		// The bar width is PROGRESS_WIDTH times the completion fraction, rounded to an int. For
		// example, 0.4 gives 58 and 1.0 fills all 145.
		m_LevelProgress.width = Convert.ToInt32(PROGRESS_WIDTH * playerData.playerLevelPercentage);
	}
	
	public void Clear()
	{
		m_PlayerName.text = string.Empty;
		m_LevelNumber.text = string.Empty;
		
		Character _Character = CharacterManager.GetCharacterByName("Classic");
		Util.SetHeadIcon(m_CharacterIcon, _Character.GetHeadIconForColorValue(_Character.DefaultCharacterColorValue));
		
		m_LevelProgress.width = 0;
	}
}
