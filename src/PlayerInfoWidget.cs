/*
 * Fills the player name, level, head icon and level bar from PlayerProfile, and refreshes whenever
 * NinjumpAPI raises OnSessionReceived. Clear blanks the widget and falls back to the Classic
 * character's default head.
 */
using UnityEngine;
using System;

public class PlayerInfoWidget : MonoBehaviour{
	
	public UILabel m_PlayerName;
	public UILabel m_LevelNumber;
	public UISprite m_LevelProgress;
	public UISprite m_CharacterIcon;

	void Start()
	{
	    Refresh();
        NinjumpAPI.OnSessionReceived += Refresh;
	}

    void OnDestroy()
    {
        NinjumpAPI.OnSessionReceived -= Refresh;
    }

	public void Refresh()
    {
        if (!PlayerProfile.IsRegistered)
            return;

        // Removing before adding means repeated Refresh calls don't each add another handler.
        NinjumpAPI.OnSessionReceived -= Refresh;
        NinjumpAPI.OnSessionReceived += Refresh;

        m_PlayerName.text = PlayerProfile.PlayerName;
        m_LevelNumber.text = String.Format("{0}", PlayerLevelManager.CurrentPlayerLevel.Level);

        Util.SetHeadIcon(m_CharacterIcon, PlayerProfile.CurrentCharacterHeadIcon, 1);
        // The bar is 145 wide at full completion; for example, 0.4 gives 58.
        m_LevelProgress.width = Convert.ToInt32(145 * PlayerProfile.LevelCompletionPercentage);
    }

    public void Clear()
    {
        m_PlayerName.text = String.Empty;
        m_LevelNumber.text = String.Empty;

        Character ClassicCharacter = CharacterManager.GetCharacterByName("Classic");
        Util.SetHeadIcon(m_CharacterIcon, ClassicCharacter.GetHeadIconForColorValue(ClassicCharacter.DefaultCharacterColorValue), 1);
        m_LevelProgress.width = 0;
    }


}
