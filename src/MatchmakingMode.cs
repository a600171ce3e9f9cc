/// <summary>
/// Affects how new clients are assigned to rooms by the server.
/// </summary>
public enum MatchmakingMode : byte
{
    /// <summary>
    /// Default Filling Rooms fills up rooms (oldest first) to get players together as fast as possible.
    /// </summary>
    /// <remarks>
    /// Makes most sense with MaxPlayers > 0 and games that can only start with more players.
    /// </remarks>
    FillRoom = 0,

    /// <summary>
    /// Keeps players together as much as possible.
    /// </summary>
    SerialMatching = 1, 

    /// <summary>
    /// Distributes players across available rooms sequentially but takes filter into account. 
    /// Without filter, rooms get players randomly distributed.
    /// </summary>
    RandomMatching = 2
}
