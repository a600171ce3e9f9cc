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

	// A player the server does not know gets no session, and the device's profile is cleared for a new sign-up.
	[Fact]
	public void AnUnknownPlayerGetsNoSessionAndTheProfileIsCleared()
	{
		PlayerProfile.SetUserDetails("nobody");
		Assert.Null(Await<string>((cb) => NinjumpAPI.StartSession((sessionId, p) => cb(sessionId))));
		Assert.False(NinjumpAPI.IsSessionValid);
		Assert.False(PlayerProfile.IsRegistered);
	}
}
