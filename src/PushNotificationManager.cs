using System.Collections.Generic;

/// <summary>
/// Push notifications: registers the device's token with the server and keeps the notification
/// the game was opened from, which SceneManager.CheckLaunchOptionsAndLoadScene consumes.
/// </summary>
public static class PushNotificationManager
{
	const string TOKEN_KEY = "gcm_token";

	public static IDictionary<string, object> LaunchNotification;

	public static void Init()
	{
		Util.Log("[PushNotificationManager] Init");
	}

	public static void Register()
	{
		PushNotifications.Register((string token) =>
		{
			if (LocalStorage.Instance.GetString(TOKEN_KEY) == token)
				return;
			NinjumpAPI.UpdatePushToken(token, (bool status) =>
			{
				if (status)
					LocalStorage.Instance.SetString(TOKEN_KEY, token);
			});
		});
	}

	public static void CheckIfLaunchedViaNotification()
	{
		IDictionary<string, object> notification = PushNotifications.GetLaunchNotification();
		if (notification != null)
			LaunchNotification = notification;
	}
}
