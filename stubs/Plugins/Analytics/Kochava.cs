// Stand-in for the Kochava attribution SDK: logs what is sent, nothing else.
using UnityEngine;

public static class Kochava
{
	public static void FireEvent(string eventName, string eventData)
	{
		Debug.Log("[Kochava] " + eventName + " " + eventData);
	}
}
