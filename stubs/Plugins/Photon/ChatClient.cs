// Stand-in for the Photon Chat client (ExitGames.Client.Photon.Chat): one local user, no server. Connecting
// completes on the next Service() call; friends are never online; private messages are kept per user, not delivered.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }
}

namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState
	{
		Uninitialized, ConnectingToNameServer, ConnectedToNameServer, Authenticating, Authenticated, DisconnectingFromNameServer,
		ConnectingToFrontEnd, ConnectedToFrontEnd, DisconnectingFromFrontEnd, QueuedComingFromFrontEnd, Disconnecting, Disconnected
	}

	public static class ChatUserStatus
	{
		public const int Offline = 0, Invisible = 1, Online = 2, Away = 3, DND = 4, LFG = 5, Playing = 6;
	}

	public class AuthenticationValues
	{
		public string UserId { get; set; }

		public AuthenticationValues(string userId)
		{
			UserId = userId;
		}
	}

	public interface IChatClientListener
	{
		void DebugReturn(DebugLevel level, string message);
		void OnDisconnected();
		void OnConnected();
		void OnChatStateChange(ChatState state);
		void OnGetMessages(string channelName, string[] senders, object[] messages);
		void OnPrivateMessage(string sender, object message, string channelName);
		void OnSubscribed(string[] channels, bool[] results);
		void OnUnsubscribed(string[] channels);
		void OnStatusUpdate(string user, int status, bool gotMessage, object message);
	}

	public class ChatChannel
	{
		public readonly string Name;
		public readonly List<string> Senders = new List<string>();
		public readonly List<object> Messages = new List<object>();

		public ChatChannel(string name)
		{
			Name = name;
		}

		public bool IsPrivate { get; internal set; }

		public void Add(string sender, object message)
		{
			Senders.Add(sender);
			Messages.Add(message);
		}
	}

	public class ChatClient
	{
		private readonly IChatClientListener m_Listener;
		private readonly List<Action> m_Incoming = new List<Action>();
		public readonly Dictionary<string, ChatChannel> PrivateChannels = new Dictionary<string, ChatChannel>();

		public ChatClient(IChatClientListener listener)
		{
			m_Listener = listener;
			State = ChatState.Uninitialized;
		}

		public ChatState State { get; private set; }
		public AuthenticationValues AuthValues { get; set; }
		public int OnlineStatus { get; private set; }
		public string UserId { get { return AuthValues != null ? AuthValues.UserId : null; } }
		public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			if (State != ChatState.Uninitialized && State != ChatState.Disconnected)
			{
				return false;
			}
			AuthValues = authValues;
			ChangeState(ChatState.ConnectingToNameServer);
			m_Incoming.Add(() =>
			{
				ChangeState(ChatState.ConnectedToFrontEnd);
				m_Listener.OnConnected();
			});
			return true;
		}

		/// <summary>Delivers what arrived since the last call, as the real client does from its Service loop.</summary>
		public void Service()
		{
			Action[] now = m_Incoming.ToArray();
			m_Incoming.Clear();
			foreach (Action incoming in now)
			{
				incoming();
			}
		}

		public void Disconnect()
		{
			if (State == ChatState.Uninitialized || State == ChatState.Disconnected)
			{
				return;
			}
			m_Incoming.Clear();
			ChangeState(ChatState.Disconnecting);
			m_Incoming.Add(() =>
			{
				ChangeState(ChatState.Disconnected);
				m_Listener.OnDisconnected();
			});
		}

		/// <summary>The server tells only friends of a status change; none are online here.</summary>
		public bool SetOnlineStatus(int status)
		{
			if (!CanChat)
			{
				return false;
			}
			OnlineStatus = status;
			return true;
		}

		/// <summary>Status updates come only for friends who are online: none are.</summary>
		public bool AddFriends(string[] friends)
		{
			return CanChat;
		}

		public bool SendPrivateMessage(string target, object message)
		{
			if (!CanChat || string.IsNullOrEmpty(target))
			{
				return false;
			}
			string channelName = GetPrivateChannelNameByUser(target);
			ChatChannel channel;
			if (!PrivateChannels.TryGetValue(channelName, out channel))
			{
				channel = new ChatChannel(channelName) { IsPrivate = true };
				PrivateChannels[channelName] = channel;
			}
			channel.Add(UserId, message);
			return true;
		}

		public string GetPrivateChannelNameByUser(string userName)
		{
			return string.Format("{0}:{1}", UserId, userName);
		}

		private void ChangeState(ChatState state)
		{
			State = state;
			m_Listener.OnChatStateChange(state);
		}
	}
}
