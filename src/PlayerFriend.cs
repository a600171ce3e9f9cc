using System;
using System.Collections.Generic;

/// <summary>
/// A friend as the backend lists it: un, nm, fbid, av (picture URL), ch, cl (character and
/// colour ids). Presence is not kept by the backend: the chat sets it through SetStatus.
/// </summary>
public class PlayerFriend : IComparable<PlayerFriend>
{
	public string FriendsUsername;
	public string Name;
	public string FacebookId;
	public string AvatarURL;
	public Character CurrentCharacter;
	public CharacterColor CurrentCharacterColour;
	public bool IsOnline;

	/// <summary>
	/// Called with the new online flag when it changes.
	/// </summary>
	public Action<bool> OnStatusUpdated;

	public PlayerFriend(IDictionary<string, object> data)
	{
		FriendsUsername = BaseModel.GetString(data, "un");
		Name = BaseModel.GetString(data, "nm");
		FacebookId = BaseModel.GetString(data, "fbid");
		AvatarURL = BaseModel.GetString(data, "av");
		CurrentCharacter = CharacterManager.GetCharacterById(BaseModel.GetString(data, "ch"));
		if(CurrentCharacter != null)
		{
			CurrentCharacterColour = CurrentCharacter.GetCharacterColourById(BaseModel.GetString(data, "cl"));
		}
	}

	public void SetStatus(bool isOnline)
	{
		bool changed = IsOnline != isOnline;
		IsOnline = isOnline;
		if(changed && OnStatusUpdated != null)
		{
			OnStatusUpdated(isOnline);
		}
	}

	/// <summary>
	/// Online friends first, then by name.
	/// </summary>
	public int CompareTo(PlayerFriend other)
	{
		if(IsOnline != other.IsOnline)
		{
			return IsOnline ? -1 : 1;
		}
		return string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
	}
}
