using UnityEngine;

/// <summary>
/// A level marker where computer racers jump (and, if set, jump again after an interval).
/// </summary>
public class JumpDecisionPoint : MonoBehaviour
{
	public bool m_DoubleJump;
	public float m_DoubleJumpInterval;

	void Start()
	{
		AIManager.instance.m_ListofDecisionMakingPoints.Add(new DecisionMakingPoint(transform.position, transform, ObjectType.JumpPoint));
	}
}
