// Stands in for the Unity engine: Input (keys, mouse, touches) fed by the host's PressKey/Touch commands.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static List<KeyCode> s_PendingKeys = new List<KeyCode>();
		internal static List<Vector2> s_PendingTaps = new List<Vector2>();
		static List<KeyCode> s_Down = new List<KeyCode>(), s_Up = new List<KeyCode>();
		static Touch[] s_Touches = new Touch[0];
		static Vector3 s_Mouse;

		internal static void Reset()
		{
			s_PendingKeys.Clear(); s_PendingTaps.Clear(); s_Down.Clear(); s_Up.Clear();
			s_Touches = new Touch[0]; s_Mouse = Vector3.zero;
		}
		internal static void BeginFrame()
		{
			s_Up = s_Down;
			s_Down = new List<KeyCode>(s_PendingKeys);
			s_PendingKeys.Clear();
			List<Touch> now = new List<Touch>();
			foreach (Touch t in s_Touches)
				if (t.phase == TouchPhase.Began) { Touch e = t; e.m_Phase = TouchPhase.Ended; e.m_Delta = Vector2.zero; now.Add(e); }
			foreach (Vector2 p in s_PendingTaps)
			{
				now.Add(new Touch { m_FingerId = now.Count, m_Position = p, m_Phase = TouchPhase.Began, m_TapCount = 1, m_DeltaTime = Time.Step30 });
				s_Mouse = new Vector3(p.x, p.y, 0);
			}
			s_PendingTaps.Clear();
			s_Touches = now.ToArray();
		}

		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

		public static bool GetMouseButtonDown(int button) { return button == 0 && Array.Exists(s_Touches, t => t.phase == TouchPhase.Began); }
		public static bool GetMouseButton(int button) { return GetMouseButtonDown(button); }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Array.Exists(s_Touches, t => t.phase == TouchPhase.Ended); }
		public static Vector3 mousePosition { get { return s_Mouse; } }

		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
	}

	public struct Touch
	{
		internal int m_FingerId, m_TapCount;
		internal Vector2 m_Position, m_Delta;
		internal float m_DeltaTime;
		internal TouchPhase m_Phase;
		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public Vector2 deltaPosition { get { return m_Delta; } }
		public float deltaTime { get { return m_DeltaTime; } }
		public int tapCount { get { return m_TapCount; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}
}
