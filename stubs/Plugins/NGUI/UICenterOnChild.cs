// Stand-in for the NGUI UI library (UICenterOnChild): springs the scroll view to its nearest child.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;

	GameObject mCenteredObject;
	public GameObject centeredObject { get { return mCenteredObject; } }

	// Finds the active child nearest the centre of the parent scroll view's clip area and springs
	// the view so that child sits in the centre.
	public void Recenter()
	{
		UIScrollView view = null;
		// GetComponents, as a placeholder answers GetComponent by adding one.
		for (Transform p = transform; p != null && view == null; p = p.parent)
			view = p.GetComponents<UIScrollView>().Length > 0 ? p.GetComponents<UIScrollView>()[0] : null;
		if (view == null) return;

		UIPanel panel = view.GetComponent<UIPanel>();
		Transform panelTrans = view.transform;
		Vector4 cr = panel.clipRange;
		Vector3 centre = new Vector3(cr.x, cr.y, 0f);

		Transform t = transform;
		Transform closest = null;
		float min = float.MaxValue;
		Vector3 closestLocal = Vector3.zero;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeInHierarchy) continue;
			Vector3 local = panelTrans.worldToLocalMatrix.MultiplyPoint3x4(child.position);
			local.z = 0f;
			float d = (local - centre).sqrMagnitude;
			if (d < min)
			{
				min = d;
				closest = child;
				closestLocal = local;
			}
		}
		if (closest == null) return;

		mCenteredObject = closest.gameObject;
		SpringPanel.Begin(view.gameObject, panelTrans.localPosition - (closestLocal - centre), springStrength);
	}
}
