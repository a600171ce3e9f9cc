using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Tuning of a computer racer, read from the level's AI data file (Util.DeSerializeFromResource):
/// the odds of its decisions at each kind of point and of its use of powers. Percentages are 0-100.
/// </summary>
[System.Serializable]
public class AiVariables
{
	[XmlArray("GapDecisionList"), XmlArrayItem("Odds")]
	public List<DecisionOdds> m_GapDecisionList = new List<DecisionOdds>();
	[XmlArray("JumperDecisionList"), XmlArrayItem("Odds")]
	public List<DecisionOdds> m_JumperDecisionList = new List<DecisionOdds>();
	[XmlArray("TrapDecisionList"), XmlArrayItem("Odds")]
	public List<DecisionOdds> m_TrapDecisionList = new List<DecisionOdds>();
	[XmlArray("PowerDecisionList"), XmlArrayItem("PowerDecision")]
	public List<PowerDecisonProbability> m_PowerDecisionList = new List<PowerDecisonProbability>();

	[XmlElement("ShieldUsePercentage")]
	public float m_fShieldUsePercentage = 50f;
	[XmlElement("TrapShootImmediatePercentage")]
	public float m_fTrapShootImmediatePercentage = 50f;
	// No data file sets these: they keep their defaults.
	public float m_fForwardRaycastDistance = 300f;
	public float m_fJumpTimer = 0.1f;
	public float m_fWaitForShootTime = 3f;
	public float m_fSuperRun_NonFatified = 50f;
	public float m_fSuperRun_Fatified = 90f;
	public float m_fTrapJunctionUsePercentage = 50f;

	[XmlIgnore]
	public float m_fStartJumpTime;
	[XmlIgnore]
	public bool m_bPowerUsed;
	[XmlIgnore]
	public RaycastHit m_ForwardHit;
}
