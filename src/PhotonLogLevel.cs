using UnityEngine;

/// <summary>
/// Log levels for monitoring the workflow of the Photon LoadBalancing for Unity API.
/// </summary>
public enum PhotonLogLevel
{
    /// <summary>
    /// Numbered from least output to most.
    /// </summary>
    ErrorsOnly = 0,
    Informational = 1,
    Full = 2,
}
