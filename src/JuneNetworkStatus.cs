/// <summary>
/// Indicates June network status and its levels of connectivity.
/// </summary>
public enum JuneNetworkStatus
{
    /// <summary>
    /// Ordered from no network through weak levels to full network.
    /// </summary>
    June_NoNetwork,
    June_WeakNetworkLevel_01,
    June_WeakNetworkLevel_02,
    June_WeakNetworkLevel_03,
    June_FullNetwork
}
