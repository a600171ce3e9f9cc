// Stand-in for the NGUI UI library (UIGrid): lays the active children out in cells.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Children in order, one a cell along x (the Horizontal arrangement); z is kept.
	public void Reposition()
	{
		Transform t = transform;
		int cell = 0;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			float z = child.localPosition.z;
			child.localPosition = new Vector3(cellWidth * cell, 0f, z);
			++cell;
		}
	}
}
