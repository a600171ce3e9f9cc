using UnityEngine;

/// <summary>
/// A platform edge where computer racers jump to the next platform, unless skipped.
/// </summary>
public class PlatformCheckPoint : MonoBehaviour
{
	public bool m_SkipCheckPoint;
	public bool m_DoubleJump;
	public float m_DoubleJumpInterval;

	void Start()
	{
		AIManager.instance.m_ListofDecisionMakingPoints.Add(new DecisionMakingPoint(transform.position, transform, ObjectType.PlatformCheckPoint));
	}
}
