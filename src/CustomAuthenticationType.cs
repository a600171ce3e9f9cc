/// <summary>
/// Enumeration over common Auth Types. You can define custom Auth Types in the Photon Cloud Dashboard. Those can also be added here.
/// </summary>
public enum CustomAuthenticationType : byte { Custom, Steam, Facebook, None = byte.MaxValue }
