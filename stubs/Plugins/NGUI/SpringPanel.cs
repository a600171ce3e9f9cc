// Stand-in for the NGUI UI library (SpringPanel): eases a panel to a target position over frames.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		float k = 1f - (float)System.Math.Exp(-strength * UITweener.UnscaledDeltaTime());
		Vector3 after = before + (target - before) * k;
		bool done = (target - after).sqrMagnitude < 0.01f;
		if (done) after = target;
		t.localPosition = after;

		// The clip area moves against the content, as the scroll view does.
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
		if (done) enabled = false;
	}
}
