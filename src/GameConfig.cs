/// <summary>
/// Build-time settings of the game.
/// </summary>
public static class GameConfig
{
	/// <summary>
	/// Shown after the version number in the main menu ("V 2.0 #BuildNumber").
	/// </summary>
	public const int BuildNumber = 1;

	public const string FlurryId = "YOUR_FLURRY_API_KEY";
}
