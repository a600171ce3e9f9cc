/*
 * Wraps one shared Photon Chat client that carries the game's presence and its request, response
 * and removal messages. Init creates the client once with a private Listener. Connect logs in as
 * the lowercased username, and the client only does work while UpdateService pumps it. The last
 * wanted status is kept in s_Status, so a status set before connecting is sent by OnConnected
 * after the friends are added. Each outgoing message is a prefix followed by a payload, and any
 * send is dropped while the client cannot chat.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using Schema;

/// <summary>
/// The game's presence, taunt and request messages over Photon Chat. The player is the chat user
/// of the lowercased username; friends' presence changes raise OnStatusUpdated and private
/// messages from others raise OnPrivateMessageReceived. GameManager pumps the client through
/// UpdateService every frame.
/// </summary>
public static class PhotonChatManager
{
	const string CHAT_APP_ID = "";
	/// <summary>
	/// Each outgoing message starts with one of these prefixes so the receiver can tell its kind:
	/// REQ and RES carry a JSON object, RMFR carries the sender's username and RMRR carries a room
	/// name.
	/// </summary>
	const string REQUEST_PREFIX = "REQ:";
	const string RESPONSE_PREFIX = "RES:";
	const string REMOVE_FRIEND_PREFIX = "RMFR:";
	const string REMOVE_RACE_PREFIX = "RMRR:";

	public static event Action OnClientConnected;
	public static event Action OnClientDisconnected;
	public static event Action<string, PlayerFriendStatus> OnStatusUpdated;
	public static event Action<string, string> OnPrivateMessageReceived;

	/// <summary>
	/// Set when the splash screen connected, so GameManager does not connect again.
	/// </summary>
	public static bool ConnectCalledFromSplash;

	static ChatClient s_Client;
	/// <summary>
	/// The status the player wants to show, kept even while disconnected so OnConnected can send it
	/// later.
	/// </summary>
	static PlayerFriendStatus s_Status = PlayerFriendStatus.Online;

	public static bool IsConnected
	{
		// A client that exists but is not connected and able to chat counts as not connected.
		get { return s_Client != null && s_Client.CanChat; }
	}

	public static void Init()
	{
		if (s_Client == null)
		{
			s_Client = new ChatClient(new Listener());
		}
	}

	public static void Connect()
	{
		Init();
		// Init runs before this check, so the client exists even when an unregistered player gets
		// no chat login.
		if (!PlayerProfile.IsRegistered)
		{
			return;
		}
		Util.Log("[PhotonChatManager] Connect " + PlayerProfile.Username);
		// The chat user id is the lowercased username, which is why the senders below lowercase
		// the receiver's name.
		s_Client.Connect(CHAT_APP_ID, NinjumpAPI.APP_VERSION.ToString(), new AuthenticationValues(PlayerProfile.Username.ToLower()));
	}

	public static void Disconnect()
	{
		if (s_Client != null)
		{
			s_Client.Disconnect();
		}
	}

	public static void UpdateService()
	{
		if (s_Client != null)
		{
			s_Client.Service();
		}
	}

	public static void UpdateStatus(bool isOnline)
	{
		UpdateStatus(isOnline ? PlayerFriendStatus.Online : PlayerFriendStatus.Offline);
	}

	public static void UpdateStatus(PlayerFriendStatus status)
	{
		// The status is stored before the connection check, so a change made while offline is not
		// lost. For example, UpdateStatus(false) stores Offline and sends ChatUserStatus.Offline
		// only if already connected; otherwise OnConnected sends it.
		s_Status = status;
		if (IsConnected)
		{
			s_Client.SetOnlineStatus(ToChatStatus(status));
		}
	}

	public static void SendMessage(string username, string message)
	{
		if (IsConnected)
		{
			// While not connected, the message is dropped without error or queueing.
			s_Client.SendPrivateMessage(username, message);
		}
	}

	/// <summary>
	/// Tells the receiver of a friend ("friend") or race ("race") request about it at once.
	/// </summary>
	public static void SendRequest(string type, string username, string name, string characterId, string colourId, string receiver, string room, string zone, string signature, string avatarUrl)
	{
		SendMessage(receiver, REQUEST_PREFIX + MiniJSON.Json.Serialize(new Dictionary<string, object>
		{
			{ "type", type }, { "un", username }, { "nm", name }, { "ch", characterId }, { "cl", colourId },
			{ "room", room }, { "zone", zone }, { "sig", signature }, { "pic", avatarUrl }
		}));
	}

	public static void FriendRequestResponse(string senderUsername, string name, bool isAccepted, string characterId, string colourId)
	{
		SendMessage(senderUsername.ToLower(), RESPONSE_PREFIX + MiniJSON.Json.Serialize(new Dictionary<string, object>
		{
			{ "un", PlayerProfile.Username }, { "nm", name }, { "accepted", isAccepted }, { "ch", characterId }, { "cl", colourId }
		}));
	}

	public static void RemoveFriendMessage(string username)
	{
		SendMessage(username, REMOVE_FRIEND_PREFIX + PlayerProfile.Username);
	}

	public static void RemoveRaceRequest(List<string> usernames, string roomName)
	{
		foreach (string username in usernames)
		{
			SendMessage(username.ToLower(), REMOVE_RACE_PREFIX + roomName);
		}
	}

	static int ToChatStatus(PlayerFriendStatus status)
	{
		switch (status)
		{
		case PlayerFriendStatus.Online:
			return ChatUserStatus.Online;
		case PlayerFriendStatus.Racing:
			return ChatUserStatus.Playing;
		default:
			return ChatUserStatus.Offline;
		}
	}

	static PlayerFriendStatus FromChatStatus(int status)
	{
		switch (status)
		{
		case ChatUserStatus.Online:
		// Away and LFG have no game status of their own and show as Online, so a round trip
		// through ToChatStatus turns them into Online.
		case ChatUserStatus.Away:
		case ChatUserStatus.LFG:
			return PlayerFriendStatus.Online;
		case ChatUserStatus.Playing:
			return PlayerFriendStatus.Racing;
		default:
			return PlayerFriendStatus.Offline;
		}
	}

	class Listener : IChatClientListener
	{
		public void DebugReturn(DebugLevel level, string message)
		{
			Util.Log("[PhotonChatManager] " + level + " " + message);
		}

		public void OnConnected()
		{
			Util.Log("[PhotonChatManager] Connected");
			if (NinjumpAPI.Friends != null && NinjumpAPI.Friends.Count > 0)
			{
				// Friends are added by lowercased username so the chat reports their presence.
				// This runs before the player's own status is set and before OnClientConnected is
				// raised.
				s_Client.AddFriends(Array.ConvertAll(NinjumpAPI.Friends.Usernames, u => u.ToLower()));
			}
			s_Client.SetOnlineStatus(ToChatStatus(s_Status));
			if (OnClientConnected != null)
			{
				OnClientConnected();
			}
		}

		public void OnDisconnected()
		{
			Util.Log("[PhotonChatManager] Disconnected");
			if (OnClientDisconnected != null)
			{
				OnClientDisconnected();
			}
		}

		public void OnChatStateChange(ChatState state)
		{
		}

		public void OnGetMessages(string channelName, string[] senders, object[] messages)
		{
		}

		public void OnPrivateMessage(string sender, object message, string channelName)
		{
			// A message whose sender is this client's own user id is skipped, so listeners only
			// see private messages from others.
			if (sender != s_Client.UserId && OnPrivateMessageReceived != null)
			{
				OnPrivateMessageReceived(sender, message.ToString());
			}
		}

		public void OnSubscribed(string[] channels, bool[] results)
		{
		}

		public void OnUnsubscribed(string[] channels)
		{
		}

		/// <summary>
		/// A friend's presence: kept on the friend, then told to the listeners of both events.
		/// </summary>
		public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
		{
			PlayerFriend friend = NinjumpAPI.Friends != null ? NinjumpAPI.Friends.GetFriendByUsername(user) : null;
			if (friend != null)
			{
				// Racing counts as online here, since only Offline maps to false.
				friend.SetStatus(FromChatStatus(status) != PlayerFriendStatus.Offline);
			}
			if (OnStatusUpdated != null)
			{
				OnStatusUpdated(user, FromChatStatus(status));
			}
			NinjumpAPI.RaiseOnFriendsStatusUpdated(user);
		}
	}
}
