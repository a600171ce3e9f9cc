// Stand-in helper shared by the SDK stand-ins: a hidden, kept MonoBehaviour that runs their delayed answers in game time.
using System;
using System.Collections;
using UnityEngine;

internal class SdkRunner : MonoBehaviour
{
	static SdkRunner s_Instance;

	static SdkRunner Instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject go = new GameObject("[SdkRunner]");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<SdkRunner>();
			}
			return s_Instance;
		}
	}

	/// <summary>Runs the action after the given game seconds; 0 means on the next frame.</summary>
	public static void After(float seconds, Action action)
	{
		Instance.StartCoroutine(Instance.RunAfter(seconds, action));
	}

	IEnumerator RunAfter(float seconds, Action action)
	{
		if (seconds > 0f)
			yield return new WaitForSeconds(seconds);
		else
			yield return null;
		action();
	}
}
