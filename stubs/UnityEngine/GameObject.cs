// Stands in for the Unity engine: GameObject (active state, tag, layer, components, Find).
using System;
using System.Collections.Generic;
using UnityEngine.Headless;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsPrefab;     // a template outside the scene (Resources.Load): runs no scripts
		internal bool m_Placeholder;  // stands for art/objects a scene would hold: answers lookups by adding
		internal bool m_Keep;         // DontDestroyOnLoad
		string m_Tag = "Untagged";

		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			m_IsPrefab = prefab;
			m_Placeholder = Engine.s_Building && Messages.s_Depth == 0;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.s_Objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any string is stored as the tag, and CompareTag just compares strings. Unity instead
		/// reports an error for a tag that is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public int layer { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				Transform t = m_Transform;
				for (; t.m_Parent != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
				return t.m_GameObject.m_ActiveSelf && !t.m_GameObject.m_IsPrefab;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			Engine.ActiveChanged(this, was);
		}
		public bool CompareTag(string t) { return m_Tag == t; }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return Engine.AddComponent(this, type, 0); }

		internal Component Own(Type type)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(Type type)
		{
			Component c = Own(type);
			// Unity returns null when no component of the type is found. Here a placeholder object
			// instead gets a blank component of that type added, unless the type is listed in
			// Engine.SceneScripts.
			if (c == null && m_Placeholder && !Engine.SceneScripts.Contains(type)) c = Engine.AddBlank(this, type);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return Filter(type, m_Components).ToArray(); }
		public T[] GetComponents<T>() { return Cast<T>(Filter(typeof(T), m_Components)); }

		public Component GetComponentInChildren(Type type)
		{
			Component c = Engine.FindInChildren(this, type);
			// A prefab's scripts may sit on a child (a trap reads its parent's animator): the blank goes on a new child.
			if (c == null && m_Placeholder && Placeholders.Concrete(type) != null) c = Engine.AddBlank(Engine.PlaceholderChild(this, type.Name), type);
			return c;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> all = new List<Component>();
			Engine.Collect(this, all, includeInactive);
			return Cast<T>(Filter(typeof(T), all));
		}

		static List<Component> Filter(Type t, List<Component> src)
		{
			List<Component> r = new List<Component>();
			foreach (Component c in src) if (!c.m_Destroyed && t.IsInstanceOfType(c)) r.Add(c);
			return r;
		}
		static T[] Cast<T>(List<Component> l) { T[] a = new T[l.Count]; for (int i = 0; i < a.Length; i++) a[i] = (T)(object)l[i]; return a; }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.SendTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (GameObject g in Engine.Subtree(this)) any |= Messages.SendTo(g, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) { return Engine.FindActive(name); }
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Unity's cube gets a cube mesh and a MeshRenderer. This stub gives it an empty Mesh
			// and the base Renderer type instead.
			GameObject g = new GameObject(type.ToString());
			g.AddComponent<MeshFilter>().mesh = new Mesh();
			g.AddComponent<Renderer>();
			g.AddComponent<BoxCollider>();
			return g;
		}
	}

	public enum PrimitiveType { Cube }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }
}
