// Stand-in for the Prime31 Etcetera native plugin and the game's wrapper over it (alerts, web view, bundle info, email,
// account check, immersive mode): logs what it is asked and answers at once; an alert answers with its first button on
// the next frame, as a tap would.
using System;
using UnityEngine;

public static class Etcetera
{
	/// <summary>Set by the game while it waits on a native alert.</summary>
	public static bool m_IsShowingNativePopup;

	/// <summary>Parses as a float for NinjumpAPI.APP_VERSION.</summary>
	public static string GetBundleVersion()
	{
		return "1.2";
	}

	public static string getInfoPlistValue(string key)
	{
		Debug.Log("[Etcetera] getInfoPlistValue " + key);
		return key == "CFBundleIdentifier" ? "com.june.racer" : string.Empty;
	}

	public static string GetDefaultLanguage()
	{
		return "en";
	}

	public static bool IsEmailAvailable { get { return true; } }

	public static void SendSupportRequest()
	{
		Debug.Log("[Etcetera] SendSupportRequest: support e-mail composer opened");
	}

	/// <summary>A Google account is on the device.</summary>
	public static bool CheckIfAccountPresent()
	{
		return true;
	}

	public static void EnableImmersiveMode()
	{
		Debug.Log("[Etcetera] EnableImmersiveMode");
	}

	public static void ShowWebView(string url)
	{
		Debug.Log("[Etcetera] ShowWebView " + url);
	}

	public static void ShowAlert(string title, string message, string button)
	{
		ShowAlert(title, message, button, null);
	}

	public static void ShowAlert(string title, string message, string button, Action<string> callback)
	{
		Debug.Log("[Etcetera] ShowAlert " + title + ": " + message + " [" + button + "]");
		if (callback != null)
			SdkRunner.After(0f, () => callback(button));
	}

	public static void ShowAlert(string title, string message, string firstButton, string secondButton, Action<string> callback)
	{
		Debug.Log("[Etcetera] ShowAlert " + title + ": " + message + " [" + firstButton + "] [" + secondButton + "]");
		if (callback != null)
			SdkRunner.After(0f, () => callback(firstButton));
	}
}
