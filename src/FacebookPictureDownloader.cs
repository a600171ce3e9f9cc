using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads players' pictures (avatar URLs, Facebook profile pictures, local picture keys) and calls
/// back with the texture, or null when it could not be had. Callbacks are kept per key so a row
/// that goes away can drop its own (RemoveCallbackForKey); loaded pictures are cached by key.
/// </summary>
public static class FacebookPictureDownloader
{
	static Dictionary<string, Texture2D> m_Pictures = new Dictionary<string, Texture2D>();
	static Dictionary<string, Action<Texture2D>> m_Callbacks = new Dictionary<string, Action<Texture2D>>();

	public static void DownloadPictureFromURL(string url, Action<Texture2D> callback)
	{
		Load(url, url, callback);
	}

	/// <summary>
	/// The profile picture of a Facebook user. Pictures come from Facebook only through its SDK,
	/// which has none to give here, so the caller gets null.
	/// </summary>
	public static void DownloadPicture(string facebookId, Action<Texture2D> callback)
	{
		Load(facebookId, null, callback);
	}

	/// <summary>
	/// A picture that ships with the game, by its resource name.
	/// </summary>
	public static void GetLocalPicture(string key, Action<Texture2D> callback)
	{
		if(!m_Pictures.ContainsKey(key))
			m_Pictures[key] = Resources.Load(key, typeof(Texture2D)) as Texture2D;
		Load(key, null, callback);
	}

	public static void RemoveCallbackForKey(string key)
	{
		if(key != null)
			m_Callbacks.Remove(key);
	}

	/// <summary>
	/// Queues callback under key; the first request for a key starts its load. The answer always
	/// comes on a later frame.
	/// </summary>
	static void Load(string key, string url, Action<Texture2D> callback)
	{
		if(string.IsNullOrEmpty(key))
		{
			callback(null);
			return;
		}
		bool loading = m_Callbacks.ContainsKey(key);
		Action<Texture2D> existing;
		m_Callbacks.TryGetValue(key, out existing);
		m_Callbacks[key] = existing + callback;
		if(!loading)
			Job.Create(LoadRoutine(key, url));
	}

	static IEnumerator LoadRoutine(string key, string url)
	{
		Texture2D texture;
		if(!m_Pictures.TryGetValue(key, out texture) && url != null)
		{
			WWW www = new WWW(url);
			yield return www;
			if(string.IsNullOrEmpty(www.error))
			{
				texture = www.texture;
				m_Pictures[key] = texture;
			}
			else
			{
				Util.Log("[FacebookPictureDownloader] Failed " + url + ": " + www.error);
			}
		}
		else
		{
			yield return null;
		}

		Action<Texture2D> callbacks;
		if(m_Callbacks.TryGetValue(key, out callbacks))
		{
			m_Callbacks.Remove(key);
			if(callbacks != null)
				callbacks(texture);
		}
	}
}
