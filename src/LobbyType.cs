/// <summary>
/// Lists the available types of lobbies.
/// </summary>
public enum LobbyType : byte
{
    /// <summary>
    /// Values travel as bytes; no member has value 1.
    /// </summary>
    Default = 0,

    /// <summary>
    /// Server allows filtering of available rooms. Multiple filter values can be in a room's custom properties (set 'SqlLobbyFilterProperties' to these keys).
    /// </summary>
    SqlLobby = 2,
}
