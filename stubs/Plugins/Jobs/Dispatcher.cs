// Stand-in for the main-thread Dispatcher: Initialize makes its hidden, kept runner.
using UnityEngine;

public class Dispatcher : MonoBehaviour
{
	static Dispatcher s_Instance;

	public static void Initialize()
	{
		if (s_Instance != null)
			return;
		GameObject go = new GameObject("[Dispatcher]");
		go.hideFlags = HideFlags.HideAndDontSave;
		DontDestroyOnLoad(go);
		s_Instance = go.AddComponent<Dispatcher>();
	}
}
