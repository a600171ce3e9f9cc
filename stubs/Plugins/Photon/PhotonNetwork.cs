// Stand-in for Photon Unity Networking (PUN 1.x) PhotonNetwork: one local client, no server. Rooms exist only in
// this process; callbacks go by name to every script on a later frame, as PUN's SendMonoMessage does. A second
// device's part comes from the start program's commands or a test: JoinRemotePlayer puts another (remote) player into
// the room, LeaveRemotePlayer takes it out, InstantiateForRemote brings its racer, ReceiveViewUpdate delivers what its
// client writes for its views. No command plays a remote player once this client has left its room: they leave with it.
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>Detailed client states (PUN's PeerState): those this client passes through.</summary>
public enum PeerState
{
	PeerCreated, JoinedLobby, Joining, Joined, Leaving, ConnectingToMasterserver, Disconnecting, Disconnected, ConnectedToMaster
}

/// <summary>Why a connection failed (the argument of OnConnectionFail, which this client never sends).</summary>
public enum DisconnectCause
{
}

/// <summary>The settings asset: the region to connect to.</summary>
public class ServerSettings
{
	public CloudRegionCode PreferredRegion;
}

/// <summary>The client's connection and everything it holds; made afresh when the engine was reset.</summary>
public class NetworkingPeer
{
	public CloudRegionCode CloudRegion = CloudRegionCode.none;
	public string MasterServerAddress { get { return "local:" + CloudRegion; } }

	internal PeerState State = PeerState.PeerCreated;
	internal readonly ServerSettings Settings = new ServerSettings();
	internal readonly PhotonPlayer LocalPlayer = new PhotonPlayer(-1, string.Empty);
	internal Room CurrentRoom;
	internal readonly List<Room> Rooms = new List<Room>();
	internal readonly Dictionary<int, PhotonView> Views = new Dictionary<int, PhotonView>();
	internal readonly List<GameObject> Instantiated = new List<GameObject>();
	internal int LastSubId, LastSceneViewId;
	internal readonly PhotonHandler Handler;

	internal NetworkingPeer()
	{
		GameObject go = new GameObject("PhotonMono");
		go.hideFlags = HideFlags.HideInHierarchy;
		UnityEngine.Object.DontDestroyOnLoad(go);
		Handler = go.AddComponent<PhotonHandler>();
	}
}

/// <summary>Kept across scenes: runs the client's pending operations one frame after they were asked for, and the
/// views' updates at the send rate.</summary>
public class PhotonHandler : MonoBehaviour
{
	private readonly List<Action> m_Pending = new List<Action>();
	private float m_NextSerialize;

	internal void Later(Action action)
	{
		m_Pending.Add(action);
	}

	private void Update()
	{
		Action[] now = m_Pending.ToArray();
		m_Pending.Clear();
		foreach (Action action in now)
		{
			action();
		}
		if (Time.time >= m_NextSerialize)
		{
			m_NextSerialize = Time.time + 1f / PhotonNetwork.sendRateOnSerialize;
			PhotonNetwork.RunViewUpdate();
		}
	}
}

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;
	private static NetworkingPeer s_Peer;

	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;

	public static NetworkingPeer networkingPeer
	{
		get
		{
			// The engine's reset destroys the kept handler: the client starts over with it.
			if (s_Peer == null || s_Peer.Handler == null)
			{
				s_Peer = new NetworkingPeer();
			}
			return s_Peer;
		}
	}

	private static NetworkingPeer P { get { return networkingPeer; } }

	public static ServerSettings PhotonServerSettings { get { return P.Settings; } }
	public static double time { get { return Time.time; } }
	public static PhotonPlayer player { get { return P.LocalPlayer; } }
	public static string playerName { get { return player.name; } set { player.name = value; } }
	public static Room room { get { return P.CurrentRoom; } }
	public static PeerState connectionStateDetailed { get { return P.State; } }
	public static bool inRoom { get { return P.State == PeerState.Joined; } }
	public static bool insideLobby { get { return P.State == PeerState.JoinedLobby; } }
	public static bool isMasterClient { get { return room != null && room.masterClient == player; } }
	public static bool connected { get { return connectionState == ConnectionState.Connected; } }
	public static bool connectedAndReady { get { return connected && P.State != PeerState.Joining && P.State != PeerState.Leaving; } }

	public static ConnectionState connectionState
	{
		get
		{
			switch (P.State)
			{
				case PeerState.PeerCreated:
				case PeerState.Disconnected: return ConnectionState.Disconnected;
				case PeerState.ConnectingToMasterserver: return ConnectionState.Connecting;
				case PeerState.Disconnecting: return ConnectionState.Disconnecting;
				default: return ConnectionState.Connected;
			}
		}
	}

	public static PhotonPlayer[] playerList
	{
		get { return room != null ? room.players.ToArray() : new PhotonPlayer[] { player }; }
	}

	public static PhotonPlayer[] otherPlayers
	{
		get { return room != null ? room.players.FindAll(p => p != player).ToArray() : new PhotonPlayer[0]; }
	}

	/// <summary>Not in PUN (a second device's part): a remote player with these properties joins the local room and
	/// OnPhotonPlayerConnected goes to every script, as PUN raises it. The remote runs no code of its own.</summary>
	public static PhotonPlayer JoinRemotePlayer(string name, Hashtable properties)
	{
		PhotonPlayer remote = new PhotonPlayer(++room.lastActorId, name);
		Room.Merge(remote.customProperties, properties);
		room.players.Add(remote);
		Send("OnPhotonPlayerConnected", remote);
		return remote;
	}

	/// <summary>Not in PUN (a second device's part): the remote player's client leaves the room. As PUN takes the leave,
	/// a new master (the lowest actor left) is sent with OnMasterClientSwitched first, the player's instantiated objects
	/// go (autoCleanUpPlayerObjects), then the player is removed and OnPhotonPlayerDisconnected goes to every script.</summary>
	public static void LeaveRemotePlayer(PhotonPlayer remote)
	{
		if (room.masterClient == remote)
		{
			room.masterClient = room.players.Find(p => p != remote);
			Send("OnMasterClientSwitched", room.masterClient);
		}
		foreach (GameObject go in P.Instantiated.FindAll(g => g != null && g.GetComponent<PhotonView>().ownerId == remote.ID))
		{
			Destroy(go);
		}
		room.players.Remove(remote);
		Send("OnPhotonPlayerDisconnected", remote);
	}

	/// <summary>Not in PUN (a second device's part): what the remote player's client wrote in its views' update reaches
	/// this client - each view that player owns reads it with its observed script.</summary>
	public static void ReceiveViewUpdate(PhotonPlayer remote, params object[] written)
	{
		foreach (PhotonView view in new List<PhotonView>(P.Views.Values))
		{
			if (view != null && view.ownerId == remote.ID)
			{
				view.Serialize(new PhotonStream(false, written), new PhotonMessageInfo(remote, time, view));
			}
		}
	}

	/// <summary>PUN's view update: the observed script of each view this client owns writes its state (sent to the
	/// others, of which this client has none).</summary>
	internal static void RunViewUpdate()
	{
		if (!inRoom)
		{
			return;
		}
		foreach (PhotonView view in new List<PhotonView>(P.Views.Values))
		{
			if (view != null && view.isMine)
			{
				view.Serialize(new PhotonStream(true, null), new PhotonMessageInfo(player, time, view));
			}
		}
	}

	public static int GetPing()
	{
		return 0;
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (P.State != PeerState.PeerCreated && P.State != PeerState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + P.State);
			return false;
		}
		P.State = PeerState.ConnectingToMasterserver;
		P.CloudRegion = PhotonServerSettings.PreferredRegion;
		P.Handler.Later(() =>
		{
			if (P.State != PeerState.ConnectingToMasterserver)
			{
				return;
			}
			P.State = PeerState.ConnectedToMaster;
			Send("OnConnectedToPhoton");
			Send("OnConnectedToMaster");
			// autoJoinLobby
			P.State = PeerState.JoinedLobby;
			Send("OnJoinedLobby");
		});
		return true;
	}

	public static void Disconnect()
	{
		if (P.State == PeerState.PeerCreated || P.State == PeerState.Disconnected)
		{
			return;
		}
		P.State = PeerState.Disconnecting;
		P.Handler.Later(() =>
		{
			if (room != null)
			{
				LeaveCurrentRoom();
				Send("OnLeftRoom");
			}
			P.State = PeerState.Disconnected;
			P.CloudRegion = CloudRegionCode.none;
			Send("OnDisconnectedFromPhoton");
		});
	}

	public static bool JoinLobby()
	{
		if (P.State != PeerState.ConnectedToMaster)
		{
			return false;
		}
		P.Handler.Later(() => { P.State = PeerState.JoinedLobby; Send("OnJoinedLobby"); });
		return true;
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		return RoomOperation("JoinRandomRoom", () =>
		{
			Room found = P.Rooms.Find(r => r.open && r.visible && !r.IsFull
				&& (expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers) && Matches(r, expectedCustomRoomProperties));
			return found != null ? Enter(found, false) : "OnPhotonRandomJoinFailed";
		});
	}

	public static bool JoinRoom(string roomName)
	{
		return RoomOperation("JoinRoom", () =>
		{
			Room found = P.Rooms.Find(r => r.name == roomName && r.open && !r.IsFull);
			return found != null ? Enter(found, false) : "OnPhotonJoinRoomFailed";
		});
	}

	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		string name = roomName ?? Guid.NewGuid().ToString();
		return RoomOperation("CreateRoom", () =>
		{
			if (P.Rooms.Exists(r => r.name == name))
			{
				return "OnPhotonCreateRoomFailed";
			}
			Room created = new Room(name, isVisible, isOpen, maxPlayers, customRoomProperties);
			P.Rooms.Add(created);
			return Enter(created, true);
		});
	}

	public static bool LeaveRoom()
	{
		if (!inRoom)
		{
			Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + P.State);
			return false;
		}
		P.State = PeerState.Leaving;
		P.Handler.Later(() =>
		{
			if (P.State != PeerState.Leaving)
			{
				return;
			}
			LeaveCurrentRoom();
			P.State = PeerState.ConnectedToMaster;
			Send("OnLeftRoom");
			// Back on the master server, autoJoinLobby joins the lobby again.
			P.State = PeerState.JoinedLobby;
			Send("OnJoinedLobby");
		});
		return true;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return Instantiate(player, prefabName, position, rotation);
	}

	/// <summary>Not in PUN (a second device's part): what reaches this client when the remote player's own client
	/// instantiates the prefab - a copy whose view that player owns, announced with OnPhotonInstantiate from it.</summary>
	public static GameObject InstantiateForRemote(PhotonPlayer remote, string prefabName)
	{
		return Instantiate(remote, prefabName, Vector3.zero, Quaternion.identity);
	}

	private static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
	{
		if (!inRoom)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + P.State);
			return null;
		}
		GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
			return null;
		}
		PhotonView blueprint = prefab.GetComponent<PhotonView>();
		if (blueprint == null)
		{
			blueprint = prefab.AddComponent<PhotonView>();
		}
		// As PUN does, the id is set on the prefab first, so the copy's Awake already sees it.
		int viewId = AllocateViewID(owner);
		blueprint.m_ViewId = viewId;
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		blueprint.m_ViewId = 0;
		PhotonView view = go.GetComponent<PhotonView>();
		view.viewID = viewId;
		// The copy's view observes the copy's own script, as the prefab's view observes the prefab's.
		view.observed = blueprint.observed == null ? null : go.GetComponent(blueprint.observed.GetType());
		P.Instantiated.Add(go);
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(owner, time, view), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	public static void Destroy(GameObject targetGo)
	{
		P.Instantiated.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	/// <summary>Nothing is buffered on a server, so there is nothing to remove.</summary>
	public static void RemoveRPCs(PhotonView targetPhotonView)
	{
	}

	public static void RemoveRPCs(PhotonPlayer targetPlayer)
	{
	}

	/// <summary>Only the master may kick another player; the kicked player leaves the room.</summary>
	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (!isMasterClient || kickPlayer == player || !room.players.Remove(kickPlayer))
		{
			return false;
		}
		P.Handler.Later(() => Send("OnPhotonPlayerDisconnected", kickPlayer));
		return true;
	}

	public static int AllocateViewID()
	{
		return AllocateViewID(player);
	}

	private static int AllocateViewID(PhotonPlayer owner)
	{
		int id;
		do
		{
			P.LastSubId = P.LastSubId % (MAX_VIEW_IDS - 1) + 1;
			id = owner.ID * MAX_VIEW_IDS + P.LastSubId;
		}
		while (P.Views.ContainsKey(id));
		return id;
	}

	internal static int AllocateSceneViewID()
	{
		return ++P.LastSceneViewId;
	}

	internal static void Register(PhotonView view, int oldId, int newId)
	{
		PhotonView known;
		if (P.Views.TryGetValue(oldId, out known) && known == view)
		{
			P.Views.Remove(oldId);
		}
		if (newId != 0)
		{
			P.Views[newId] = view;
		}
	}

	internal static PhotonView FindView(int viewId)
	{
		PhotonView view;
		return P.Views.TryGetValue(viewId, out view) && view != null ? view : null;
	}

	/// <summary>PUN's SendMonoMessage: the method, by name, on every script of every active object; one argument is
	/// passed as is, several as one object[].</summary>
	internal static void Send(string methodName, params object[] args)
	{
		object arg = args.Length == 0 ? null : (args.Length == 1 ? args[0] : args);
		HashSet<GameObject> targets = new HashSet<GameObject>();
		foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
		{
			targets.Add(((MonoBehaviour)found).gameObject);
		}
		foreach (GameObject go in targets)
		{
			if (go != null)
			{
				go.SendMessage(methodName, arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>Room operations go from the master server or lobby; the result (a callback name) comes a frame later.</summary>
	private static bool RoomOperation(string operation, Func<string> run)
	{
		PeerState from = P.State;
		if (from != PeerState.JoinedLobby && from != PeerState.ConnectedToMaster)
		{
			Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. State: " + from);
			return false;
		}
		P.State = PeerState.Joining;
		P.Handler.Later(() =>
		{
			if (P.State != PeerState.Joining)
			{
				return;
			}
			string failed = run();
			if (failed != null)
			{
				P.State = from;
				Send(failed);
			}
		});
		return true;
	}

	private static string Enter(Room target, bool created)
	{
		target.players.Add(player);
		player.ID = ++target.lastActorId;
		if (target.masterClient == null)
		{
			target.masterClient = player;
		}
		P.CurrentRoom = target;
		P.State = PeerState.Joined;
		if (created)
		{
			Send("OnCreatedRoom");
		}
		Send("OnJoinedRoom");
		return null;
	}

	private static void LeaveCurrentRoom()
	{
		// The remote players leave with this client (no command plays them after it), so the room goes as an empty one does.
		P.Rooms.Remove(P.CurrentRoom);
		P.CurrentRoom = null;
		player.ID = -1;
		// autoCleanUpPlayerObjects: what was instantiated in the room (by this client or reached it) goes with it.
		foreach (GameObject go in P.Instantiated)
		{
			if (go != null)
			{
				UnityEngine.Object.Destroy(go);
			}
		}
		P.Instantiated.Clear();
	}

	private static bool Matches(Room candidate, Hashtable expected)
	{
		if (expected != null)
		{
			foreach (KeyValuePair<object, object> entry in expected)
			{
				if (!Equals(candidate.customProperties[entry.Key], entry.Value))
				{
					return false;
				}
			}
		}
		return true;
	}
}
