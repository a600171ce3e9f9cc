using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the player models read from the backend's result dictionaries, with the readers every
/// model uses. A missing key reads as null, 0 or false.
/// </summary>
public abstract class BaseModel
{
	public static string GetString(IDictionary<string, object> data, string key)
	{
		return data != null && data.ContainsKey(key) && data[key] != null ? data[key].ToString() : null;
	}

	public static int GetInt(IDictionary<string, object> data, string key)
	{
		return data != null && data.ContainsKey(key) && data[key] != null ? Convert.ToInt32(data[key]) : 0;
	}

	public static long GetLong(IDictionary<string, object> data, string key)
	{
		return data != null && data.ContainsKey(key) && data[key] != null ? Convert.ToInt64(data[key]) : 0;
	}

	public static float GetFloat(IDictionary<string, object> data, string key)
	{
		return data != null && data.ContainsKey(key) && data[key] != null ? Convert.ToSingle(data[key]) : 0f;
	}

	public static bool GetBool(IDictionary<string, object> data, string key)
	{
		return data != null && data.ContainsKey(key) && data[key] is bool && (bool)data[key];
	}

	/// <summary>
	/// The entries of a list value; empty when the key is missing.
	/// </summary>
	public static List<object> GetList(IDictionary<string, object> data, string key)
	{
		List<object> list = new List<object>();
		IEnumerable values = data != null && data.ContainsKey(key) ? data[key] as IEnumerable : null;
		if(values != null && !(values is string))
		{
			foreach(object value in values)
			{
				list.Add(value);
			}
		}
		return list;
	}

	public static List<string> GetStrings(IDictionary<string, object> data, string key)
	{
		return GetList(data, key).ConvertAll((value) => { return value == null ? null : value.ToString(); });
	}
}
