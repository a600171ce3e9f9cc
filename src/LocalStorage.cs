/*
 * Abstract key-value storage whose typed getters and setters all go through the abstract string
 * methods, so a subclass only has to implement those. Instance creates one ROTSecuredLocalStorage
 * on first use. Getters parse with the invariant culture and return the given default when the
 * text does not parse.
 */
using System;
using System.Globalization;

/// <summary>
/// Key-value storage of the game over PlayerPrefs. Every typed setter writes through SetString, so
/// the secured storage sees (and hashes) every write.
/// </summary>
public abstract class LocalStorage
{
	static LocalStorage s_Instance;

	public static LocalStorage Instance
	{
		get
		{
			if(s_Instance == null)
			{
				// This is created on first access, and every later call returns the same object.
				s_Instance = new ROTSecuredLocalStorage();
			}
			return s_Instance;
		}
	}

	public abstract bool HasKey(string key);
	public abstract string GetString(string key);
	public abstract void SetString(string key, string value);
	public abstract void DeleteKey(string key);
	public abstract void DeleteAll();
	public abstract void Save();
	public abstract void SaveWithHash();
	public abstract bool ValidateStorage();

	public string GetStringOrDefault(string key, string defaultValue = null)
	{
		// The default applies only when the key is absent, so a key stored with a null value still
		// returns GetString's result.
		return HasKey(key) ? GetString(key) : defaultValue;
	}

	public int GetInt(string key)
	{
		return GetIntOrDefault(key);
	}

	public int GetIntOrDefault(string key, int defaultValue = 0)
	{
		int value;
		// Text that is not a plain integer, such as "12.5" or "abc", returns defaultValue.
		return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public void SetInt(string key, int value)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public bool GetBool(string key)
	{
		return GetBoolOrDefault(key);
	}

	public bool GetBoolOrDefault(string key, bool defaultValue = false)
	{
		bool value;
		// bool.TryParse ignores case, so it reads back the "True" or "False" that SetBool writes.
		return bool.TryParse(GetString(key), out value) ? value : defaultValue;
	}

	public void SetBool(string key, bool value)
	{
		SetString(key, value.ToString());
	}

	public float GetFloatOrDefault(string key, float defaultValue = 0f)
	{
		float value;
		return float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public void SetFloat(string key, float value)
	{
		// The "R" format round-trips, so reading the text back with GetFloatOrDefault gives the
		// same float, for example 0.1f.
		SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
	}
}
