using System;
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
}
