// Stand-in for the NGUI UI library (UIScrollView): keeps drag state and moves its panel.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragFinished();

	// Called when a drag ends (this game's copy of the library added it).
	public OnDragFinished juneOnDragFinished;

	bool mPressed;
	bool mDragStarted;

	public bool isDragging { get { return mPressed && mDragStarted; } }

	// Moves the content by the amount and the clip area the other way, so the view follows.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	// A touch going down (true) or up (false) on the view; going down stops a spring, lifting after a drag ends the drag.
	public void Press(bool pressed)
	{
		SpringPanel spring = GetComponent<SpringPanel>();
		if (pressed && spring != null) spring.enabled = false;
		bool wasDragging = isDragging;
		mPressed = pressed;
		mDragStarted = false;
		if (!pressed && wasDragging && juneOnDragFinished != null) juneOnDragFinished();
	}

	// A touch on the view itself, as the code puts no UIDragScrollView on its content.
	void OnPress(bool pressed) { Press(pressed); }
	void OnDrag(Vector2 delta) { Drag(delta); }

	// A pressed touch moving by delta drags the content.
	public void Drag(Vector2 delta)
	{
		if (!mPressed) return;
		mDragStarted = true;
		MoveRelative(new Vector3(delta.x, delta.y, 0f));
	}
}
