// Stand-in for the NGUI UI library (UICamera): input switches and the current touch; events come from the start program.
using System.Collections.Generic;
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
		if (Touches(go)) UnityEngine.Headless.Engine.DuringFrame(() => go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver));
	}

	static bool Touches(GameObject go)
	{
		UICamera[] cams = FindObjectsOfType<UICamera>();
		if (cams.Length > 0 && System.Array.TrueForAll(cams, c => !c.useMouse && !c.useTouch)) return false;
		Collider col = go.GetComponent<Collider>();
		return col == null || col.enabled;
	}

	// A first finger's drag on the object by delta screen pixels over frames: "OnPress" (true) where the object shows,
	// "OnDrag" with each frame's move, "OnPress" (false), with the current camera, touch and position set first, as
	// NGUI sends them. The caller runs a frame after each step.
	public static IEnumerable<bool> Drag(GameObject go, Vector2 delta)
	{
		if (!Touches(go)) yield break;
		currentCamera = EventCamera();
		currentTouchID = 0;
		Vector3 start = currentCamera.WorldToViewportPoint(go.transform.position);
		lastTouchPosition = new Vector2(start.x * Screen.width, start.y * Screen.height);
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		const int steps = 5;
		for (int i = 0; i < steps; i++)
		{
			yield return true;
			lastTouchPosition += delta / steps;
			go.SendMessage("OnDrag", delta / steps, SendMessageOptions.DontRequireReceiver);
		}
		yield return true;
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
	}

	static Camera s_Camera;

	// The UI root's camera, kept: orthographic, a world unit to a screen pixel as the root's pixel-perfect scale makes it.
	static Camera EventCamera()
	{
		if (s_Camera == null)
		{
			GameObject go = new GameObject("[UICamera]");
			DontDestroyOnLoad(go);
			s_Camera = go.AddComponent<Camera>();
			s_Camera.orthographic = true;
			s_Camera.orthographicSize = Screen.height / 2f;
		}
		return s_Camera;
	}
}
