/// <summary>
/// Class to store various type of awards that we can give on race completion.
/// </summary>
public static class AwardTypeEnum
{
	/// <summary>
	/// Values are matched as text, so spelling and case must match exactly.
	/// </summary>
	public const string Gem		= "GEM";
	public const string Coin	= "COIN";
	public const string Trophy 	= "TROPHY";
}
