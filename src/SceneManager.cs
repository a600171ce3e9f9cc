using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's scene stack. MainMenu is the root (SplashScene loads it directly); screens opened
/// from it are pushed, and back buttons pop to the scene below. Scenes load through
/// Application.LoadLevel, or through the "Loading" scene when viaLoading is true (Loading then
/// waits for the Photon room exit when Loading.m_WaitForRoomExit is set). Race maps are loaded by
/// GameManager.ChangeLevel and are not on the stack.
/// </summary>
public static class SceneManager
{
	public const string ROOT_SCENE = "MainMenu";

	static List<string> m_SceneStack = new List<string> { ROOT_SCENE };

	/// <summary>
	/// Values handed from one scene to the next ("GameInvite", "viaScene", "sceneSection").
	/// </summary>
	public static Dictionary<string, object> SceneAttributes = new Dictionary<string, object>();

	/// <summary>
	/// The scene that opened the store (or a tutorial step), read and cleared by the opened scene.
	/// </summary>
	public static string VIA_SCENE = string.Empty;

	/// <summary>
	/// Size of the full-screen background texture, set by SplashScene and MainMenu.
	/// </summary>
	public static Vector2 m_ScreenSize;

	/// <summary>
	/// The scene on top of the stack.
	/// </summary>
	public static string CurrentScene
	{
		get { return m_SceneStack.Count > 0 ? m_SceneStack[m_SceneStack.Count - 1] : string.Empty; }
	}

	public static bool ContainsScene(string sceneName)
	{
		return m_SceneStack.Contains(sceneName);
	}

	public static void PushScene(string sceneName, bool viaLoading = false)
	{
		Util.Log("[SceneManager] PushScene: " + sceneName);
		m_SceneStack.Add(sceneName);
		LoadScene(sceneName, viaLoading);
	}

	/// <summary>
	/// Goes to a scene entered from the current one (tutorial lobby, winning screen); back from
	/// it returns to the current one, as with PushScene.
	/// </summary>
	public static void ChangeScene(string sceneName, bool viaLoading = false)
	{
		PushScene(sceneName, viaLoading);
	}

	/// <summary>
	/// Back: removes the top scene and loads the one below it.
	/// </summary>
	public static void PopScene(bool viaLoading = false)
	{
		RemoveTopSceneFromStack();
		if(m_SceneStack.Count == 0)
			m_SceneStack.Add(ROOT_SCENE);
		Util.Log("[SceneManager] PopScene to: " + CurrentScene);
		LoadScene(CurrentScene, viaLoading);
	}

	/// <summary>
	/// Pops down to sceneName and loads it. When it is not on the stack, it takes the top's place.
	/// </summary>
	public static void PopSceneTo(string sceneName, bool viaLoading = false)
	{
		Util.Log("[SceneManager] PopSceneTo: " + sceneName);
		if(ContainsScene(sceneName))
			PopScenesTill(sceneName);
		else
		{
			RemoveTopSceneFromStack();
			m_SceneStack.Add(sceneName);
		}
		LoadScene(sceneName, viaLoading);
	}

	/// <summary>
	/// Pops scenes off the stack until sceneName is on top, without loading anything (callers push
	/// or load next). When sceneName is not on the stack, the stack is left with the root scene.
	/// </summary>
	public static void PopScenesTill(string sceneName)
	{
		while(m_SceneStack.Count > 1 && CurrentScene != sceneName)
			RemoveTopSceneFromStack();
	}

	public static void RemoveTopSceneFromStack()
	{
		if(m_SceneStack.Count > 0)
			m_SceneStack.RemoveAt(m_SceneStack.Count - 1);
	}

	/// <summary>
	/// The game was opened from a push notification (a friend or race request): the notification
	/// is taken, and MainMenu is (re)loaded with its Friends section open, where requests show.
	/// </summary>
	public static void CheckLaunchOptionsAndLoadScene()
	{
		Util.Log("[SceneManager] CheckLaunchOptionsAndLoadScene");
		PushNotificationManager.LaunchNotification = null;
		SceneAttributes["sceneSection"] = "Friends";
		PopScenesTill(ROOT_SCENE);
		LoadScene(ROOT_SCENE, false);
	}

	static void LoadScene(string sceneName, bool viaLoading)
	{
		if(viaLoading)
		{
			Loading.m_SceneToLoad = sceneName;
			Application.LoadLevel("Loading");
		}
		else
		{
			Application.LoadLevel(sceneName);
		}
	}
}
