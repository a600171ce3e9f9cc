/// <summary>
/// The state shown for the replayed runner while the game is in GhostPlay.
/// </summary>
public static class GhostAi
{
	public static PlayerStates m_PlayerState = PlayerStates.Run;
}
