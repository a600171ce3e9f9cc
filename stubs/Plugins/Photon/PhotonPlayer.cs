// Stand-in for PUN 1.x's PhotonPlayer and Room and Photon's Hashtable: properties kept on this client; setting them
// sends the changed-properties callback to every script, as PUN does for the local client.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's Hashtable: a missing key reads as null.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}
	}
}

public class PhotonPlayer
{
	public string name;

	public PhotonPlayer(int actorID, string name)
	{
		ID = actorID;
		this.name = name;
		customProperties = new Hashtable();
	}

	public int ID { get; internal set; }
	public Hashtable customProperties { get; private set; }
	public bool isMasterClient { get { return PhotonNetwork.room != null && PhotonNetwork.room.masterClient == this; } }

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		Room.Merge(customProperties, propertiesToSet);
		PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", this, propertiesToSet);
	}

	public static PhotonPlayer Find(int ID)
	{
		foreach (PhotonPlayer candidate in PhotonNetwork.playerList)
		{
			if (candidate.ID == ID)
			{
				return candidate;
			}
		}
		return null;
	}
}

public class Room
{
	public bool open;
	public bool visible;
	public int maxPlayers;
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal PhotonPlayer masterClient;
	internal int lastActorId;

	internal Room(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties)
	{
		name = roomName;
		visible = isVisible;
		open = isOpen;
		this.maxPlayers = maxPlayers;
		customProperties = new Hashtable();
		Merge(customProperties, customRoomProperties);
	}

	public string name { get; private set; }
	public Hashtable customProperties { get; private set; }
	internal bool IsFull { get { return maxPlayers > 0 && players.Count >= maxPlayers; } }

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		Merge(customProperties, propertiesToSet);
		PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}

	/// <summary>New values replace old ones; a null value removes its key.</summary>
	internal static void Merge(Hashtable target, Hashtable changes)
	{
		if (changes == null)
		{
			return;
		}
		foreach (KeyValuePair<object, object> change in new List<KeyValuePair<object, object>>(changes))
		{
			if (change.Value == null)
			{
				target.Remove(change.Key);
			}
			else
			{
				target[change.Key] = change.Value;
			}
		}
	}
}
