public enum MultiplayerGameState
{
	/// <summary>
	/// Numbered 0 to 3 in the order a match starts up.
	/// </summary>
	NotStarted = 0,
	LoadingLevels = 1,
	InstantiatingPlayers = 2,
	GameStarted = 3
}
