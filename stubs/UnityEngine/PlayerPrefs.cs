// Stands in for the Unity engine: PlayerPrefs, kept in a JSON file in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static bool s_Dirty;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			s_Values = new Dictionary<string, object>();
			s_Dirty = false;
			string f = FilePath;
			if (!File.Exists(f)) return;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(f)))
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					{
						JsonElement t = p.Value.GetProperty("t"), v = p.Value.GetProperty("v");
						switch (t.GetString())
						{
							case "i": s_Values[p.Name] = v.GetInt32(); break;
							case "f": s_Values[p.Name] = v.GetSingle(); break;
							default: s_Values[p.Name] = v.GetString(); break;
						}
					}
			}
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + f + ": " + e.Message); }
		}
		static Dictionary<string, object> Values { get { if (s_Values == null) Load(); return s_Values; } }

		internal static void Flush() { if (s_Dirty) Save(); }
		public static void Save()
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> kv in Values)
				d[kv.Key] = new Dictionary<string, object> { { "t", kv.Value is int ? "i" : kv.Value is float ? "f" : "s" }, { "v", kv.Value } };
			File.WriteAllText(FilePath, JsonSerializer.Serialize(d));
			s_Dirty = false;
		}

		static T Get<T>(string key, T def) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : def; }
		static void Set(string key, object v) { Values[key] = v; s_Dirty = true; }

		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
	}
}
