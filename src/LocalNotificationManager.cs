using System;

/// <summary>
/// Reminders the phone shows while the game is closed.
/// </summary>
public static class LocalNotificationManager
{
	public static void ScheduleNotification(string message, DateTime fireDate)
	{
		Util.Log("[LocalNotificationManager] ScheduleNotification " + fireDate + " " + message);
		LocalNotifications.Schedule(message, fireDate);
	}

	public static void CancelAllNotification()
	{
		LocalNotifications.CancelAll();
	}
}
