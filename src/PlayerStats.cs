/// <summary>
/// What the local player earned in the last race, shown on the results screen.
/// </summary>
public class PlayerStats
{
	public int m_iTotalCoins;
	public int m_iTotalPointsScored;
	public int m_iXPEarned;
	public int m_iCoinsEarned;
	public int m_iTrophiesEarned;
	public int m_iMedalsEarned;
}
