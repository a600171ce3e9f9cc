using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event bus: listeners (Callbacks.cs delegates) register under an event name and Broadcast calls
/// every listener of that name with zero or one argument. Cleanup drops all listeners except
/// those of events marked permanent; MessengerHelper calls it when it is disabled or destroyed.
/// </summary>
public static class Messenger
{
	static Dictionary<string, Delegate> m_EventTable = new Dictionary<string, Delegate>();
	static List<string> m_PermanentMessages = new List<string>();

	/// <summary>
	/// Makes helper the scene's MessengerHelper: when it goes with its scene, its OnDisable runs Cleanup.
	/// </summary>
	public static void AssignMessengerHelper(GameObject helper)
	{
		if(helper.GetComponent<MessengerHelper>() == null)
			helper.AddComponent<MessengerHelper>();
	}

	/// <summary>
	/// Listeners of this event survive Cleanup.
	/// </summary>
	public static void MarkAsPermanent(string eventType)
	{
		if(!m_PermanentMessages.Contains(eventType))
			m_PermanentMessages.Add(eventType);
	}

	public static void Cleanup()
	{
		List<string> toRemove = new List<string>();
		foreach(KeyValuePair<string, Delegate> pair in m_EventTable)
		{
			if(!m_PermanentMessages.Contains(pair.Key))
				toRemove.Add(pair.Key);
		}
		foreach(string eventType in toRemove)
			m_EventTable.Remove(eventType);
	}

	#region AddListener
	static void OnListenerAdding(string eventType, Delegate handler)
	{
		Delegate d;
		m_EventTable.TryGetValue(eventType, out d);
		m_EventTable[eventType] = Delegate.Combine(d, handler);
	}

	public static void AddListener(string eventType, Callback handler)
	{
		OnListenerAdding(eventType, handler);
	}

	public static void AddListener<T>(string eventType, Callback<T> handler)
	{
		OnListenerAdding(eventType, handler);
	}
	#endregion

	#region RemoveListener
	static void OnListenerRemoving(string eventType, Delegate handler)
	{
		Delegate d;
		if(!m_EventTable.TryGetValue(eventType, out d))
			return;
		d = Delegate.Remove(d, handler);
		if(d == null)
			m_EventTable.Remove(eventType);
		else
			m_EventTable[eventType] = d;
	}

	public static void RemoveListener<T>(string eventType, Callback<T> handler)
	{
		OnListenerRemoving(eventType, handler);
	}
	#endregion

	#region Broadcast
	/// <summary>
	/// The listeners of eventType as D, or null when there are none. Listeners of another
	/// signature are not called (logged as an error).
	/// </summary>
	static D GetListeners<D>(string eventType) where D : class
	{
		Delegate d;
		if(!m_EventTable.TryGetValue(eventType, out d))
			return null;
		D callback = d as D;
		if(callback == null)
			Util.LogError(string.Format("[Messenger] Broadcast \"{0}\" as {1}, listeners have {2}", eventType, typeof(D).Name, d.GetType().Name));
		return callback;
	}

	public static void Broadcast(string eventType)
	{
		Callback callback = GetListeners<Callback>(eventType);
		if(callback != null)
			callback();
	}

	public static void Broadcast<T>(string eventType, T arg1)
	{
		Callback<T> callback = GetListeners<Callback<T>>(eventType);
		if(callback != null)
			callback(arg1);
	}
	#endregion
}
