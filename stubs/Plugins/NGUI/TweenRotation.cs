// Stand-in for the NGUI UI library (TweenRotation): tweens the local rotation (Euler angles) from 'from' to 'to'.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.zero;

	public Vector3 value { get { return transform.localEulerAngles; } set { transform.localEulerAngles = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from + (to - from) * factor;
	}
}
