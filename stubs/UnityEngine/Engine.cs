// Stands in for the Unity engine: the headless player loop, scenes, lifecycle and the host API for the start program and tests.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Headless
{
	public static class Engine
	{
		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
		static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		internal static List<string> s_SceneOrder = new List<string>();
		static bool s_InFrame;
		internal static bool s_Building;   // a scene builder runs: the objects it makes itself stand for the scene's and are placeholders
		static string s_PendingScene;
		static List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();
		internal static string s_LoadedScene = "";
		internal static int s_LoadedIndex = -1;
		// Scripts that only their scene's own objects hold (the start program names them): a placeholder asked for one
		// answers null, as Unity does for a script the object does not hold.
		public static readonly HashSet<Type> SceneScripts = new HashSet<Type>();

		internal sealed class InvokeEntry { public MonoBehaviour Target; public string Method; public double Time; public float Repeat; }

		public static Action<string, LogType> LogSink = (m, t) => Console.Out.WriteLine(t == LogType.Log ? m : t + ": " + m);

		public static void Reset()
		{
			// As when the app quits: each live script's OnDestroy runs, so static events keep no old subscribers.
			foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (mb.m_Awoken && !mb.m_Destroyed) Messages.Magic(mb, "OnDestroy");
			foreach (GameObject g in s_Objects) { g.m_Destroyed = true; foreach (Component c in g.m_Components) c.m_Destroyed = true; }
			s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear();
			s_PendingScene = null; s_PendingOps.Clear(); s_LoadedScene = ""; s_LoadedIndex = -1; s_InFrame = s_Building = false; Messages.s_Depth = 0;
			Time.Reset(); Random.seed = 0; Input.Reset(); Resources.s_Cache.Clear(); Placeholders.s_Filling.Clear();
			Application.s_LogCallback = null; AudioListener.pause = false; PlayerPrefs.Load();
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
			s_Scenes[name] = build;
		}
		public static void LoadScene(string name) { RequestLoad(name); }
		public static string LoadedScene { get { return s_LoadedScene; } }

		internal static AsyncOperation RequestLoad(string name)
		{
			AsyncOperation op = new AsyncOperation();
			if (name == null || !s_Scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return op;
			}
			s_PendingScene = name;
			s_PendingOps.Add(op);
			// Outside a frame the scene is built before this call returns; inside one it is built
			// after the frame, from Frame or DuringFrame. Unity never finishes a load during the
			// call.
			if (!s_InFrame) ProcessPendingScene();
			return op;
		}

		// Input that Unity sends inside a frame (NGUI's taps): a level it asks for is built after it returns.
		public static void DuringFrame(Action input)
		{
			bool inFrame = s_InFrame;
			s_InFrame = true;
			try { input(); }
			finally { s_InFrame = inFrame; }
			if (!inFrame) ProcessPendingScene();
		}

		static void ProcessPendingScene()
		{
			while (s_PendingScene != null)
			{
				string name = s_PendingScene;
				bool first = s_LoadedScene == "";
				s_PendingScene = null;
				List<AsyncOperation> ops = new List<AsyncOperation>(s_PendingOps);
				s_PendingOps.Clear();
				// As at the end of Unity's frame, what Destroy has queued goes before the next level is built.
				DestroyDue();
				foreach (GameObject root in Roots()) if (!root.m_Keep) DestroyNow(root);
				s_LoadedScene = name;
				s_LoadedIndex = s_SceneOrder.IndexOf(name);
				// A load asked for outside a frame is built at once: the builder's own objects are still the scene's.
				int depth = Messages.s_Depth;
				s_Building = true;
				Messages.s_Depth = 0;
				try { s_Scenes[name](); }
				catch (Exception e) { Debug.LogException(e); }
				finally { s_Building = false; Messages.s_Depth = depth; }
				// Every AsyncOperation asked for this scene is done as soon as its builder
				// returns, with no progress over frames as in Unity.
				foreach (AsyncOperation op in ops) op.m_Done = true;
				foreach (GameObject root in Roots())
					if (root.m_Keep && !first)
						foreach (GameObject g in Subtree(root))
							Messages.SendTo(g, "OnLevelWasLoaded", s_LoadedIndex);
			}
		}

		static void DestroyDue()
		{
			for (int pass = 0; pass < 8; pass++)
			{
				List<KeyValuePair<Object, double>> due = s_DestroyQueue.FindAll(e => e.Value <= Time.s_Time + 1e-6);
				if (due.Count == 0) break;
				s_DestroyQueue.RemoveAll(e => e.Value <= Time.s_Time + 1e-6);
				foreach (KeyValuePair<Object, double> e in due) DestroyNow(e.Key);
			}
		}

		public static void Frame()
		{
			s_InFrame = true;
			try
			{
				s_Behaviours.RemoveAll(b => b.m_Destroyed);
				s_Objects.RemoveAll(g => g.m_Destroyed);
				Time.Step();
				Input.BeginFrame();
				for (int pass = 0; pass < 8; pass++)
				{
					List<MonoBehaviour> todo = s_Behaviours.FindAll(b => b.m_OnEnabled && !b.m_Started && !b.m_Destroyed);
					if (todo.Count == 0) break;
					foreach (MonoBehaviour b in todo)
						if (b.m_OnEnabled && !b.m_Started && !b.m_Destroyed) { b.m_Started = true; Messages.Magic(b, "Start"); }
				}
				// FixedUpdate runs once per frame whenever timeScale is above zero, unlike Unity,
				// which runs it zero or more times per frame on a fixed timestep.
				if (Time.timeScale > 0f) Each("FixedUpdate");
				Each("Update");
				RunInvokes();
				StepCoroutines(false);
				Each("LateUpdate");
				StepCoroutines(true);
				DestroyDue();
				PlayerPrefs.Flush();
			}
			finally { s_InFrame = false; }
			ProcessPendingScene();
		}

		public static void RunSeconds(float seconds)
		{
			double end = Time.s_Time + seconds - 1e-6;
			int guard = 0;
			do { Frame(); } while (Time.s_Time < end && (Time.timeScale > 0f || (guard += 1) < seconds * 30f));
		}

		static void Each(string method)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Started && b.m_OnEnabled && !b.m_Destroyed) Messages.Magic(b, method);
		}

		// ---- input and physics from the host ----
		public static void PressKey(KeyCode key) { Input.s_PendingKeys.Add(key); }
		public static void Touch(float x, float y) { Input.s_PendingTaps.Add(new Vector2(x, y)); }
		/// <summary>
		/// No physics is simulated: a trigger happens only when the host calls this, and other gets
		/// a BoxCollider first if it holds no Collider.
		/// </summary>
		public static void Trigger(GameObject target, GameObject other)
		{
			Collider c = (Collider)other.Own(typeof(Collider)) ?? other.AddComponent<BoxCollider>();
			Messages.SendTo(target, "OnTriggerEnter", c);
		}

		// ---- scene queries ----
		public static IEnumerable<GameObject> Objects
		{
			get
			{
				List<GameObject> r = new List<GameObject>();
				foreach (GameObject root in Roots()) r.AddRange(Subtree(root));
				return r;
			}
		}
		internal static List<GameObject> Roots()
		{
			return s_Objects.FindAll(g => !g.m_Destroyed && !g.m_IsPrefab && g.m_Transform.m_Parent == null);
		}
		internal static List<GameObject> Subtree(GameObject go)
		{
			List<GameObject> r = new List<GameObject>();
			AddSubtree(go, r);
			return r;
		}
		static void AddSubtree(GameObject go, List<GameObject> r)
		{
			if (go.m_Destroyed) return;
			r.Add(go);
			foreach (Transform c in go.m_Transform.m_Children.ToArray()) AddSubtree(c.m_GameObject, r);
		}

		public static GameObject FindActive(string nameOrPath)
		{
			if (string.IsNullOrEmpty(nameOrPath)) return null;
			// "NAME[n]": the n-th (from 0) active match, for rows of one name.
			int nth = 0, open = nameOrPath.LastIndexOf('[');
			if (nameOrPath.EndsWith("]") && open > 0 && int.TryParse(nameOrPath.Substring(open + 1, nameOrPath.Length - open - 2), out nth))
				nameOrPath = nameOrPath.Substring(0, open);
			bool rooted = nameOrPath.StartsWith("/");
			string[] parts = nameOrPath.Trim('/').Split('/');
			foreach (GameObject g in Objects)
			{
				if (!g.activeInHierarchy || g.name != parts[0] || (rooted && g.m_Transform.m_Parent != null)) continue;
				GameObject r = parts.Length == 1 ? g : FindPath(g, parts, 1);
				if (r != null && nth-- == 0) return r;
			}
			return null;
		}
		static GameObject FindPath(GameObject g, string[] parts, int i)
		{
			if (i == parts.Length) return g;
			foreach (Transform c in g.m_Transform.m_Children)
				if (c.name == parts[i] && c.m_GameObject.activeInHierarchy)
				{
					GameObject r = FindPath(c.m_GameObject, parts, i + 1);
					if (r != null) return r;
				}
			return null;
		}

		internal static bool ActiveChain(GameObject g)
		{
			for (Transform t = g.m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
			return !g.m_Destroyed;
		}
		internal static void Collect(GameObject g, List<Component> into, bool includeInactive)
		{
			if (g.m_Destroyed || (!includeInactive && !g.m_ActiveSelf)) return;
			if (!includeInactive && !ActiveChain(g)) return;
			into.AddRange(g.m_Components);
			foreach (Transform c in g.m_Transform.m_Children) Collect(c.m_GameObject, into, includeInactive);
		}
		internal static Component FindInChildren(GameObject g, Type type)
		{
			List<Component> all = new List<Component>();
			Collect(g, all, false);
			foreach (Component c in all) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		// ---- components and lifecycle ----
		internal static Component AddComponent(GameObject go, Type type, int depth)
		{
			if (type == typeof(Transform)) return go.m_Transform;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: '" + type + "' is not a concrete component type.");
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.Own(rc.m_Type0) == null) { Type ct = Placeholders.Concrete(rc.m_Type0); if (ct != null) AddComponent(go, ct, depth); }
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				s_Behaviours.Add(mb);
				List<GameObject> filled = new List<GameObject>();
				Placeholders.Fill(mb, depth, filled);
				if (go.activeInHierarchy && !mb.m_Destroyed) Activate(mb);
				// the placeholders wake after the script that holds them, as a scene's objects would be there already
				foreach (GameObject g in filled) if (!g.m_Destroyed) g.SetActive(true);
			}
			return c;
		}

		internal static Component AddBlank(GameObject go, Type type)
		{
			Type ct = Placeholders.Concrete(type);
			return ct == null ? null : AddComponent(go, ct, 1);
		}
		internal static GameObject PlaceholderChild(GameObject parent, string name)
		{
			GameObject g = new GameObject(name);
			g.m_Placeholder = true;
			g.m_Transform.SetParent(parent.m_Transform, false);
			return g;
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.m_Awoken) { mb.m_Awoken = true; Messages.Magic(mb, "Awake"); }
			if (mb.m_Enabled && !mb.m_OnEnabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_OnEnabled = true;
				Messages.Magic(mb, "OnEnable");
			}
		}
		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Messages.Magic(mb, "OnDisable"); }
			StopCoroutines(mb, c => true);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now) return;
			Walk(go, now, true);
		}
		static void Walk(GameObject g, bool now, bool top)
		{
			if ((!top && !g.m_ActiveSelf) || g.m_Destroyed) return;
			foreach (Component c in g.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed || g.activeInHierarchy != now) continue;
				if (now) Activate(mb); else Deactivate(mb);
			}
			foreach (Transform t in g.m_Transform.m_Children.ToArray()) Walk(t.m_GameObject, now, false);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled) Activate(mb);
			else if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Messages.Magic(mb, "OnDisable"); }
		}

		internal static void QueueDestroy(Object obj, float t) { s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t)); }

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				List<GameObject> sub = Subtree(go);
				if (go.activeInHierarchy)
					foreach (GameObject g in sub)
						foreach (Component c in g.m_Components.ToArray())
						{
							MonoBehaviour mb = c as MonoBehaviour;
							if (mb != null && mb.m_OnEnabled) { mb.m_OnEnabled = false; Messages.Magic(mb, "OnDisable"); }
						}
				foreach (GameObject g in sub)
					foreach (Component c in g.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.m_Awoken && !mb.m_Destroyed) Messages.Magic(mb, "OnDestroy");
					}
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				foreach (GameObject g in sub)
				{
					g.m_Destroyed = true;
					foreach (Component c in g.m_Components) Kill(c);
				}
				return;
			}
			Component comp = o as Component;
			if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null && mb.m_OnEnabled) { mb.m_OnEnabled = false; Messages.Magic(mb, "OnDisable"); }
				if (mb != null && mb.m_Awoken) Messages.Magic(mb, "OnDestroy");
				comp.m_GameObject.m_Components.Remove(comp);
				Kill(comp);
				return;
			}
			// Other Objects, such as assets, are only flagged as destroyed here; Unity also frees
			// them.
			o.m_Destroyed = true;
		}
		static void Kill(Component c)
		{
			c.m_Destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			mb.m_OnEnabled = false;
			StopCoroutines(mb, x => true);
			s_Invokes.RemoveAll(i => i.Target == mb);
		}

		// ---- invokes ----
		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { Target = mb, Method = method, Time = Time.s_Time + time, Repeat = repeat });
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.Time > Time.s_Time + 1e-6 || !s_Invokes.Contains(e)) continue;
				if (e.Repeat > 0f) e.Time += e.Repeat; else s_Invokes.Remove(e);
				if (e.Target.m_Destroyed) { s_Invokes.Remove(e); continue; }
				bool found;
				Messages.Call(e.Target, e.Method, null, false, out found);
				if (!found) Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!mb.m_GameObject.activeInHierarchy || mb.m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = mb, m_Name = name };
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_Coroutines) if (c.m_Owner == mb && which(c)) c.m_Done = true;
		}
		static void Step(Coroutine c)
		{
			c.m_SteppedFrame = Time.frameCount;
			c.m_Wait = null;
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				Messages.s_Depth++;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
				finally { Messages.s_Depth--; }
				if (c.m_Done) return;
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) c.m_Done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { c.m_Stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) c.m_WaitUntil = (float)(Time.s_Time + ((WaitForSeconds)y).m_Seconds);
				c.m_Wait = y;
				return;
			}
		}
		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || c.m_SteppedFrame == Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.s_Time + 1e-6 >= c.m_WaitUntil;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			return true;
		}
		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed) { c.m_Done = true; continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void Log(string message, LogType type)
		{
			Action<string, LogType> sink = LogSink;
			if (sink != null) sink(message, type);
			Application.LogCallback cb = Application.s_LogCallback;
			if (cb != null)
			{
				// Errors and exceptions get the .NET stack of this logging code and other types an
				// empty string, not the calling script's stack trace that Unity passes.
				try { cb(message, type == LogType.Exception || type == LogType.Error ? Environment.StackTrace : "", type); }
				catch (Exception e) { if (sink != null) sink("log callback failed: " + e.Message, LogType.Error); }
			}
		}
	}
}
