// Stand-in for the screen-fade plugin (ScreenFade.Fade): keeps the full-screen overlay colour and fades its alpha over game
// time on a hidden, kept runner, then calls back; no rendering.
using System;
using System.Collections;
using UnityEngine;

public class ScreenFade : MonoBehaviour
{
	static ScreenFade s_Instance;

	/// <summary>The overlay colour now (alpha 0: nothing covers the screen).</summary>
	public static Color CurrentColor { get; private set; }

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
		s_Instance.StartCoroutine(Run(color, fromAlpha, toAlpha, duration, delay, ignoreTimeScale, onFadeStart, onFadeComplete));
	}

	static IEnumerator Run(Color color, float fromAlpha, float toAlpha, float duration, float delay, bool ignoreTimeScale, Action onFadeStart, Action onFadeComplete)
	{
		for (float waited = 0f; waited < delay; waited += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)
			yield return null;
		if (onFadeStart != null)
			onFadeStart();
		for (float elapsed = 0f; elapsed < duration; elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)
		{
			color.a = Mathf.Lerp(fromAlpha, toAlpha, elapsed / duration);
			CurrentColor = color;
			yield return null;
		}
		color.a = toAlpha;
		CurrentColor = color;
		if (onFadeComplete != null)
			onFadeComplete();
	}
}
