// SDK stand-ins (ads, iTween/tk2d), through the game's own DFPAdHandler and PicSetter2dtk.
using System;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class SdkTests : GameTest
{
	[Fact]
	public void GameInterstitialIsShownClosedAndPlayResumes()
	{
		// As the splash scene boots it: the platform object with its DFPAdHandler.
		Trinity.TrinityPlatformBootStrap.TrinityPlatformCreated = false;
		new GameObject("Boot").AddComponent<Trinity.TrinityPlatformBootStrap>();
		Engine.Frame();
		Assert.NotNull(DFPAdHandler.Instance);

		bool resumed = false;
		DFPAdHandler.ShowGameInterstitial(() => resumed = true);
		GoogleMobileAds.Api.InterstitialAd shown = DFPAdHandler.Instance.AndroidAdsService;
		Assert.NotNull(shown);
		Assert.False(shown.IsLoaded()); // it is on screen now
		Engine.RunSeconds(0.5f);
		Assert.False(resumed);

		Engine.RunSeconds(1f);
		Assert.True(resumed);
		// The closed ad was replaced by a fresh one, loaded and ready for the next break.
		GoogleMobileAds.Api.InterstitialAd next = DFPAdHandler.Instance.AndroidAdsService;
		Assert.NotNull(next);
		Assert.NotSame(shown, next);
		Assert.True(next.IsLoaded());
	}

	[Fact]
	public void ProfilePictureShrinksAfterSevenSecondsAndHides()
	{
		GameObject picture = new GameObject("ProfilePic");
		PicSetter2dtk setter = picture.AddComponent<PicSetter2dtk>();
		Engine.Frame();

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
