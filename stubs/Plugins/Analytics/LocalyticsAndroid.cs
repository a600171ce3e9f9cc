// Stand-in for the Localytics Android analytics plugin: logs what is sent, nothing else.
using System.Collections.Generic;
using UnityEngine;

public static class LocalyticsAndroid
{
	public static void startSession(string appKey)
	{
		Debug.Log("[Localytics] startSession " + appKey);
	}

	public static void tagEventWithAttributes(string eventName, Dictionary<string, string> attributes)
	{
		Debug.Log("[Localytics] " + eventName + " " + string.Join(", ", attributes));
	}
}
