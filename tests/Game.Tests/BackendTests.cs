using System;
using System.Collections.Generic;
using UnityEngine.Headless;
using Xunit;

// The game's backend calls through NinjumpAPI, answered by the backend stand-in on later frames.
public class BackendTests : GameTest
{
	public BackendTests()
	{
		NinjumpAPI.Logout();
	}

	// Makes the call and steps frames until its callback answers.
	static T Await<T>(Action<Action<T>> call)
	{
		T result = default(T);
		bool answered = false;
		call((r) => { result = r; answered = true; });
		for (int frame = 0; frame < 300 && !answered; frame++)
			Engine.Frame();
		Assert.True(answered, "no answer");
		return result;
	}

	static void Register(string username)
	{
		Assert.True(Await<bool>((cb) => NinjumpAPI.Register(username, username.ToUpper(), 1, 40, 2, 20, 2, cb)));
		Assert.Equal(username, PlayerProfile.Username);
	}

	// Signs in as the player on this device: a new session.
	static void StartSessionAs(string username)
	{
		PlayerProfile.SetUserDetails(username);
		Player player = Await<Player>((cb) => NinjumpAPI.StartSession((sessionId, p) => cb(sessionId != null ? p : null)));
		Assert.NotNull(player);
		Assert.Equal(username, player.Username);
		Assert.True(NinjumpAPI.IsSessionValid);
	}

	[Fact]
	public void RegisterThenStartSession()
	{
		bool answeredAtOnce = false;
		NinjumpAPI.Register("runner", "Runner", 1, 40, 2, 20, 2, (status) => answeredAtOnce = true);
		Assert.False(answeredAtOnce);
		Engine.Frame();
		Engine.Frame();
		Assert.True(answeredAtOnce);
		Assert.Equal("runner", PlayerProfile.Username);
		Assert.Equal(60, NinjumpAPI.Player.PlayerStat.XP);

		NinjumpAPI.Logout();
		Assert.False(NinjumpAPI.IsSessionValid);
		StartSessionAs("runner");
		Assert.Equal("Runner", NinjumpAPI.Player.Name);
		Assert.Equal(500, PlayerProfile.Coins);
		Assert.Contains("IGR-001", NinjumpAPI.Player.UnlockedContent);

		// An unknown player gets no session.
		PlayerProfile.SetUserDetails("nobody");
		Assert.Null(Await<string>((cb) => NinjumpAPI.StartSession((sessionId, p) => cb(sessionId))));
	}

	[Fact]
	public void PurchaseTakesThePriceFromTheCoins()
	{
		Register("buyer");
		Assert.Equal(500, NinjumpAPI.Player.PlayerStat.Coins);

		// Samurai costs 1500 coins.
		Tuple<bool, string> tooDear = Await<Tuple<bool, string>>((cb) => NinjumpAPI.PurchaseItem("IGR-003", "coin", (s, m) => cb(new Tuple<bool, string>(s, m))));
		Assert.False(tooDear.First);
		Assert.Equal(500, NinjumpAPI.Player.PlayerStat.Coins);
		Assert.DoesNotContain("IGR-003", NinjumpAPI.Player.UnlockedContent);

		// A red Classic costs 200 coins.
		Tuple<bool, string> bought = Await<Tuple<bool, string>>((cb) => NinjumpAPI.PurchaseItem("IGL-001-002", "coin", (s, m) => cb(new Tuple<bool, string>(s, m))));
		Assert.True(bought.First);
		Assert.Equal(300, NinjumpAPI.Player.PlayerStat.Coins);
		Assert.Equal(300, PlayerProfile.Coins);
		Assert.Contains("IGL-001-002", NinjumpAPI.Player.UnlockedContent);

		// The server kept it.
		Player again = Await<Player>((cb) => NinjumpAPI.GetPlayer(cb));
		Assert.Equal(300, again.PlayerStat.Coins);
		Assert.Contains("IGL-001-002", again.UnlockedContent);
	}

	[Fact]
	public void AcceptedFriendRequestMakesFriends()
	{
		Register("alice");
		Register("bob");

		Tuple<bool, string> sent = Await<Tuple<bool, string>>((cb) => NinjumpAPI.AddFriendRequest("alice", (s, m) => cb(new Tuple<bool, string>(s, m))));
		Assert.True(sent.First, sent.Second);

		StartSessionAs("alice");
		List<Request> requests = Await<List<Request>>((cb) => NinjumpAPI.GetPendingFriendsRequests(cb));
		Request request = Assert.Single(requests);
		Assert.Equal("bob", request.SenderUsername);
		Assert.False(Await<FriendsCollection>((cb) => NinjumpAPI.GetPlayerFriends(cb)).IsFriendsWith("bob"));

		Assert.True(Await<bool>((cb) => request.RespondToFriendRequest(true, cb)));
		Assert.True(Await<FriendsCollection>((cb) => NinjumpAPI.GetPlayerFriends(cb)).IsFriendsWith("bob"));
		Assert.Empty(Await<List<Request>>((cb) => NinjumpAPI.GetPendingFriendsRequests(cb)));

		StartSessionAs("bob");
		FriendsCollection bobsFriends = Await<FriendsCollection>((cb) => NinjumpAPI.GetPlayerFriends(cb));
		Assert.True(bobsFriends.IsFriendsWith("alice"));
		Assert.Equal("ALICE", bobsFriends.GetFriendByUsername("alice").Name);
	}
}
