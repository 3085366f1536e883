// Stand-in for JsonFx.Json: reader and writer on System.Text.Json, public fields included.
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		// Without a type: Dictionary<string, object>, List<object>, string, long or double, bool, null.
		public static object Deserialize(string value)
		{
			using (JsonDocument doc = JsonDocument.Parse(value, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				return Plain(doc.RootElement);
		}

		public static T Deserialize<T>(string value)
		{
			object plain = Deserialize(value);
			return plain is T ? (T)plain : JsonSerializer.Deserialize<T>(value, JsonWriter.Options);
		}

		static object Plain(JsonElement e)
		{
			long l;
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Plain).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out l) ? l : (object)e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}

	public class JsonWriter
	{
		internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string Serialize(object value)
		{
			return JsonSerializer.Serialize(value, value == null ? typeof(object) : value.GetType(), Options);
		}
	}
}
