// Stand-in for SimpleJson (SimpleJson.SimpleJson, JsonObject, JsonArray): hands on to System.Text.Json; objects come back as
// JsonObject (an IDictionary<string, object>), arrays as JsonArray, numbers as long or double.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJson
{
	public class JsonArray : List<object>
	{
	}

	public class JsonObject : Dictionary<string, object>
	{
	}

	public static class SimpleJson
	{
		public static bool TryDeserializeObject(string json, out object obj)
		{
			try
			{
				obj = DeserializeObject(json);
				return true;
			}
			catch (JsonException)
			{
				obj = null;
				return false;
			}
		}

		/// <summary>Throws on malformed text.</summary>
		public static object DeserializeObject(string json)
		{
			return PluginJson.Parse(json, () => new JsonObject(), () => new JsonArray());
		}

		public static string SerializeObject(object json)
		{
			return PluginJson.Write(json);
		}
	}
}
