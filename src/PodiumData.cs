/// <summary>
/// One racer's finish: who, when, in which position, and the special powers (cards) used.
/// </summary>
public class PodiumData
{
	public PlayerInfo m_PlayerInfo;
	public PlayerController m_PlayerController;
	public string m_sPlayerTag;
	public float m_fFinishedTime;
	public int m_iFinishedPosition;
	public int m_PlayerNetworkViewID;
	public int m_iPhotonActorID;
	public PowerUpType m_SpecialPower_01 = PowerUpType.Empty;
	public PowerUpType m_SpecialPower_02 = PowerUpType.Empty;
	public PowerUpType m_SpecialPower_03 = PowerUpType.Empty;

	public PodiumData()
	{
	}

	public PodiumData(PlayerInfo playerInfo, int finishedPosition, float finishedTime, string playerTag)
	{
		m_PlayerInfo = playerInfo;
		m_iFinishedPosition = finishedPosition;
		m_fFinishedTime = finishedTime;
		m_sPlayerTag = playerTag;
	}
}
