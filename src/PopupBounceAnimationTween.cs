/*
 * Chains a three-leg bounce on TweenPosition through the OnFinished callback added in Start. The
 * tween goes forward from the stored start to Bottom.y, then in reverse from Bottom.y to Up.y,
 * then forward from Up.y to the stored end, after which from and to are restored. The callback
 * tells the legs apart by direction and by the y value that from currently holds.
 */
using UnityEngine;

public class PopupBounceAnimationTween : TweenPosition
{
	public	Vector3 Bottom;
	public	Vector3 Up;

	private Vector3 m_InitialFrom = Vector3.zero;
	private Vector3 m_InitialTo = Vector3.zero;

	void Start ()
	{
		AddOnFinished (delegate() {					
			if (direction == AnimationOrTween.Direction.Forward) {
				if (from.y == m_InitialFrom.y) {
					from.y = Up.y;
					method = UITweener.Method.EaseIn;
					duration = 0.2f;
					PlayReverse ();
				} else {
					from.y = m_InitialFrom.y;
					to.y = m_InitialTo.y;
				}
			} else {
				if (from.y == Up.y) {
					to.y = m_InitialTo.y;
					method = UITweener.Method.EaseIn;
					duration = 0.1f;
					PlayForward ();

				} else {
					from.y = m_InitialFrom.y;
				}
			}


		});
	}

	public void PlayAppearAnim ()
	{
		// The first from/to pair is captured only while m_InitialFrom is still zero, so later
		// calls reuse it.
		if (m_InitialFrom == Vector3.zero) {
			m_InitialFrom = new Vector3 (from.x, from.y, from.z);
			m_InitialTo = new Vector3 (to.x, to.y, to.z);

		}
		method = UITweener.Method.EaseIn;
		duration = 0.2f;
		to.y = Bottom.y;
		PlayForward ();
	}

	public void Close ()
	{
		from.y = m_InitialFrom.y;
		to.y = m_InitialTo.y;
		duration = 0.2f;
		ResetToBeginning ();
	}

	[ContextMenu("Set 'From' to current value")]
	public override void SetStartToCurrentValue () { from = value; }
	[ContextMenu("Set 'To' to current value")]
	public override void SetEndToCurrentValue () { to = value; Bottom = value; Up = value; }
}
