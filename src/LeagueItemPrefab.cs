using UnityEngine;

/// <summary>
/// One row of the league table (LeaguesScript fills it).
/// </summary>
public class LeagueItemPrefab : MonoBehaviour
{
	public UISprite m_BG;
	public UILabel m_Rank;
	public UILabel m_PlayerName;
	public UILabel m_Medals;
	public UILabel m_Rewards;
	public UISprite m_RewardIcon;
	public UISprite m_LeagueIcon;
	public GameObject m_SelectedIcon;
	public UISprite m_YouIcon;
}
