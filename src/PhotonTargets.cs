/// <summary>
/// Enumerates the targets of Photon RPCs and events.
/// </summary>
/// <remarks>These options allow you to direct events at all players, a different group of 
/// players, only yourself or the "master client".</remarks>
public enum PhotonTargets
{
    /// <summary>
    /// Sends the event to all clients, including the local client.
    /// </summary>
    All = 0,

    /// <summary>
    /// Sends the event to all clients, excluding the local client.
    /// </summary>
    Others = 1,

    /// <summary>
    /// Sends the event to the master client.
    /// </summary>
    MasterClient = 2,

    /// <summary>
    /// Sends the event to all clients, including the local client. 
    /// The server stores the message in a cache so players who join later will receive the event.
    /// </summary>
    AllBuffered = 3,

    /// <summary>
    /// Sends the event to all clients, excluding the local client.
    /// The server stores the message in a cache so players who join later will receive the event.
    /// </summary>
    OthersBuffered = 4,

    /// <summary>
    /// Sends the event to all clients, including the local client, routed through the server.
    /// </summary>
    AllViaServer = 5,

    /// <summary>
    /// Sends the event to all clients, including the local client, routed through the server and cached there for players who join later.
    /// </summary>
    AllBufferedViaServer = 6
}
