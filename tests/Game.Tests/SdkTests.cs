// SDK stand-ins (ads, Game Center, iTween), through the game's own VungleVideoAdProvider, JuneGameCenter
// and PicSetter2dtk.
using System;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class SdkTests : GameTest
{
	[Fact]
	public void VungleRewardedVideoPlaysThroughAndReportsCompleted()
	{
		// The provider is ready as soon as it is constructed. Completion arrives after 0.5 s and
		// by 1.1 s of engine time.
		June.VideoAds.VungleVideoAdProvider provider = new June.VideoAds.VungleVideoAdProvider();
		Assert.True(provider.IsInitialized);
		Assert.True(provider.IsReady);

		bool? completed = null;
		provider.ShowAd(null, result => completed = result);
		Engine.RunSeconds(0.5f);
		Assert.Null(completed);
		Engine.RunSeconds(0.6f);
		Assert.True(completed);
	}

	[Fact]
	public void GameCenterLoginFailsCleanly()
	{
		// The lookup answers every id with null, and the second delegate returns null. Login then
		// reports Failed before it returns, with no frame run.
		GameHub.JuneGameCenter hub = new GameHub.JuneGameCenter((id, found) => found(null), () => null);
		try
		{
			GameHubState? state = null;
			hub.Login(result => state = result);
			Assert.Equal(GameHubState.Failed, state);
			Assert.False(hub.IsLoggedIn);
			Assert.False(hub.IsLinked);
		}
		finally
		{
			// RemoveEvents runs even when an assertion fails.
			hub.RemoveEvents();
		}
	}

	[Fact]
	public void ProfilePictureShrinksAfterSevenSecondsAndHides()
	{
		GameObject picture = new GameObject("ProfilePic");
		PicSetter2dtk setter = picture.AddComponent<PicSetter2dtk>();
		Engine.Frame();

		// With an empty path the picture stays at full scale until about 7 s. It is part-way
		// shrunk at 7.2 s, and by 7.7 s it is at zero scale and inactive.
		setter.DisplayImage(string.Empty);
		Engine.RunSeconds(6.9f);
		Assert.Equal(Vector3.one, picture.transform.localScale);
		Assert.True(picture.activeSelf);

		Engine.RunSeconds(0.3f);
		float midway = picture.transform.localScale.x;
		Assert.InRange(midway, 0.001f, 0.999f);

		Engine.RunSeconds(0.5f);
		Assert.Equal(Vector3.zero, picture.transform.localScale);
		Assert.False(picture.activeSelf); // iTween's onComplete ran ScaleDownCallback
	}
}
