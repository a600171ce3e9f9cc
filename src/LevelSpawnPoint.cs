using UnityEngine;

/// <summary>
/// A racer's start place on a map; m_iStartingPosition orders them (0 is the first).
/// </summary>
public class LevelSpawnPoint : MonoBehaviour
{
	public int m_iStartingPosition;
}
