using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Game-wide helpers: logging, resources, colours, timestamps, small collection helpers, device info.
/// </summary>
public static class Util
{
	static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	static int _RequestNumber = 0;

	/// <summary>
	/// Set by NinjumpAPI from whether the last session request came back with a session id.
	/// </summary>
	public static bool IsInternetReachable = true;

	#region Logging
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
	#endregion

	#region Resources
	/// <summary>
	/// Reads the XML TextAsset at Resources/name and deserializes it as T.
	/// </summary>
	public static T DeSerializeFromResource<T>(string name)
	{
		TextAsset asset = Resources.Load(name) as TextAsset;
		if(asset == null)
		{
			LogError("[Util] DeSerializeFromResource missing resource: " + name);
			return default(T);
		}
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		using(StringReader reader = new StringReader(asset.text))
		{
			return (T)serializer.Deserialize(reader);
		}
	}
	#endregion

	#region UI
	/// <summary>
	/// Shows a character head icon on the sprite at its own size times scale.
	/// </summary>
	public static void SetHeadIcon(UISprite sprite, string iconName, float scale = 1f)
	{
		sprite.spriteName = iconName;
		sprite.MakePixelPerfect();
		sprite.width = Mathf.RoundToInt(sprite.width * scale);
		sprite.height = Mathf.RoundToInt(sprite.height * scale);
	}

	/// <summary>
	/// Colour from a hex code "RRGGBB" (optionally "#RRGGBB" or "RRGGBBAA").
	/// </summary>
	public static Color GetColorByCode(string code)
	{
		string hex = code.TrimStart('#');
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	public static string ToTitleCase(object value)
	{
		return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value.ToString().ToLowerInvariant());
	}
	#endregion

	#region Time
	public static int ToUnixTimestamp(DateTime dateTime)
	{
		return (int)(dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
	}

	public static DateTime FromUnixTimestamp(long timestamp)
	{
		return UNIX_EPOCH.AddSeconds(timestamp);
	}

	public static int CurrentUTCTimestamp
	{
		get { return ToUnixTimestamp(DateTime.UtcNow); }
	}

	/// <summary>
	/// The device's offset from UTC, e.g. "+05:30".
	/// </summary>
	public static string GetTimeZone()
	{
		TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
		return (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm");
	}
	#endregion

	#region Hashing and device
	public static string SHA1Encode(string data)
	{
		using(SHA1 sha = SHA1.Create())
		{
			byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(data));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach(byte b in hash)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}

	/// <summary>
	/// Number of the next request made in this run (each call gives a new, larger number).
	/// </summary>
	public static int GetRequestNumber()
	{
		return ++_RequestNumber;
	}

	public static string DeviceId
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	public static string DeviceModel
	{
		get { return SystemInfo.deviceModel; }
	}
	#endregion

	#region Collections
	public static bool Contains<T>(IEnumerable<T> items, T item)
	{
		foreach(T x in items)
		{
			if(EqualityComparer<T>.Default.Equals(x, item))
				return true;
		}
		return false;
	}

	public static void AddElementToArray<T>(ref T[] array, T element)
	{
		int length = (array == null) ? 0 : array.Length;
		Array.Resize(ref array, length + 1);
		array[length] = element;
	}

	public static T FirstOrDefault<T>(IEnumerable<T> items, Func<T, bool> predicate)
	{
		foreach(T x in items)
		{
			if(predicate(x))
				return x;
		}
		return default(T);
	}

	public static void ForEach<T>(IEnumerable<T> items, Action<T> action)
	{
		foreach(T x in items)
			action(x);
	}

	public static List<T> FilterList<T>(IEnumerable<T> items, Func<T, bool> predicate)
	{
		List<T> result = new List<T>();
		foreach(T x in items)
		{
			if(predicate(x))
				result.Add(x);
		}
		return result;
	}

	public static List<TResult> Select<T, TResult>(IEnumerable<T> items, Func<T, TResult> selector)
	{
		List<TResult> result = new List<TResult>();
		foreach(T x in items)
			result.Add(selector(x));
		return result;
	}

	/// <summary>
	/// Returns the items in a random order (UnityEngine.Random, Fisher-Yates).
	/// </summary>
	public static T[] Shuffle<T>(T[] items)
	{
		T[] result = (T[])items.Clone();
		for(int i = result.Length - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = result[i];
			result[i] = result[j];
			result[j] = tmp;
		}
		return result;
	}

	public static Comparison<T> GetComparisonAscending<T, TKey>(Func<T, TKey> key) where TKey : IComparable<TKey>
	{
		return (a, b) => key(a).CompareTo(key(b));
	}
	#endregion
}
