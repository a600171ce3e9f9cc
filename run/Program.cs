// The start program: does the engine's part for the game - the scene table, the frames and the input -
// and reads commands, one a line, from a file or standard input (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class Scenes
{
	// Scene name -> the root objects the scene would hold, created in this order: each is named after its
	// first script; "A+B" is one object holding scripts A and B.
	public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>
	{
		{ "SplashScene", new[] { "SplashScript", "TrinityPlatformBootStrap", "AssetManager" } },
		{ "MainMenu", new[] { "GameManager+JuneNetworking", "MainMenu" } },
		{ "Store", new[] { "StoreScene" } },
		{ "RaceSelection", new[] { "RaceSelectionSceneScript" } },
		{ "Lobby", new[] { "NetworkController", "NetManager" } },
		{ "LobbyTutorial", new[] { "LobbyTutorial" } },
		{ "Leagues", new[] { "LeaguesScript" } },
		{ "WinningScreen", new[] { "GameOverScene" } },
		{ "Loading", new[] { "Loading" } },
	};

	// The maps: each of MapNames, and the tutorial map the levels name.
	public static readonly string[] Maps = Enum.GetNames(typeof(MapNames)).Where(m => m != "Default").Concat(new[] { "Ninjump_DoubleTutorial" }).ToArray();

	// Where a map's finish line stands; the racers start at x 0.
	public const float FinishX = 16000f;

	// The height a map's jumper throws a runner to: above a double jump's.
	public const float JumperForce = 600f;

	static readonly Type[] GameTypes = typeof(MapNames).Assembly.GetTypes();

	public static void Register()
	{
		foreach (KeyValuePair<string, string[]> scene in Table)
			Register(scene.Key, scene.Value);
		foreach (string map in Maps)
			Engine.RegisterScene(map, () => BuildMap(map));
		// The scripts only a scene's own objects hold: each scene's root scripts (below) and the race selection's carousel.
		Engine.SceneScripts.Add(typeof(CharacterSelectCarouselControl));
	}

	static void Register(string scene, string[] roots)
	{
		string[] scripts = roots.SelectMany(r => r.Split('+')).ToArray();
		Type[] types = scripts.Select(s => GameTypes.FirstOrDefault(t => t.Name == s && typeof(MonoBehaviour).IsAssignableFrom(t))).ToArray();
		if (types.Contains(null))
		{
			Console.WriteLine("scene " + scene + " left out: missing " + string.Join(", ", scripts.Where((s, i) => types[i] == null)));
			return;
		}
		Engine.SceneScripts.UnionWith(types);
		Engine.RegisterScene(scene, () =>
		{
			foreach (string root in roots)
			{
				string[] names = root.Split('+');
				// GameManager is kept with DontDestroyOnLoad and has no duplicate check: make it once.
				if (names[0] == "GameManager" && GameObject.Find("GameManager") != null)
					continue;
				GameObject go = new GameObject(names[0]);
				foreach (string name in names)
					go.AddComponent(types[Array.IndexOf(scripts, name)]);
			}
			SceneContent.Fill();
		});
	}

	// A map's roots, in this order: the HUD, the camera, the race timer, the finish line with its four
	// podium places, the minimap, the racer manager and the four spawn points; the tutorial map also
	// holds the tutorial's message handler (its track is in SceneContent.TutorialMap), the others three
	// power boxes and a jumper along the track.
	static void BuildMap(string map)
	{
		new GameObject("HUDManager").AddComponent<HUDManager>();
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		camera.AddComponent<CameraControl>();
		new GameObject("GameTimer").AddComponent<GameTimer>();
		GameObject finish = new GameObject("WinningPoint");
		finish.transform.position = new Vector3(FinishX, 0, 0);
		WinningPoint winningPoint = finish.AddComponent<WinningPoint>();
		winningPoint.m_PodiumPositions = new List<FinishPodiumTransform>();
		for (int i = 0; i < 4; i++)
		{
			GameObject podium = new GameObject("Podium" + (i + 1));
			podium.transform.position = new Vector3(FinishX + 300 + 150 * i, 0, 0);
			winningPoint.m_PodiumPositions.Add(new FinishPodiumTransform { name = podium.name, m_PodiumTransform = podium.transform });
		}
		new GameObject("Minimap").AddComponent<Minimap>();
		new GameObject("AIManager").AddComponent<AIManager>();
		for (int i = 0; i < 4; i++)
		{
			GameObject spawn = new GameObject("SpawnPoint" + (i + 1));
			spawn.transform.position = new Vector3(0, 0, i * 10);
			spawn.AddComponent<LevelSpawnPoint>().m_iStartingPosition = i;
		}
		if (map == "Ninjump_DoubleTutorial")
			new GameObject("InGameTutorialMessageHandler").AddComponent<InGameTutorialMessageHandler>();
		else
		{
			for (int i = 0; i < 3; i++)
			{
				GameObject box = new GameObject("PowerBox");
				box.transform.position = new Vector3(4000 + 4000 * i, 0, 0);
				box.AddComponent<PowerUps>();
			}
			GameObject jumper = new GameObject("Jumper");
			jumper.transform.position = new Vector3(10000, 0, 0);
			jumper.AddComponent<ShootUp>().m_fShootForce = JumperForce;
		}
		SceneContent.Fill();
	}
}

