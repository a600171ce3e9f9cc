/// <summary>
/// The one-letter race type codes GameManager.m_RaceType holds.
/// </summary>
public static class RaceType
{
	/// <summary>
	/// The code's full name for the logs, for example "q" gives "Quick"; an unknown code is
	/// returned as it is.
	/// </summary>
	public static string RaceTypeFullStringWithType(string raceType)
	{
		switch (raceType)
		{
		case "p":
			return "Practice";
		case "q":
			return "Quick";
		case "f":
			return "Friends";
		case "t":
			return "Tutorial";
		case "n":
			return "None";
		default:
			return raceType;
		}
	}
}
