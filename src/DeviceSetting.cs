using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// A setting the backend sends for the device: k (key, see Schema.DeviceSetting.SettingKeys) and
/// v (its value as text).
/// </summary>
public class DeviceSetting
{
	public string Key;
	public string Value;

	public DeviceSetting(IDictionary<string, object> data)
	{
		Key = BaseModel.GetString(data, "k");
		Value = BaseModel.GetString(data, "v");
	}

	public bool ValueAsBool
	{
		get
		{
			bool value;
			return bool.TryParse(Value, out value) ? value : Value == "1";
		}
	}

	public int ValueAsInt
	{
		get
		{
			int value;
			int.TryParse(Value, out value);
			return value;
		}
	}

	public static Dictionary<string, DeviceSetting> GetDeviceSettingsFromJson(JsonArray settings)
	{
		Dictionary<string, DeviceSetting> dictionary = new Dictionary<string, DeviceSetting>();
		foreach(object setting in settings)
		{
			DeviceSetting deviceSetting = new DeviceSetting(setting as IDictionary<string, object>);
			dictionary[deviceSetting.Key] = deviceSetting;
		}
		return dictionary;
	}
}
