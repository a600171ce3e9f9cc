using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Decides, for one kind of decision point, how a computer racer meets it: each DecisionOdds
/// gives a decision, its chance in percent and the distance at which the racer acts.
/// </summary>
public class DecisionManager
{
	/// <summary>
	/// Target distance when no odds are given.
	/// </summary>
	public const float DEFAULT_DISTANCE = 150f;

	List<DecisionOdds> m_Odds;

	public DecisionManager(List<DecisionOdds> odds)
	{
		m_Odds = odds ?? new List<DecisionOdds>();
	}

	public void TakeDecision(DecisionMakingPoint point)
	{
		point.m_Decision = Decision.Perfect;
		point.m_TargetDistance = DEFAULT_DISTANCE;
		float roll = UnityEngine.Random.Range(0f, 100f);
		float sum = 0;
		foreach (DecisionOdds odds in m_Odds)
		{
			sum += odds.m_fChance;
			if (roll < sum)
			{
				point.m_Decision = odds.m_Decision;
				point.m_TargetDistance = odds.m_fDistance;
				return;
			}
		}
	}
}

[System.Serializable]
public class DecisionOdds
{
	[XmlElement("Decision")]
	public Decision m_Decision;
	[XmlElement("Chance")]
	public float m_fChance;
	[XmlElement("Distance")]
	public float m_fDistance;
}
