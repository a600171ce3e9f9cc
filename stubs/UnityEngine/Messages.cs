// Stands in for the Unity engine: calls scripts' "magic" methods and messages by name through reflection, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Headless
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		internal static int s_Depth;   // > 0 while script code runs
		static Dictionary<Type, Dictionary<string, List<MethodInfo>>> s_Cache = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

		static List<MethodInfo> Methods(Type type, string name)
		{
			Dictionary<string, List<MethodInfo>> byName;
			if (!s_Cache.TryGetValue(type, out byName)) s_Cache[type] = byName = new Dictionary<string, List<MethodInfo>>();
			List<MethodInfo> list;
			if (byName.TryGetValue(name, out list)) return list;
			list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
						&& !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			return byName[name] = list;
		}

		static MethodInfo Find(Type type, string name, object arg, out object[] args)
		{
			List<MethodInfo> list = Methods(type, name);
			args = null;
			if (arg != null)
				foreach (MethodInfo m in list)
				{
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 1 && p[0].ParameterType.IsInstanceOfType(arg)) { args = new object[] { arg }; return m; }
				}
			foreach (MethodInfo m in list) if (m.GetParameters().Length == 0) { args = new object[0]; return m; }
			if (arg == null)
				foreach (MethodInfo m in list)
				{
					Type pt = m.GetParameters()[0].ParameterType;
					args = new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
					return m;
				}
			return null;
		}

		internal static object Call(MonoBehaviour mb, string name, object arg, bool hasArg, out bool found)
		{
			object[] args;
			MethodInfo m = Find(mb.GetType(), name, arg, out args);
			found = m != null;
			if (m == null) return null;
			s_Depth++;
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			finally { s_Depth--; }
			return null;
		}
		internal static object Call(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			bool found;
			return Call(mb, name, arg, hasArg, out found);
		}

		// A lifecycle method: a coroutine when it returns IEnumerator (IEnumerator Start()).
		internal static void Magic(MonoBehaviour mb, string name) { Magic(mb, name, null); }
		internal static bool Magic(MonoBehaviour mb, string name, object arg)
		{
			bool found;
			IEnumerator e = Call(mb, name, arg, arg != null, out found) as IEnumerator;
			if (e != null && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Engine.StartCoroutine(mb, e, name);
			return found;
		}

		// SendMessage to every script of an active object; true when some script has the method.
		internal static bool SendTo(GameObject go, string name, object arg)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed) any |= Magic(mb, name, arg);
			}
			return any;
		}
	}
}
