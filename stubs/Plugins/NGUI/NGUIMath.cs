// Stand-in for the NGUI UI library (NGUIMath): bounds of widget rectangles.
using UnityEngine;

public static class NGUIMath
{
	// The box holding every widget rectangle under t, in t's local space (empty at the origin if none).
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		Matrix4x4 toLocal = t.worldToLocalMatrix;
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
		{
			Vector2 po = w.pivotOffset;
			float x0 = -po.x * w.width, y0 = -po.y * w.height;
			Matrix4x4 m = toLocal * w.transform.localToWorldMatrix;
			for (int i = 0; i < 4; ++i)
			{
				Vector3 p = m.MultiplyPoint3x4(new Vector3(x0 + (i & 1) * w.width, y0 + (i >> 1) * w.height, 0f));
				if (!any) b = new Bounds(p, Vector3.zero);
				else b.Encapsulate(p);
				any = true;
			}
		}
		return b;
	}
}
