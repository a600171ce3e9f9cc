using UnityEngine;

/// <summary>
/// One row of the friends leaderboard (LeaguesScript fills it and reads PlayerStats back on tap).
/// </summary>
public class LeaderboardFriendItemPrefab : MonoBehaviour
{
	public UISprite BG;
	public UILabel Rank;
	public UILabel Name;
	public UILabel Trophies;
	public UISprite LeagueIcon;
	public GameObject m_SelectedIcon;
	public UISprite m_YouIcon;
	public PlayerStat PlayerStats;
}
