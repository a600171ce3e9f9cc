/// <summary>
/// Class to store the various types of challenges.
/// </summary>
public static class ChallengeTypeEnum
{
	/// <summary>
	/// Each value equals its constant name, so the text doubles as identifier.
	/// </summary>
	public const string SingleRace		= "SingleRace";
	public const string MultiRace		= "MultiRace";
}
