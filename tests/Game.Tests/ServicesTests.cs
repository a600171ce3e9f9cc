// Game services through their own code: the SceneManager stack, the Messenger bus, the registration popup's check.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class ServicesTests : GameTest
{
	// Tiny scenes: each holds one object named after it.
	private static void RegisterTinyScenes(params string[] names)
	{
		foreach (string name in names)
		{
			string sceneName = name;
			// Each tiny scene's factory makes one object named "in-" plus the scene name.
			// GameObject.Find on that name shows which scene is loaded.
			Engine.RegisterScene(sceneName, () => new GameObject("in-" + sceneName));
		}
	}

	[Fact]
	public void SceneStackPushesAndPopsBackToTheRightScene()
	{
		RegisterTinyScenes("MainMenu", "RaceSelection", "Lobby", "Store", "Leagues");
		// MainMenu becomes the bottom of the stack; the frame lets its load take effect.
		SceneManager.PopSceneTo("MainMenu");
		Engine.Frame();
		Assert.Equal("MainMenu", SceneManager.CurrentScene);
		Assert.Equal("MainMenu", Engine.LoadedScene);

		SceneManager.PushScene("RaceSelection");
		SceneManager.PushScene("Lobby");
		SceneManager.PushScene("Store", false);
		// After three pushes and a frame, only Store is loaded, yet RaceSelection is still on the
		// stack.
		Engine.Frame();
		Assert.Equal("Store", Engine.LoadedScene);
		Assert.NotNull(GameObject.Find("in-Store"));
		Assert.Null(GameObject.Find("in-Lobby"));
		Assert.True(SceneManager.ContainsScene("RaceSelection"));

		// PopScene loads the scene underneath at once, with no frame needed.
		SceneManager.PopScene();
		Assert.Equal("Lobby", SceneManager.CurrentScene);
		Assert.Equal("Lobby", Engine.LoadedScene);

		// PopScenesTill only pops: the caller pushes next.
		SceneManager.PopScenesTill("RaceSelection");
		Assert.Equal("RaceSelection", SceneManager.CurrentScene);
		Assert.Equal("Lobby", Engine.LoadedScene);
		SceneManager.PushScene("Leagues");
		Assert.Equal("Leagues", Engine.LoadedScene);

		// PopSceneTo drops every scene above MainMenu. After a frame MainMenu is loaded again and
		// RaceSelection has left the stack.
		SceneManager.PopSceneTo("MainMenu", false);
		Engine.Frame();
		Assert.Equal("MainMenu", SceneManager.CurrentScene);
		Assert.Equal("MainMenu", Engine.LoadedScene);
		Assert.False(SceneManager.ContainsScene("RaceSelection"));
		Assert.NotNull(GameObject.Find("in-MainMenu"));
	}

	[Fact]
	public void SceneLoadedThroughLoadingWaitsThenLoadsTheTarget()
	{
		RegisterTinyScenes("MainMenu", "Leagues");
		// The Loading scene holds the game's Loading component. It loads the pushed target within
		// half a second of engine time.
		Engine.RegisterScene("Loading", () => new GameObject("Loading").AddComponent<Loading>());
		SceneManager.PopSceneTo("MainMenu");
		Engine.Frame();

		// Passing true routes the push through the Loading scene first.
		SceneManager.PushScene("Leagues", true);
		Assert.Equal("Loading", Engine.LoadedScene);
		Engine.RunSeconds(0.5f);
		Assert.Equal("Leagues", Engine.LoadedScene);
		Assert.Equal("Leagues", SceneManager.CurrentScene);
		SceneManager.PopScene();
		Assert.Equal("MainMenu", Engine.LoadedScene);
	}

	[Fact]
	public void MessengerBroadcastReachesListenersAndCleanupDropsNonPermanentOnes()
	{
		List<string> heard = new List<string>();
		Callback<string> onConsole = (msg) => heard.Add("console:" + msg);
		Callback<GameObject> onStart = (go) => heard.Add("start:" + go.name);
		Messenger.AddListener<string>("ServicesTest.Console", onConsole);
		Messenger.AddListener<GameObject>("ServicesTest.StartRace", onStart);
		// Only StartRace is marked permanent, which decides which listener survives the scene
		// change below.
		Messenger.MarkAsPermanent("ServicesTest.StartRace");

		Messenger.Broadcast("ServicesTest.Console", "hello");
		Messenger.Broadcast<GameObject>("ServicesTest.StartRace", new GameObject("racer"));
		Assert.Equal(new[] { "console:hello", "start:racer" }, heard.ToArray());

		// The helper goes with its scene; its OnDisable cleans the bus.
		RegisterTinyScenes("MainMenu");
		GameObject helper = new GameObject("MessengerHelper");
		helper.AddComponent<MessengerHelper>();
		Messenger.AssignMessengerHelper(helper);
		Engine.LoadScene("MainMenu");
		Engine.Frame();

		heard.Clear();
		Messenger.Broadcast("ServicesTest.Console", "again");
		Messenger.Broadcast<GameObject>("ServicesTest.StartRace", new GameObject("racer2"));
		// The console line is missing after the reload because the cleanup dropped that listener.
		// The permanent StartRace listener still hears.
		Assert.Equal(new[] { "start:racer2" }, heard.ToArray());

		// A permanent listener can still be removed by hand, after which nothing hears the event.
		Messenger.RemoveListener<GameObject>("ServicesTest.StartRace", onStart);
		heard.Clear();
		Messenger.Broadcast<GameObject>("ServicesTest.StartRace", new GameObject("racer3"));
		Assert.Empty(heard);
	}

	// Stands for MainMenu: records the popup's callbacks.
	public class RegistrationTarget : MonoBehaviour
	{
		/// <summary>
		/// The names of the popup's callbacks on the target, in the order they arrive.
		/// </summary>
		public List<string> Calls = new List<string>();
		void OnRegistrationComplete() { Calls.Add("OnRegistrationComplete"); }
		void OnReturningUser() { Calls.Add("OnReturningUser"); }
	}

	[Fact]
	public void RegistrationPopupRefusesAnEmptyName()
	{
		// A GameManager is made and given a frame before the popup, as the MainMenu scene would
		// hold one.
		GameObject manager = new GameObject("GameManager");
		manager.AddComponent<GameManager>();
		Engine.Frame();
		RegistrationTarget target = new GameObject("MainMenu").AddComponent<RegistrationTarget>();
		UserRegistrationPopupScript popup = new GameObject("UserLoginPopup").AddComponent<UserRegistrationPopupScript>();
		// The recorder is set as the popup's target, so any success callback would appear in
		// Calls.
		popup.m_Target = target.gameObject;

		popup.ShowUsernamePopup();
		Engine.RunSeconds(1);
		Assert.True(popup.gameObject.activeSelf);
		// Showing the popup fills in a name.
		Assert.False(string.IsNullOrEmpty(popup.m_UsernameInput.text));

		// A name of only spaces counts as empty. It must show an error, call nothing on the target
		// and leave the player unregistered.
		popup.m_UsernameInput.text = "   ";
		// The OK press is made by sending the OnClick message to the button's object, the message
		// NGUI sends on a click.
		popup.m_UsernameOkButton.SendMessage("OnClick");
		Engine.RunSeconds(1);
		Assert.False(string.IsNullOrEmpty(popup.m_UsernameError.text));
		Assert.Empty(target.Calls);
		Assert.False(PlayerProfile.IsRegistered);
	}
}
