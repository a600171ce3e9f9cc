/// <summary>
/// Ways a client enters a room: create, join, join random, or join or create.
/// </summary>
internal enum JoinType
{
    CreateGame = 0,
    JoinGame = 1,
    JoinRandomGame = 2,
    JoinOrCreateOnDemand = 3
}
