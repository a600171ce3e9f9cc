// Stands in for the Unity engine: Application (scenes, paths, platform), Screen, SystemInfo, AndroidJava* (absent off Android).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback s_LogCallback;

		/// <summary>
		/// Always reports Android and never isPlaying false, whatever machine runs it, unlike
		/// Unity, which reports the player's real platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// The folder comes from GAME_DATA_DIR or falls under the user profile, and is created on
		/// every read; Unity picks a per-platform app folder instead.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(d)) d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
				Directory.CreateDirectory(d);
				return d;
			}
		}
		public static string temporaryCachePath { get { string d = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(d); return d; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;

		public static string loadedLevelName { get { return Headless.Engine.s_LoadedScene; } }
		public static void LoadLevel(string name) { Headless.Engine.RequestLoad(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Headless.Engine.RequestLoad(name); }

		public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
		public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }
		/// <summary>
		/// Nothing exits here: live enabled scripts get OnApplicationQuit and PlayerPrefs are
		/// saved, while Unity also stops the player.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("[Application] Quit");
			foreach (MonoBehaviour mb in Headless.Engine.s_Behaviours.ToArray())
				if (mb.m_OnEnabled && !mb.m_Destroyed) Headless.Messages.Magic(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is fixed at 1280 by 720 at 320 dpi, unlike Unity, which reports the real
		/// display.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 320f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// The id is the MD5 hex of persistentDataPath, so it changes with GAME_DATA_DIR; Unity
		/// gives the device's own id.
		/// </summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (MD5 md5 = MD5.Create())
				{
					byte[] h = md5.ComputeHash(Encoding.UTF8.GetBytes(Application.persistentDataPath));
					StringBuilder sb = new StringBuilder();
					foreach (byte b in h) sb.Append(b.ToString("x2"));
					return sb.ToString();
				}
			}
		}
		public static string deviceModel { get { return "Headless Device"; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static int systemMemorySize { get { return 2048; } }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected AndroidJavaObject() { }
		public void Dispose() { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T GetStatic<T>(string fieldName) { return default(T); }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>
		/// Construction always throws AndroidJavaException even though platform says Android, so no
		/// Java call here ever reaches Java.
		/// </summary>
		public AndroidJavaClass(string className) { throw new AndroidJavaException("AndroidJavaClass '" + className + "' is only available on Android."); }
	}
	public class AndroidJavaException : Exception { public AndroidJavaException(string message) : base(message) { } }
}
