using SimpleJson;

/// <summary>
/// A newer copy of the game elements or player levels data from the backend.
/// </summary>
public class Data
{
	readonly string m_Name;
	readonly JsonArray m_Rows;
	readonly int m_Version;

	Data(string name, JsonArray rows, int version)
	{
		m_Name = name;
		m_Rows = rows;
		m_Version = version;
	}

	public static Data GetDataFromGameElementResponse(JsonArray rows)
	{
		return new Data("game_elements", rows, NinjumpAPI.DeviceSettings.GameElementVersion);
	}

	public static Data GetDataFromPlayerLevelResponse(JsonArray rows)
	{
		return new Data("player_levels", rows, NinjumpAPI.DeviceSettings.PlayerLevelVersion);
	}

	/// <summary>
	/// Keeps the rows in local storage and records their version.
	/// </summary>
	public bool Save()
	{
		LocalStorage.Instance.SetString("data_" + m_Name, SimpleJson.SimpleJson.SerializeObject(m_Rows));
		if(m_Name == "game_elements")
		{
			NinjumpAPI.SetCurrentDataVersionForGameElements(m_Version);
		}
		else
		{
			NinjumpAPI.SetCurrentDataVersionForPlayerLevels(m_Version);
		}
		LocalStorage.Instance.Save();
		return true;
	}
}
