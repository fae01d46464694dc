// Stand-in for MiniJSON (JSON text <-> Hashtable/ArrayList/string/double/bool/null), handing on to System.Text.Json.
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

public static class MiniJSON
{
	public static object jsonDecode(string json)
	{
		try {
			using(JsonDocument doc = JsonDocument.Parse(json))
				return Read(doc.RootElement);
		}
		catch(JsonException) {
			return null;
		}
	}

	public static string jsonEncode(object value)
	{
		using(MemoryStream stream = new MemoryStream()) {
			using(Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				Write(writer, value);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	static object Read(JsonElement e)
	{
		switch(e.ValueKind) {
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach(JsonProperty p in e.EnumerateObject())
					table[p.Name] = Read(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach(JsonElement item in e.EnumerateArray())
					list.Add(Read(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	static void Write(Utf8JsonWriter w, object value)
	{
		switch(value) {
			case null: w.WriteNullValue(); break;
			case string s: w.WriteStringValue(s); break;
			case bool b: w.WriteBooleanValue(b); break;
			case IDictionary dict:
				w.WriteStartObject();
				foreach(DictionaryEntry entry in dict) {
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
				break;
			case IEnumerable items:
				w.WriteStartArray();
				foreach(object item in items)
					Write(w, item);
				w.WriteEndArray();
				break;
			case char c: w.WriteStringValue(c.ToString()); break;
			default: w.WriteNumberValue(System.Convert.ToDouble(value)); break;
		}
	}
}
