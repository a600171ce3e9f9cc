using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// The player's friends; usernames compare ignoring case.
/// </summary>
public class FriendsCollection : List<PlayerFriend>
{
	public FriendsCollection(JsonArray friends)
	{
		AddRange(friends.ConvertAll(f => new PlayerFriend(f as IDictionary<string, object>)));
	}

	public int OnlineCount
	{
		get { return FindAll((f) => { return f.IsOnline; }).Count; }
	}

	public int OfflineCount
	{
		get { return Count - OnlineCount; }
	}

	public string[] Usernames
	{
		get { return ConvertAll((f) => { return f.FriendsUsername; }).ToArray(); }
	}

	public PlayerFriend GetFriendByUsername(string username)
	{
		return Find((f) => { return string.Compare(f.FriendsUsername, username, StringComparison.OrdinalIgnoreCase) == 0; });
	}

	public bool IsFriendsWith(string username)
	{
		return GetFriendByUsername(username) != null;
	}

	public bool IsFriendOnline(string username)
	{
		PlayerFriend friend = GetFriendByUsername(username);
		return friend != null && friend.IsOnline;
	}

	public void RemoveFriend(string username)
	{
		PlayerFriend friend = GetFriendByUsername(username);
		if(friend != null)
		{
			Remove(friend);
		}
	}

	/// <summary>
	/// Copies each friend's online flag from the old collection onto the same friend in the new one.
	/// </summary>
	public static void CopyFriendStatus(FriendsCollection from, FriendsCollection to)
	{
		foreach(PlayerFriend friend in to)
		{
			friend.IsOnline = from.IsFriendOnline(friend.FriendsUsername);
		}
	}
}
