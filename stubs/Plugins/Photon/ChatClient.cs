// Stand-in for the Photon Chat client (ExitGames.Client.Photon.Chat): no server. Connecting completes on the next
// Service() call; presence goes only between clients of this process (the start program has one, so its friends are
// never online; a test may connect a second); private messages are kept per user, not delivered.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public enum DebugLevel : byte { }
}

namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState
	{
		Uninitialized, ConnectingToNameServer, ConnectedToFrontEnd, Disconnecting, Disconnected
	}

	public static class ChatUserStatus
	{
		public const int Offline = 0, Online = 2, Away = 3, LFG = 5, Playing = 6;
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
		private readonly List<string> m_Friends = new List<string>();
		// The connected clients of this process, as the chat server would know them.
		private static readonly List<ChatClient> s_Connected = new List<ChatClient>();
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
				s_Connected.Add(this);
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
			s_Connected.Remove(this);
			ChangeState(ChatState.Disconnecting);
			m_Incoming.Add(() =>
			{
				ChangeState(ChatState.Disconnected);
				m_Listener.OnDisconnected();
			});
		}

		/// <summary>The server tells the connected clients that have this user as a friend.</summary>
		public bool SetOnlineStatus(int status)
		{
			if (!CanChat)
			{
				return false;
			}
			OnlineStatus = status;
			string user = UserId;
			foreach (ChatClient other in s_Connected)
			{
				if (other != this && other.m_Friends.Contains(user))
				{
					other.m_Incoming.Add(() => other.m_Listener.OnStatusUpdate(user, status, false, null));
				}
			}
			return true;
		}

		/// <summary>The server answers with the status of each friend who is connected and not offline.</summary>
		public bool AddFriends(string[] friends)
		{
			if (!CanChat)
			{
				return false;
			}
			m_Friends.AddRange(friends);
			foreach (ChatClient other in s_Connected)
			{
				string user = other.UserId;
				int status = other.OnlineStatus;
				if (other != this && Array.IndexOf(friends, user) >= 0 && status != ChatUserStatus.Offline)
				{
					m_Incoming.Add(() => m_Listener.OnStatusUpdate(user, status, false, null));
				}
			}
			return true;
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
				channel = new ChatChannel(channelName);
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
