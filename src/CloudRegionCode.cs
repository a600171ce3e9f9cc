/// <summary>
/// Contains the available Cloud servers the client can connect to.
/// </summary>
public enum CloudRegionCode { eu, us, asia, jp, none }
