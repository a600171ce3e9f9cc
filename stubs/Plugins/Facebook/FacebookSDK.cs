// Stand-in for the Facebook SDK wrapper (FacebookSDK.Instance): Login signs in a local account whose id and name derive from
// SystemInfo.deviceUniqueIdentifier and answers at once; Logout signs out. No network.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class FacebookSDK
{
	static readonly FacebookSDK s_Instance = new FacebookSDK();

	public static FacebookSDK Instance { get { return s_Instance; } }

	public bool IsLoggedIn { get; private set; }
	public string UserId { get; private set; }
	public string UserName { get; private set; }
	public string AccessToken { get; private set; }

	/// <summary>Calls back (true, null) once signed in.</summary>
	public void Login(Action<bool, string> callback)
	{
		byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));
		UserId = "10" + (BitConverter.ToUInt64(hash, 0) % 10000000000000UL).ToString("D13");
		UserName = "Player " + UserId.Substring(UserId.Length - 4);
		AccessToken = "local-" + UserId;
		IsLoggedIn = true;
		Debug.Log("[FacebookSDK] Login " + UserId + " " + UserName);
		if (callback != null)
			callback(true, null);
	}

	public void Logout()
	{
		Debug.Log("[FacebookSDK] Logout");
		IsLoggedIn = false;
		UserId = null;
		UserName = null;
		AccessToken = null;
	}
}
