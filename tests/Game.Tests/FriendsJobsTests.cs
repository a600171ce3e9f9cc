using System;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

// Friends, friend requests, race invites and social notices: two players on one data folder, each logging in
// on this device through the main menu, as run/examples/friends.txt does.
public class FriendsJobsTests : GameTest
{
	// Logs out through settings, then registers or (same device) logs back in through the username popup.
	static void SwitchTo(string name)
	{
		Run("tap m_SettingsButton", "tap m_LogoutButton", "wait 12", "tap m_ReturningPlayerButton", "type m_UsernameInput " + name, "tap m_UsernameOkButton", "wait 2");
		Assert.Equal(name, PlayerProfile.Username);
	}

	// alice and bob become friends; alice is logged in at the end.
	static void MakeFriends()
	{
		BootAndRegister("alice");
		SwitchTo("bob");
		NinjumpAPI.AddFriendRequest("alice", null);
		Run("wait 1");
		SwitchTo("alice");
		NinjumpAPI.UpdateFriendRequest("bob", true, null);
		Run("wait 1");
	}

	// The main menu's friends centre: requests, friends with delete buttons, race invites.
	static void OpenFriendsCenter()
	{
		Run("tap m_FriendInvitesButton", "wait 2");
	}

	static string Label(string path)
	{
		GameObject go = Engine.FindActive(path);
		Assert.NotNull(go);
		return go.GetComponent<UILabel>().text;
	}

	// Job 19: bob's request from the add-friend popup reaches alice's list, and accepting makes them friends.
	[Fact]
	public void FriendRequestSentThenAccepted()
	{
		BootAndRegister("alice");
		SwitchTo("bob");
		Run("tap m_FriendInvitesButton", "wait 1", "tap m_AddFriendsButton", "type m_UsernameInput alice", "tap m_AddusernameButton", "wait 2");
		Assert.Equal("Friend Request sent.", Label("AddFriendPopup/m_StatusMessage"));

		SwitchTo("alice");
		OpenFriendsCenter();
		Assert.Equal("bob", Label("0_0_bob/Name"));
		Run("tap 0_0_bob/m_AcceptButton", "wait 2", "tap m_FriendsCenterCloseButton", "tap m_FriendInvitesButton", "wait 2");
		Assert.Null(Engine.FindActive("0_0_bob"));
		Assert.Equal("bob", Label("2_bob/Name"));
	}

	// Job 18: the friends list shows the friend offline; removing him drops the row and the friendship.
	[Fact]
	public void FriendsListThenRemove()
	{
		MakeFriends();
		OpenFriendsCenter();
		Assert.Equal("offline_icon", Engine.FindActive("2_bob/OnlineStatus").GetComponent<UISprite>().spriteName);
		Run("tap 2_bob/DeleteButton", "tap 2_bob/DeleteConfirmButton", "wait 2");
		Assert.Null(Engine.FindActive("2_bob"));
		Assert.False(NinjumpAPI.Friends.IsFriendsWith("bob"));
		Run("tap m_FriendsCenterCloseButton", "tap m_FriendInvitesButton", "wait 2");
		Assert.Null(Engine.FindActive("2_bob"));
	}

	// Jobs 20 and 32: alice gets the banner "bob wants to race", and a tap on it opens the Lobby for bob's room.
	[Fact]
	public void RaceInviteBannerAccepts()
	{
		InviteAlice();
		Assert.Equal("bob wants to race", Label("m_GameInvitePrefab(Clone)/m_Message"));
		Run("tap m_GameInvitePrefab(Clone)/BoxCollider", "wait 3");
		Assert.Equal("Lobby", Engine.LoadedScene);
		Assert.StartsWith("bob_lobby", UnityEngine.Object.FindObjectOfType<NetworkController>().GameInvite.RoomName);
	}

	// Jobs 20 and 32: the banner hides after its time; the invites list holds bob's one invite, and declined it stays
	// gone after a new login.
	[Fact]
	public void RaceInviteDeclinedStaysGone()
	{
		InviteAlice();
		Run("wait 5");
		Assert.Null(Engine.FindActive("m_GameInvitePrefab(Clone)"));
		Run("tap m_FriendInvitesButton", "wait 1");
		Assert.Equal("bob", Label("m_GameInvitesItemsGrid/m_GameInviteItemPrefab(Clone)/m_Message"));
		Assert.Null(Engine.FindActive("m_GameInviteItemPrefab(Clone)[1]"));
		Run("tap m_GameInviteItemPrefab(Clone)/m_NoButton", "wait 2", "tap m_FriendsCenterCloseButton");
		SwitchTo("alice");
		Run("wait 16");
		Assert.Null(Engine.FindActive("m_GameInvitePrefab(Clone)"));
		Run("tap m_FriendInvitesButton", "wait 1");
		Assert.Equal("No Game Invites.", Label("m_GameInvitesMessage"));
	}

