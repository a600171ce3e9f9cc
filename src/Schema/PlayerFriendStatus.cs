namespace Schema
{
	/// <summary>
	/// A friend's presence, as the chat reports it.
	/// </summary>
	public enum PlayerFriendStatus
	{
		None,
		Online,
		Racing,
		Offline
	}
}
