// Stand-in for the Google Analytics plugin: logs what is sent, nothing else.
using UnityEngine;

public static class GoogleAnalytics
{
	public static void LogEvent(string eventName, string eventLabel)
	{
		Debug.Log("[GoogleAnalytics] " + eventName + " " + eventLabel);
	}
}
