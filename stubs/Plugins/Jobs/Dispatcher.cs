// Stand-in for the main-thread Dispatcher: Initialize makes its hidden, kept runner; InvokeAsync queues an action from any
// thread to run on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Dispatcher : MonoBehaviour
{
	static Dispatcher s_Instance;
	static readonly Queue<Action> s_Queue = new Queue<Action>();

	public static void Initialize()
	{
		if (s_Instance != null)
			return;
		GameObject go = new GameObject("[Dispatcher]");
		go.hideFlags = HideFlags.HideAndDontSave;
		DontDestroyOnLoad(go);
		s_Instance = go.AddComponent<Dispatcher>();
	}

	public static void InvokeAsync(Action action)
	{
		lock (s_Queue)
			s_Queue.Enqueue(action);
	}

	void Update()
	{
		while (true)
		{
			Action action;
			lock (s_Queue)
			{
				if (s_Queue.Count == 0)
					return;
				action = s_Queue.Dequeue();
			}
			action();
		}
	}
}
