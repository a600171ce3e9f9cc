// Stands in for the Unity engine: blank placeholders for the objects and art a scene file would hold, and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Headless
{
	internal static class Placeholders
	{
		internal static List<Type> s_Filling = new List<Type>();
		static Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}
		internal static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> r;
			if (s_Fields.TryGetValue(type, out r)) return r;
			r = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngine(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) r.Add(f);
			return s_Fields[type] = r;
		}

		internal static bool IsEngine(Type t) { return t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine.")) && t.Assembly == typeof(Object).Assembly; }

		// The concrete component a placeholder gets for a wanted type (null: none can be made).
		internal static Type Concrete(Type t)
		{
			if (t == typeof(Collider)) return typeof(BoxCollider);
			if (t == typeof(Component)) return typeof(Transform);
			if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) return null;
			return t;
		}

		// A runner (a script that needs a CharacterController) is spawned from a prefab during play, never held
		// by a scene: a field of that type stays null.
		static bool Runner(Type t)
		{
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 == typeof(CharacterController)) return true;
			return false;
		}

		internal static void Fill(MonoBehaviour mb, int depth, List<GameObject> made)
		{
			Type type = mb.GetType();
			if (depth > 3 || s_Filling.Contains(type)) return;
			s_Filling.Add(type);
			try
			{
				foreach (FieldInfo f in Fields(type))
				{
					Type ft = f.FieldType;
					if (!typeof(Object).IsAssignableFrom(ft))
					{
						// Unity's serializer never leaves these null: "", empty arrays and lists, new serializable objects.
						if (f.GetValue(mb) == null && Cloner.Serializable(ft) && !ft.IsValueType)
							try { f.SetValue(mb, ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft, true)); }
							catch (MissingMethodException) { }
						continue;
					}
					Object cur = f.GetValue(mb) as Object;
					if (cur != null) continue;
					Object v = null;
					if (ft == typeof(GameObject)) v = Child(mb, f.Name, made);
					else if (typeof(Component).IsAssignableFrom(ft))
					{
						Type ct = Concrete(ft);
						if (ct == null || s_Filling.Contains(ct) || Runner(ct)) continue;
						GameObject g = Child(mb, f.Name, made);
						v = ct == typeof(Transform) ? (Object)g.m_Transform : Engine.AddComponent(g, ct, depth + 1);
					}
					else v = Asset(ft, f.Name);
					if (v != null && !mb.m_Destroyed) f.SetValue(mb, v);
				}
			}
			finally { s_Filling.RemoveAt(s_Filling.LastIndexOf(type)); }
		}
		static GameObject Child(MonoBehaviour mb, string name, List<GameObject> made)
		{
			GameObject g = Engine.PlaceholderChild(mb.m_GameObject, name);
			g.m_ActiveSelf = false;
			made.Add(g);
			return g;
		}

		internal static Object Asset(Type t, string name)
		{
			if (t.IsAbstract || t.ContainsGenericParameters || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) return null;
			if (t == typeof(Object)) t = typeof(TextAsset);
			Object o;
			try { o = (Object)Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return null; }
			o.name = name;
			return o;
		}
	}

	internal static class Cloner
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
			if (src == null)
			{
				// A non-GameObject asset is copied by MemberwiseClone, a shallow copy. Its
				// reference fields, such as a Material's property dictionary, stay shared with the
				// original. Unity's Instantiate gives an independent copy.
				Object a = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				a.m_Id = new Object().m_Id;
				a.name = original.name + "(Clone)";
				return a;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> srcComps = new List<Component>();
			GameObject root = Copy(src, null, map, srcComps);
			root.name = src.name + "(Clone)";
			root.m_Transform.localPosition = pos ?? src.m_Transform.position;
			root.m_Transform.localRotation = rot ?? src.m_Transform.rotation;
			foreach (Component c in srcComps) CopyFields(c, (Component)map[c], map);
			root.m_IsPrefab = false;
			Engine.ActiveChanged(root, false);
			return (Object)map[original];
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> comps)
		{
			GameObject g = new GameObject(src.name, parent == null);
			map[src] = g;
			map[src.m_Transform] = g.m_Transform;
			g.m_ActiveSelf = src.m_ActiveSelf;
			g.tag = src.tag;
			g.layer = src.layer;
			g.m_Placeholder = src.m_Placeholder;
			Transform t = g.m_Transform;
			t.localPosition = src.m_Transform.localPosition;
			t.localRotation = src.m_Transform.localRotation;
			t.localScale = src.m_Transform.localScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = g;
				g.m_Components.Add(n);
				map[c] = n;
				comps.Add(c);
				if (n is Behaviour) ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
				if (n is MonoBehaviour) Engine.s_Behaviours.Add((MonoBehaviour)n);
			}
			foreach (Transform ch in src.m_Transform.m_Children) if (!ch.m_Destroyed) Copy(ch.m_GameObject, t, map, comps);
			return g;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engine = Placeholders.IsEngine(t);
				foreach (FieldInfo f in t.GetFields(All))
				{
					if (f.IsStatic || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && !(Placeholders.Serialized(f) && Serializable(f.FieldType))) continue;
					if (f.IsInitOnly && !engine) continue;
					f.SetValue(dst, Value(f.GetValue(src), map, engine, 0));
				}
			}
		}

		internal static bool Serializable(Type t)
		{
			// Every value type passes this check. Unity's serializer takes a custom struct only
			// when it carries [Serializable].
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			// Nested arrays and lists also pass, because only the element type is tested,
			// recursively. Unity does not serialize a list or array whose elements are themselves
			// lists or arrays.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object Value(object v, Dictionary<object, object> map, bool shallow, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object m;
			if (v is Object) return map.TryGetValue(v, out m) ? m : v;
			if (shallow || depth > 7) return v;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)v, r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Value(a.GetValue(i), map, false, depth + 1), i);
				return r;
			}
			if (v is IList && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)v) l.Add(Value(o, map, false, depth + 1));
				return l;
			}
			if (!Serializable(t)) return v;
			// Nested serializable objects are made here without running a constructor. Their
			// non-serialized fields are taken straight from the source. Unity's Instantiate builds
			// such objects anew, so those fields get their initial values.
			object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(All))
					if (!f.IsStatic) f.SetValue(c, Placeholders.Serialized(f) && Serializable(f.FieldType) ? Value(f.GetValue(v), map, false, depth + 1) : f.GetValue(v));
			return c;
		}
	}
}
