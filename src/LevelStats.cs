/// <summary>
/// Per-level record kept by GameManager.
/// </summary>
[System.Serializable]
public class LevelStats
{
	public int m_iLevelNumber;
}
