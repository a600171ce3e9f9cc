// Stand-in for the Google Play Games sign-in and achievements plugin: Authenticate signs in a local
// account whose id and name derive from SystemInfo.deviceUniqueIdentifier and answers at once;
// achievements are logged. No network.
using System;
using UnityEngine;

public static class GooglePlayGamesSDK
{
	public static bool IsAuthenticated { get; private set; }
	public static string PlayerId { get; private set; }
	public static string PlayerAlias { get; private set; }

	public static void Authenticate(Action<bool, string> callback)
	{
		uint hash = 2166136261;
		foreach (char c in SystemInfo.deviceUniqueIdentifier)
			hash = (hash ^ c) * 16777619;
		PlayerId = "g" + hash;
		PlayerAlias = "Player" + PlayerId.Substring(Math.Max(0, PlayerId.Length - 4));
		IsAuthenticated = true;
		Debug.Log("[GooglePlayGames] Authenticate " + PlayerId + " " + PlayerAlias);
		callback(true, string.Empty);
	}

	public static void SignOut()
	{
		Debug.Log("[GooglePlayGames] SignOut");
		IsAuthenticated = false;
		PlayerId = null;
		PlayerAlias = null;
	}

	public static void UnlockAchievement(string id)
	{
		Debug.Log("[GooglePlayGames] UnlockAchievement " + id);
	}

	public static void IncrementAchievement(string id, float progress)
	{
		Debug.Log("[GooglePlayGames] IncrementAchievement " + id + " " + progress);
	}

	public static void ShowAchievementsUI()
	{
		Debug.Log("[GooglePlayGames] ShowAchievementsUI");
	}
}
