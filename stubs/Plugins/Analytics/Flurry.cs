// Stand-in for the Flurry analytics SDK: logs what is sent, nothing else.
using System.Collections.Generic;
using UnityEngine;

public static class Flurry
{
	public static void startSession(string apiKey)
	{
		Debug.Log("[Flurry] startSession " + apiKey);
	}

	public static void logEventWithParameters(string eventName, Dictionary<string, string> parameters)
	{
		Debug.Log("[Flurry] " + eventName + " " + string.Join(", ", parameters));
	}
}
