// Stand-in for MiniJSON's Json (own code, written from the game's callers; parsing and writing are handed to System.Text.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		private static readonly JsonDocumentOptions ReadOptions = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
			MaxDepth = 256,
		};

		// Objects become Dictionary<string,object>, arrays List<object>, integers long, reals double.
		// Invalid JSON gives null.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json, ReadOptions))
				{
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		private static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					if (e.TryGetInt64(out long l)) return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { SkipValidation = true }))
				{
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static void Write(Utf8JsonWriter w, object value)
		{
			switch (value)
			{
				case null:
					w.WriteNullValue();
					break;
				case string s:
					w.WriteStringValue(s);
					break;
				case bool b:
					w.WriteBooleanValue(b);
					break;
				case char c:
					w.WriteStringValue(c.ToString());
					break;
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry entry in dict)
					{
						w.WritePropertyName(entry.Key.ToString());
						Write(w, entry.Value);
					}
					w.WriteEndObject();
					break;
				case IList list:
					w.WriteStartArray();
					foreach (object item in list) Write(w, item);
					w.WriteEndArray();
					break;
				case Enum en:
					w.WriteRawValue(Convert.ToInt64(en, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture), true);
					break;
				case float f:
					// Round-trippable text, as MiniJSON prints floats ("R", invariant culture).
					w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture), true);
					break;
				case double d:
					w.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture), true);
					break;
				case decimal m:
					w.WriteRawValue(Convert.ToDouble(m).ToString("R", CultureInfo.InvariantCulture), true);
					break;
				case ulong ul:
					w.WriteNumberValue(ul);
					break;
				case sbyte or byte or short or ushort or int or uint or long:
					w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
					break;
				default:
					w.WriteStringValue(value.ToString());
					break;
			}
		}
	}
}