	// bob invites alice twice to his friends race lobby: "Invite Sent"; alice logs in and the request poll runs.
	static void InviteAlice()
	{
		MakeFriends();
		SwitchTo("bob");
		Run("tap m_PlayButton", "wait 3", "tap m_FBRaceButton", "wait 8", "tap 2_alice", "wait 2", "tap 2_alice", "wait 2");
		Assert.Equal("Invite Sent", Label("2_alice/ProcessingMessage"));
		// alice, offline, joins the room from another device: her row shows her online and in the lobby.
		Run("remote join alice Kunoichi 8e24aa", "wait 2");
		Assert.Equal("online_icon", Engine.FindActive("0_alice/OnlineStatus").GetComponent<UISprite>().spriteName);
		Assert.Equal("In Lobby", Label("0_alice/ProcessingMessage"));
		Run("tap m_BackButton", "wait 3", "tap m_BackButton", "wait 3");
		SwitchTo("alice");
		Run("wait 16");
	}

	// Job 32: the request poll shows the friend-request banner with its sender, and it stays when the daily rewards popup
	// open at login closes; the friends centre, listing the request, takes the banner away.
	[Fact]
	public void FriendRequestBanner()
	{
		BootAndRegister("alice");
		SwitchTo("bob");
		NinjumpAPI.AddFriendRequest("alice", null);
		Run("wait 1");
		SwitchTo("alice");
		Run("wait 16", "tap m_DailyRewardsPanel/m_Button", "wait 3", "tap m_DailyRewardsPanel/m_Button");
		Assert.Equal("bob", Label("m_FriendRequestPrefab(Clone)/m_PlayerName"));
		OpenFriendsCenter();
		Assert.Null(Engine.FindActive("m_FriendRequestPrefab(Clone)"));
	}

	// A second chat user of this process, as bob's device would be.
	class ChatUser : IChatClientListener
	{
		public void DebugReturn(DebugLevel level, string message) { }
		public void OnDisconnected() { }
		public void OnConnected() { }
		public void OnChatStateChange(ChatState state) { }
		public void OnGetMessages(string channelName, string[] senders, object[] messages) { }
		public void OnPrivateMessage(string sender, object message, string channelName) { }
		public void OnSubscribed(string[] channels, bool[] results) { }
		public void OnUnsubscribed(string[] channels) { }
		public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
	}

	// Jobs 18 and 32: a friend coming online in the chat turns his row online and shows the friend-online banner.
	[Fact]
	public void FriendOnlinePresenceAndBanner()
	{
		MakeFriends();
		OpenFriendsCenter();
		PhotonChatManager.Disconnect();
		Run("wait 1");
		PhotonChatManager.Connect();
		Run("wait 1");
		ChatClient bob = new ChatClient(new ChatUser());
		bob.Connect("", "1.2", new AuthenticationValues("bob"));
		bob.Service();
		bob.SetOnlineStatus(ChatUserStatus.Online);
		Run("wait 1");
		bob.Disconnect();
		Assert.True(NinjumpAPI.Friends.IsFriendOnline("bob"));
		Assert.Equal("online_icon", Engine.FindActive("0_bob/OnlineStatus").GetComponent<UISprite>().spriteName);
		Assert.NotNull(Engine.FindActive("m_FriendOnlineNotificationPrefab(Clone)"));
	}

	// The add-friend popup's own checks: too short a name, oneself, an unknown player, an existing friend.
	[Theory]
	[InlineData("ab", "Player name can not be less than 3 characters.")]
	[InlineData("Alice", "Cannot add yourself to your friends list.")]
	[InlineData("nobody", "This user does not exist!")]
	[InlineData("bob", "This user is already your friend.")]
	public void AddFriendRefused(string name, string message)
	{
		MakeFriends();
		Run("tap m_FriendInvitesButton", "wait 1", "tap m_AddFriendsButton", "type m_UsernameInput " + name, "tap m_AddusernameButton", "wait 2");
		Assert.Equal(message, Label("AddFriendPopup/m_StatusMessage"));
	}

	// Requests and friends need a session: without one nothing is sent.
	[Fact]
	public void InvalidSessionSendsNothing()
	{
		MakeFriends();
		NinjumpAPI.Logout();
		bool? sent = null;
		NinjumpAPI.InviteFriendToRace("bob", "room", "eu", (status) => sent = status);
		Run("wait 1");
		Assert.False(sent);
	}
}
