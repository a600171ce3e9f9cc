// Stand-in helper for the MiniJSON and SimpleJson stand-ins: reads and writes JSON through System.Text.Json into plain
// dictionaries, lists, strings, bools, long and double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

/// <summary>
/// Turns JSON text into nested containers made by the caller's factories, with strings, bools,
/// null, and numbers as long where they fit Int64 or double otherwise. Writing walks a value the
/// other way: dictionaries and key-value sequences become objects, other sequences become arrays,
/// and anything else goes to System.Text.Json's serializer with fields included.
/// </summary>
internal static class PluginJson
{
	public static object Parse(string json, Func<IDictionary<string, object>> newObject, Func<IList<object>> newArray)
	{
		using (JsonDocument document = JsonDocument.Parse(json))
			return Convert(document.RootElement, newObject, newArray);
	}

	static object Convert(JsonElement element, Func<IDictionary<string, object>> newObject, Func<IList<object>> newArray)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				IDictionary<string, object> obj = newObject();
				foreach (JsonProperty property in element.EnumerateObject())
					obj[property.Name] = Convert(property.Value, newObject, newArray);
				return obj;
			case JsonValueKind.Array:
				IList<object> array = newArray();
				foreach (JsonElement item in element.EnumerateArray())
					array.Add(Convert(item, newObject, newArray));
				return array;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long whole;
				if (element.TryGetInt64(out whole))
					return whole;
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	public static string Write(object value)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				Write(writer, value);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	static void Write(Utf8JsonWriter writer, object value)
	{
		if (value == null) { writer.WriteNullValue(); return; }
		if (value is string) { writer.WriteStringValue((string)value); return; }
		if (value is bool) { writer.WriteBooleanValue((bool)value); return; }
		if (value is char || value is Enum) { writer.WriteStringValue(value.ToString()); return; }
		if (value is float) { writer.WriteNumberValue((float)value); return; }
		if (value is double) { writer.WriteNumberValue((double)value); return; }
		if (value is decimal) { writer.WriteNumberValue((decimal)value); return; }
		if (value is ulong) { writer.WriteNumberValue((ulong)value); return; }
		if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
		{
			writer.WriteNumberValue(System.Convert.ToInt64(value));
			return;
		}
		IDictionary dictionary = value as IDictionary;
		if (dictionary != null)
		{
			writer.WriteStartObject();
			foreach (DictionaryEntry entry in dictionary)
			{
				writer.WritePropertyName(entry.Key.ToString());
				Write(writer, entry.Value);
			}
			writer.WriteEndObject();
			return;
		}
		IEnumerable<KeyValuePair<string, object>> pairs = value as IEnumerable<KeyValuePair<string, object>>;
		if (pairs != null)
		{
			writer.WriteStartObject();
			foreach (KeyValuePair<string, object> pair in pairs)
			{
				writer.WritePropertyName(pair.Key);
				Write(writer, pair.Value);
			}
			writer.WriteEndObject();
			return;
		}
		IEnumerable list = value as IEnumerable;
		if (list != null)
		{
			writer.WriteStartArray();
			foreach (object item in list)
				Write(writer, item);
			writer.WriteEndArray();
			return;
		}
		JsonSerializer.Serialize(writer, value, value.GetType(), new JsonSerializerOptions { IncludeFields = true });
	}
}
