/// <summary>
/// Indicates June Friend Status
/// </summary>
public enum JuneFriendStatus
{
    /// <summary>
    /// None is first, 0, so an unset status reads as None.
    /// </summary>
    None, 
    Online,
    Offline,
    PlayRequestSending,
    PlayRequestSent,
    JoinedRoom
}
