// Stand-in for the NGUI UI library (UICamera): input switches and the current touch; events come from the start program.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// The camera, touch (-1 mouse, 0.. fingers) and screen position of the event being sent.
	public static Camera currentCamera;
	public static int currentTouchID = -1;
	public static Vector2 lastTouchPosition = Vector2.zero;

	public bool useMouse = true;
	public bool useTouch = true;
	public bool allowMultiTouch = true;

	// A tap on the object: an "OnClick" message to its scripts (UIEventListener, UIToggle...),
	// unless its collider is turned off, as a touch then passes through, or the UI cameras take
	// no input.
	public static void Tap(GameObject go)
	{
		UICamera[] cams = FindObjectsOfType<UICamera>();
		if (cams.Length > 0 && System.Array.TrueForAll(cams, c => !c.useMouse && !c.useTouch)) return;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
