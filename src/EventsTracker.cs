using UnityEngine;

/// <summary>
/// Counts the hits a racer's powers made ("PowerHit" is broadcast to the firer when one lands) in
/// the racer's GameStats.
/// </summary>
public class EventsTracker : MonoBehaviour
{
	/// <summary>
	/// Nothing reads a count of the powers used.
	/// </summary>
	public void PowerUsed(PowerUpType powerType)
	{
	}

	void PowerHit(PowerUpType powerType)
	{
		PlayerController player = transform.parent != null ? transform.parent.GetComponent<PlayerController>() : GetComponent<PlayerController>();
		if (null != player && null != GameManager.Instance.m_GameStats && GameManager.Instance.m_GameStats.ContainsKey(player.m_PlayerInfo.m_sUserName))
		{
			GameManager.Instance.m_GameStats[player.m_PlayerInfo.m_sUserName].total_hits++;
		}
	}
}
