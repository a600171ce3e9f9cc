using UnityEngine;

/// <summary>
/// June Lobby State
/// </summary>
public enum JuneLobbyState
{
    /// <summary>
    /// None is first, 0, so an unset lobby state reads as None.
    /// </summary>
    None,
	QuickRace,
    FriendsRace,
    InvitedGame,
    Practice
}
