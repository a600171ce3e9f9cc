/// <summary>
/// What a computer racer does with a power it picks up (Power.m_PowerDec in the AI data).
/// </summary>
[System.Serializable]
public enum PowerDecision
{
	UseNow,
	Wait
}
