// Stands in for the Unity engine: Resources (data files from Resources/ next to the program, else blank placeholders) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		internal static Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly string[] s_Ext = { ".xml", ".json", ".txt", ".csv", ".bytes" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type.FullName;
			Object o;
			if (s_Cache.TryGetValue(key, out o) && o != null) return o;
			string name = Path.GetFileName(path);
			if (type == typeof(Object) || type == typeof(TextAsset))
				foreach (string ext in s_Ext)
				{
					string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
					if (File.Exists(file)) { o = new TextAsset(File.ReadAllBytes(file)); o.name = name; break; }
				}
			if (o == null)
			{
				if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				{
					GameObject g = new GameObject(name, true);
					g.m_Placeholder = true;
					o = type == typeof(Object) || type == typeof(GameObject) ? g : (Object)g.GetComponent(type);
				}
				else o = Headless.Placeholders.Asset(type, name);
			}
			if (o != null) s_Cache[key] = o;
			// A prefab is one object whether it is asked for as a GameObject or untyped.
			if (o is GameObject) s_Cache[path + "|" + typeof(Object).FullName] = s_Cache[path + "|" + typeof(GameObject).FullName] = o;
			return o;
		}
		/// <summary>
		/// This finishes at once and unloads nothing. Unity frees assets that are no longer
		/// referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;
		public TextAsset() { m_Bytes = new byte[0]; }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}
}
