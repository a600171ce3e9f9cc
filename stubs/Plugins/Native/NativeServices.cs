// Stand-ins for the phone's native plugins: sharing, the store's rating page, local notifications and
// push registration. Each logs what it was asked and answers at once; nothing leaves the machine.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NativeShare
{
	/// <summary>Opens the share sheet of a service ("facebook", "twitter", "sms", "email").</summary>
	public static void Share(string service, string subject, string text)
	{
		Debug.Log("[NativeShare] " + service + ": " + subject + " | " + text);
	}

	public static void OpenStoreRatingPage()
	{
		Debug.Log("[NativeShare] OpenStoreRatingPage");
	}
}

public static class LocalNotifications
{
	public static void Schedule(string message, DateTime fireDate)
	{
		Debug.Log("[LocalNotifications] Schedule " + fireDate.ToString("u") + " " + message);
	}

	public static void CancelAll()
	{
		Debug.Log("[LocalNotifications] CancelAll");
	}
}

public static class PushNotifications
{
	/// <summary>Asks for a push token; answers with one made from the device id.</summary>
	public static void Register(Action<string> onToken)
	{
		Debug.Log("[PushNotifications] Register");
		onToken("local-" + SystemInfo.deviceUniqueIdentifier);
	}

	/// <summary>The notification the app was opened from: never one here.</summary>
	public static IDictionary<string, object> GetLaunchNotification()
	{
		return null;
	}
}