public static class Commands
{
	// Runs one command line; returns false on quit.
	public static bool Execute(string line, TextWriter output)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;
		output.WriteLine("> " + line.Trim());
		switch (words[0])
		{
		case "wait":
			Engine.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
			break;
		case "tap":
			GameObject target = Find(words[1], output);
			if (target != null)
			{
				// Sends "OnClick" to the object's scripts; its UIEventListener answers with onClick.
				UICamera.Tap(target);
				Engine.Frame();
			}
			break;
		case "type":
			GameObject field = Find(words[1], output);
			if (field != null)
			{
				field.GetComponent<UIInput>().text = words.Length > 2 ? words[2] : "";
				Engine.Frame();
			}
			break;
		case "key":
			Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
			Engine.Frame();
			break;
		case "touch":
			string[] xy = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			Engine.Touch(float.Parse(xy[1], CultureInfo.InvariantCulture), float.Parse(xy[2], CultureInfo.InvariantCulture));
			Engine.Frame();
			break;
		case "trigger":
			string[] pair = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			GameObject receiver = Find(pair[1], output), other = Find(pair[2], output);
			if (receiver != null && other != null)
			{
				Engine.Trigger(receiver, other);
				Engine.Frame();
			}
			break;
		case "drag":
			string[] move = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			GameObject dragged = Find(move[1], output);
			if (dragged != null)
				foreach (bool step in UICamera.Drag(dragged, new Vector2(float.Parse(move[2], CultureInfo.InvariantCulture), float.Parse(move[3], CultureInfo.InvariantCulture))))
					Engine.Frame();
			break;
		case "remote":
			Remote(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries), output);
			Engine.Frame();
			break;
		case "dump":
			Dump(output);
			break;
		case "quit":
			return false;
		default:
			output.WriteLine("unknown command: " + words[0]);
			break;
		}
		return true;
	}

	// A second device's part in the room, one step a command: its player NAME joins or leaves, its racer arrives, its map
	// load and its finish are reported, its client's view update (the values it writes, each a vector X,Y,Z) arrives.
	static void Remote(string[] words, TextWriter output)
	{
		PhotonPlayer remote = PhotonNetwork.otherPlayers.FirstOrDefault(p => p.name == words[2]);
		if (words[1] == "join" && PhotonNetwork.inRoom)
			PhotonNetwork.JoinRemotePlayer(words[2], new Hashtable { { "pn", words[2] }, { "cr", words[3] }, { "cl", words[4] } });
		else if (remote == null)
			output.WriteLine("no remote player: " + words[2]);
		else if (words[1] == "leave")
			PhotonNetwork.LeaveRemotePlayer(remote);
		// On the InstantiatePlayer RPC its client instantiates its racer.
		else if (words[1] == "racer")
			PhotonNetwork.InstantiateForRemote(remote, "GenericNetworkPlayer");
		// Its client relays NotifyLevelLoadComplete, and WinningPoint's UpdatePlayerPodiumData, to the others.
		else if (words[1] == "loaded")
			NetManager.instance.photonView.RPC("NotifyLevelLoadComplete", PhotonNetwork.player, remote.ID);
		else if (words[1] == "finish")
			WinningPoint.instance.photonView.RPC("UpdatePlayerPodiumData", PhotonNetwork.player,
				UnityEngine.Object.FindObjectsOfType<PhotonView>().First(v => v.ownerId == remote.ID).viewID, remote.ID, float.Parse(words[3], CultureInfo.InvariantCulture));
		else if (words[1] == "send")
			PhotonNetwork.ReceiveViewUpdate(remote, words.Skip(3).Select(v => (object)Vector(v)).ToArray());
	}

	static Vector3 Vector(string xyz)
	{
		float[] v = xyz.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
		return new Vector3(v[0], v[1], v[2]);
	}

	static GameObject Find(string name, TextWriter output)
	{
		GameObject go = Engine.FindActive(name);
		if (go == null)
			output.WriteLine("no active object: " + name);
		return go;
	}

	public static void Dump(TextWriter output)
	{
		output.WriteLine("scene: " + Engine.LoadedScene);
		foreach (GameObject go in Engine.Objects)
		{
			if (!go.activeInHierarchy)
				continue;
			int depth = 0;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
				depth++;
			string line = new string(' ', depth * 2) + go.name;
			// GetComponents, not GetComponent: a placeholder answers GetComponent by adding one.
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is UILabel)
					line += " label=\"" + ((UILabel)c).text + "\"";
				else if (c is UISprite)
					line += " sprite=" + ((UISprite)c).spriteName;
				else if (c is UIToggle)
					line += " toggle=" + ((UIToggle)c).value;
			}
			output.WriteLine(line);
		}
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		Engine.LoadScene("SplashScene");
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null && Commands.Execute(line, Console.Out))
		{
		}
		return 0;
	}
}
