using UnityEngine;

/// <summary>
/// Counts a racer's use of powers and the hits its powers made ("PowerHit" is broadcast to the
/// firer when one lands); hits go to the racer's GameStats.
/// </summary>
public class EventsTracker : MonoBehaviour
{
	public int m_iPowersUsed;
	public int m_iPowerHits;

	public void PowerUsed(PowerUpType powerType)
	{
		if (powerType != PowerUpType.None)
		{
			m_iPowersUsed++;
		}
	}

	void PowerHit(PowerUpType powerType)
	{
		m_iPowerHits++;
		PlayerController player = transform.parent != null ? transform.parent.GetComponent<PlayerController>() : GetComponent<PlayerController>();
		if (null != player && null != GameManager.Instance.m_GameStats && GameManager.Instance.m_GameStats.ContainsKey(player.m_PlayerInfo.m_sUserName))
		{
			GameManager.Instance.m_GameStats[player.m_PlayerInfo.m_sUserName].total_hits++;
		}
	}
}
