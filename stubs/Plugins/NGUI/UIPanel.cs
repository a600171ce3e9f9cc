// Stand-in for the NGUI UI library (UIPanel): keeps depth and the clip region; no rendering.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public int depth;
	// x, y: centre; z, w: size.
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
	public Vector2 clipOffset = Vector2.zero;

	// The clip region moved by the offset, as the older API named it.
	public Vector4 clipRange
	{
		get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); }
		set { baseClipRegion = new Vector4(value.x - clipOffset.x, value.y - clipOffset.y, value.z, value.w); }
	}
}
