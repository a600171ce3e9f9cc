using UnityEngine;

/// <summary>
/// A place on the level where a computer racer decides to jump: an obstacle, a power, a jumper,
/// a jump point, a platform edge or a trap. Each racer holds its own copy, whose decision and
/// target distance its DecisionManager set.
/// </summary>
public class DecisionMakingPoint
{
	public Vector3 m_GlobalPosition;
	public Transform m_AssociatedTransform;
	public ObjectType m_ObjectType;
	public Decision m_Decision = Decision.Perfect;
	/// <summary>
	/// The racer acts once it is closer than this along x.
	/// </summary>
	public float m_TargetDistance;
	/// <summary>
	/// Set once the racer has acted on this point.
	/// </summary>
	public bool m_bDone;

	public DecisionMakingPoint(Vector3 globalPosition, Transform associatedTransform, ObjectType objectType)
	{
		m_GlobalPosition = globalPosition;
		m_AssociatedTransform = associatedTransform;
		m_ObjectType = objectType;
	}
}
