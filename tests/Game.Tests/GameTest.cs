using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Headless;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: each test starts as a new launch of the program would - the game's static state
// as it was at the first launch, the engine afresh, a new and empty data folder - with the start
// program's scene table.
public abstract class GameTest
{
	protected readonly string DataDir;

	static Dictionary<FieldInfo, object> s_FirstStatics;
	static readonly MethodInfo s_Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

	protected GameTest()
	{
		ResetStatics();
		DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Engine.Reset();
		Scenes.Register();
	}

	// The first test keeps a copy of every static field of the game and its plugins; later tests put
	// those values back (a fresh copy of each object), as a new launch would have them.
	static void ResetStatics()
	{
		bool first = s_FirstStatics == null;
		if (first)
			s_FirstStatics = new Dictionary<FieldInfo, object>();
		foreach (Type type in typeof(MapNames).Assembly.GetTypes())
		{
			if (type.ContainsGenericParameters)
				continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsLiteral)
					continue;
				if (first)
					s_FirstStatics[field] = Copy(field.GetValue(null));
				else if (!field.IsInitOnly)
					field.SetValue(null, Copy(s_FirstStatics[field]));
				else if (field.GetValue(null) is IList && !(field.GetValue(null) is Array))
				{
					IList list = (IList)field.GetValue(null);
					list.Clear();
					foreach (object item in (IList)s_FirstStatics[field])
						list.Add(item);
				}
				else if (field.GetValue(null) is IDictionary)
				{
					IDictionary dictionary = (IDictionary)field.GetValue(null);
					dictionary.Clear();
					foreach (DictionaryEntry entry in (IDictionary)s_FirstStatics[field])
						dictionary.Add(entry.Key, entry.Value);
				}
				else if (field.GetValue(null) != null && Copy(field.GetValue(null)) != field.GetValue(null))
				{
					// A kept instance (a singleton): its fields go back to the first launch's.
					for (Type t = field.FieldType; t != null; t = t.BaseType)
						foreach (FieldInfo member in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							member.SetValue(field.GetValue(null), Copy(member.GetValue(s_FirstStatics[field])));
				}
			}
		}
	}

	static object Copy(object value)
	{
		if (value == null || value is string || value.GetType().IsValueType || value is Delegate || value is UnityEngine.Object || value is Type)
			return value;
		if (value is Array)
			return ((Array)value).Clone();
		if (value is IList || value is IDictionary)
		{
			// A new collection of the same items: a shallow clone would share the old one's storage.
			object copy = Activator.CreateInstance(value.GetType());
			if (value is IList)
				foreach (object item in (IList)value)
					((IList)copy).Add(item);
			else
				foreach (DictionaryEntry entry in (IDictionary)value)
					((IDictionary)copy).Add(entry.Key, entry.Value);
			return copy;
		}
		return s_Clone.Invoke(value, null);
	}

	// Starts the program as the start program does: SplashScene, then the main menu.
	protected static string Boot()
	{
		Engine.LoadScene("SplashScene");
		return Run("wait 12");
	}

	// Boots and registers a new player through the main menu's registration popup.
	protected static string BootAndRegister(string username)
	{
		return Boot() + Run("tap m_ReturningPlayerButton", "type m_UsernameInput " + username, "tap m_UsernameOkButton", "wait 2");
	}

	// Runs start-program commands and returns what they printed.
	protected static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string command in commands)
			Commands.Execute(command, output);
		return output.ToString();
	}
}
