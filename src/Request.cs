using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// A friend request or race invite as the backend lists it: su, sn (sender's username and name),
/// sc, scl (sender's character and colour), sa (sender's picture URL), rm, zn (room and region of
/// a race), sg (the signature the chat message carries too).
/// </summary>
public class Request
{
	public string Type;
	public string SenderUsername;
	public string SenderName;
	public string SenderCurrentCharacter;
	public string SenderCurrentCharacterColor;
	public string SenderAvatarURL;
	public string RoomName;
	public CloudRegionCode Region = CloudRegionCode.none;
	public string Signature;

	public event Action OnRequestDismissed;

	bool m_IsDismissed;

	public Request(IDictionary<string, object> data, string type)
	{
		Type = type;
		SenderUsername = BaseModel.GetString(data, "su");
		SenderName = BaseModel.GetString(data, "sn");
		SenderCurrentCharacter = BaseModel.GetString(data, "sc");
		SenderCurrentCharacterColor = BaseModel.GetString(data, "scl");
		SenderAvatarURL = BaseModel.GetString(data, "sa");
		RoomName = BaseModel.GetString(data, "rm");
		Signature = BaseModel.GetString(data, "sg");
		CloudRegionCode region;
		if(Enum.TryParse<CloudRegionCode>(BaseModel.GetString(data, "zn"), true, out region))
		{
			Region = region;
		}
	}

	/// <summary>
	/// Setting it raises OnRequestDismissed, so every view of the request closes; a dismissed race
	/// invite is answered to the server, which then no longer lists it.
	/// </summary>
	public bool IsDismissed
	{
		get { return m_IsDismissed; }
		set
		{
			m_IsDismissed = value;
			if(value && Type == "race")
			{
				NinjumpAPI.UpdateRaceRequest(SenderUsername, false, null);
			}
			if(value && OnRequestDismissed != null)
			{
				OnRequestDismissed();
			}
		}
	}

	/// <summary>
	/// Same request: same type, sender and signature.
	/// </summary>
	public bool IsSameAs(Request other)
	{
		return Type == other.Type && SenderUsername == other.SenderUsername && Signature == other.Signature;
	}

	/// <summary>
	/// An answered request is dismissed: it is no longer pending.
	/// </summary>
	public void RespondToFriendRequest(bool isAccepted, Action<bool> callback)
	{
		NinjumpAPI.UpdateFriendRequest(SenderUsername, isAccepted, (status) =>
		{
			if(status)
			{
				IsDismissed = true;
			}
			if(callback != null)
			{
				callback(status);
			}
		});
	}

	public static List<Request> GetRequestsFromJsonArray(JsonArray requests, string type)
	{
		return requests.ConvertAll(r => new Request(r as IDictionary<string, object>, type));
	}
}
