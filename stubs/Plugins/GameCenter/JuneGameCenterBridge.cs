// Stand-in for the game's native iOS Game Center bridge: Game Center is never available here, so nobody is ever
// authenticated and Login reports a failure at once with Game Center's "not supported" error.
using System;
using UnityEngine;

public static class JuneGameCenterBridge
{
	public enum GCLoginStatus { Success, LoginViewPresent, Failed }

	public static event Action<GCLoginStatus> OnLoginCallback;

	public static bool IsAuthenticated { get { return false; } }
	public static bool IsLoginViewPresent { get { return false; } }
	public static string PlayerId { get { return string.Empty; } }
	public static string PlayerAlias { get { return string.Empty; } }

	public static void Login()
	{
		Debug.Log("[JuneGameCenterBridge] Login: Game Center is not available");
		if (OnLoginCallback != null)
			OnLoginCallback(GCLoginStatus.Failed);
	}

	public static void ShowLoginView()
	{
		Debug.Log("[JuneGameCenterBridge] ShowLoginView: Game Center is not available");
	}

	/// <summary>The last error as the bridge's JSON: code 15 (GKErrorNotSupported) in GKErrorDomain.</summary>
	public static string GetLastError()
	{
		return "{\"code\":15,\"domain\":\"GKErrorDomain\",\"description\":\"Game Center is not supported on this device.\"}";
	}
}
