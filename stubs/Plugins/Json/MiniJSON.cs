// Stand-in for MiniJSON (Json.Deserialize/Serialize): hands on to System.Text.Json; objects come back as
// Dictionary<string, object>, arrays as List<object>, numbers as long or double.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Null for null or malformed text, as MiniJSON gives.</summary>
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				return PluginJson.Parse(json, () => new Dictionary<string, object>(), () => new List<object>());
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			return PluginJson.Write(obj);
		}
	}
}
