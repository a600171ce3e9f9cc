// Stand-in for spine-unity's SkeletonAnimation: holds the skeleton (colour) and its AnimationState; no mesh.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;

	Spine.Skeleton m_Skeleton;
	Spine.AnimationState m_State;

	public Spine.Skeleton skeleton
	{
		get
		{
			if (m_Skeleton == null)
				Reset();
			return m_Skeleton;
		}
	}

	public Spine.AnimationState state
	{
		get
		{
			if (m_State == null)
				Reset();
			return m_State;
		}
	}

	/// <summary>Builds a fresh skeleton (white) and animation state for the current data asset.</summary>
	public void Reset()
	{
		m_Skeleton = new Spine.Skeleton();
		m_State = new Spine.AnimationState();
	}
}
