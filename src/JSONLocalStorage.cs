using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Keeps all values in one dictionary, stored as a single PlayerPrefs entry through the virtual
/// Serialize/Deserialize (which a subclass may wrap, e.g. to encode the text). The dictionary is
/// re-read whenever that entry differs from what this storage last read or wrote.
/// </summary>
public abstract class JSONLocalStorage : LocalStorage
{
	public const char SEPARATOR = '|';

	/// <summary>
	/// The PlayerPrefs key holding the serialized dictionary.
	/// </summary>
	public const string PREFS_KEY = "local_storage";

	Dictionary<string, object> m_Data = new Dictionary<string, object>();
	string m_Serialized;

	Dictionary<string, object> Data
	{
		get
		{
			string stored = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
			if(!string.Equals(stored, m_Serialized))
			{
				m_Data.Clear();
				m_Serialized = stored;
				if(!string.IsNullOrEmpty(stored))
				{
					Deserialize(stored);
				}
			}
			return m_Data;
		}
	}

	void Write()
	{
		m_Serialized = Serialize(m_Data);
		PlayerPrefs.SetString(PREFS_KEY, m_Serialized);
	}

	public override bool HasKey(string key)
	{
		return Data.ContainsKey(key);
	}

	public override string GetString(string key)
	{
		object value;
		return Data.TryGetValue(key, out value) && value != null ? value.ToString() : null;
	}

	public override void SetString(string key, string value)
	{
		Data[key] = value;
		Write();
	}

	public override void DeleteKey(string key)
	{
		if(Data.Remove(key))
		{
			Write();
		}
	}

	public override void DeleteAll()
	{
		Data.Clear();
		Write();
	}

	public override void Save()
	{
		PlayerPrefs.Save();
	}

	protected virtual string Serialize(IDictionary<string, object> data)
	{
		return JsonSerializer.Serialize(data);
	}

	protected virtual void Deserialize(string data)
	{
		Dictionary<string, string> values = JsonSerializer.Deserialize<Dictionary<string, string>>(data);
		foreach(KeyValuePair<string, string> pair in values)
		{
			m_Data[pair.Key] = pair.Value;
		}
	}
}
