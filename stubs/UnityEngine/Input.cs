// Stands in for the Unity engine: Input (keys, touches) fed by the host's PressKey/Touch commands.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static List<KeyCode> s_PendingKeys = new List<KeyCode>();
		internal static List<Vector2> s_PendingTaps = new List<Vector2>();
		static List<KeyCode> s_Down = new List<KeyCode>();
		static Touch[] s_Touches = new Touch[0];

		internal static void Reset()
		{
			s_PendingKeys.Clear(); s_PendingTaps.Clear(); s_Down.Clear();
			s_Touches = new Touch[0];
		}
		/// <summary>
		/// A queued tap lasts two frames here: it is a touch in phase Began, then Ended, then it is
		/// dropped. Unity keeps a held touch over many frames, with Moved and Stationary phases in
		/// between.
		/// </summary>
		internal static void BeginFrame()
		{
			s_Down = new List<KeyCode>(s_PendingKeys);
			s_PendingKeys.Clear();
			List<Touch> now = new List<Touch>();
			foreach (Touch t in s_Touches)
				if (t.phase == TouchPhase.Began) { Touch e = t; e.m_Phase = TouchPhase.Ended; now.Add(e); }
			foreach (Vector2 p in s_PendingTaps)
				now.Add(new Touch { m_FingerId = now.Count, m_Position = p, m_Phase = TouchPhase.Began });
			s_PendingTaps.Clear();
			s_Touches = now.ToArray();
		}

		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
	}

	public struct Touch
	{
		internal int m_FingerId;
		internal Vector2 m_Position;
		internal TouchPhase m_Phase;
		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public enum TouchPhase { Began, Ended }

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
