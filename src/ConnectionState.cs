/// <summary>
/// Connection states of the client.
/// </summary>
public enum ConnectionState { 
	/// <summary>
	/// Implicit values in declared order, 0 to 4; InitializingApplication is 4.
	/// </summary>
	Disconnected, 
	Connecting, 
	Connected, 
	Disconnecting,
	InitializingApplication
}
