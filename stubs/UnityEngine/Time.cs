// Stands in for the Unity engine: Time (fixed 1/30 s step per frame, not the wall clock), Random and Debug.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Time advances only when Step is called, by a fixed 1/30 s times timeScale, not by the wall
	/// clock as in Unity; unscaledDeltaTime always stays 1/30 s.
	/// </summary>
	public static class Time
	{
		internal const float Step30 = 1f / 30f;
		internal static double s_Time;
		static float s_Delta;
		static int s_Frame;
		static float s_TimeScale = 1f;

		internal static void Reset() { s_Time = 0; s_Delta = 0; s_Frame = 0; s_TimeScale = 1f; fixedDeltaTime = Step30; }
		internal static void Step()
		{
			s_Frame++;
			s_Delta = Step30 * s_TimeScale;
			s_Time += s_Delta;
		}

		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get { return s_Delta; } }
		public static float unscaledDeltaTime { get { return Step30; } }
		public static float fixedDeltaTime { get; set; } = Step30;
		public static int frameCount { get { return s_Frame; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }
	}

	public static class Random
	{
		static int s_Seed;
		static System.Random s_Rng = new System.Random(0);
		public static int seed { get { return s_Seed; } set { s_Seed = value; s_Rng = new System.Random(value); } }
		public static int Range(int min, int max) { return min >= max ? min : s_Rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * (float)(s_Rng.Next(0, 16777217) / 16777216.0); }
	}

	public enum LogType { Error, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { Headless.Engine.Log(Str(message), LogType.Log); }
		public static void LogWarning(object message) { Headless.Engine.Log(Str(message), LogType.Warning); }
		public static void LogError(object message) { Headless.Engine.Log(Str(message), LogType.Error); }
		public static void LogException(Exception e) { Headless.Engine.Log(e.ToString(), LogType.Exception); }
		static string Str(object o) { return o == null ? "Null" : o.ToString(); }
	}
}
