using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads an image (offer art) once, keeps it in a cache by URL, and shows it on this object's
/// UITexture. A failed download reports false and leaves the texture as it was.
/// </summary>
public class ImageDownloader : MonoBehaviour
{
	static Dictionary<string, Texture2D> m_Cache = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Calls back with the image at url: at once when cached (and returns null), else returns the
	/// routine to run that downloads and caches it (null texture on failure).
	/// </summary>
	public static IEnumerator DownloadOrGetCachedImage(string url, Action<Texture2D> callback)
	{
		Texture2D texture;
		if(m_Cache.TryGetValue(url, out texture))
		{
			if(callback != null)
				callback(texture);
			return null;
		}
		return Download(url, callback);
	}

	static IEnumerator Download(string url, Action<Texture2D> callback)
	{
		WWW www = new WWW(url);
		yield return www;

		Texture2D texture = null;
		if(string.IsNullOrEmpty(www.error))
		{
			texture = www.texture;
			m_Cache[url] = texture;
		}
		else
		{
			Util.Log("[ImageDownloader] Failed " + url + ": " + www.error);
		}

		if(callback != null)
			callback(texture);
	}

	public void LoadImage(string url, Action<bool> callback)
	{
		LoadImage<object>(url, null, (status, context) => callback(status));
	}

	/// <summary>
	/// Shows the image at url on this UITexture, then calls back with success and the given context.
	/// </summary>
	public void LoadImage<T>(string url, T context, Action<bool, T> callback)
	{
		IEnumerator routine = DownloadOrGetCachedImage(url, (texture) =>
		{
			if(texture != null && this != null)
				GetComponent<UITexture>().mainTexture = texture;
			if(callback != null)
				callback(texture != null, context);
		});
		if(routine != null)
			StartCoroutine(routine);
	}
}
