using System.Collections.Generic;

/// <summary>
/// Prepares the power odds the game and its computer racers draw from: each list's entries get
/// the bucket (m_fMin, m_fMax] of their weight (m_fWaitage), laid end to end from 0.
/// </summary>
public static class GenericAiInterface
{
	public static void PowerUpCollectionList(List<Power> powerList)
	{
		int max = 0;
		foreach (Power power in powerList)
		{
			power.m_fMin = max;
			max += (int)power.m_fWaitage;
			power.m_fMax = max;
		}
	}

	public static void PowerDecisionList(List<PowerDecisonProbability> decisions)
	{
		foreach (PowerDecisonProbability decision in decisions)
		{
			PowerUpCollectionList(decision.m_PowerList);
		}
	}
}
