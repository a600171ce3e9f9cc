// Stand-in for the screen-fade plugin (ScreenFade.Fade): waits the fade's delay and duration over game time on a hidden,
// kept runner, calling back at its start and end; no rendering.
using System;
using System.Collections;
using UnityEngine;

public class ScreenFade : MonoBehaviour
{
	static ScreenFade s_Instance;

	public static void Fade(Color color, float fromAlpha, float toAlpha, float duration, float delay, bool ignoreTimeScale, Action onFadeStart = null, Action onFadeComplete = null)
	{
		if (s_Instance == null)
		{
			GameObject go = new GameObject("[ScreenFade]");
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(go);
			s_Instance = go.AddComponent<ScreenFade>();
		}
		s_Instance.StopAllCoroutines();
		s_Instance.StartCoroutine(Run(duration, delay, ignoreTimeScale, onFadeStart, onFadeComplete));
	}

	static IEnumerator Run(float duration, float delay, bool ignoreTimeScale, Action onFadeStart, Action onFadeComplete)
	{
		for (float waited = 0f; waited < delay; waited += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)
			yield return null;
		if (onFadeStart != null)
			onFadeStart();
		for (float elapsed = 0f; elapsed < duration; elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)
			yield return null;
		if (onFadeComplete != null)
			onFadeComplete();
	}
}
