/*
 * Holds one JSON value as a tagged node: an object keeps a name-to-value dictionary, an array
 * keeps a list, and a scalar keeps a boxed value. JsonMapper builds these nodes and JsonFill reads
 * and creates them. ToJson walks the tree through a JsonWriter to produce text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

#pragma warning disable CS8981 // the callers name the type json
namespace simple_json {
	/// <summary>
	/// One parsed JSON value: an object (members in text order), an array, a string, a number, a
	/// boolean or null (JsonType.None).
	/// </summary>
	public class json {
		readonly JsonType type;
		readonly object scalar;
		readonly Dictionary<string, json> members;
		readonly List<json> items;

		internal json(JsonType type, object scalar = null) {
			this.type = type;
			this.scalar = scalar;
			if (type == JsonType.Dictionary) { members = new Dictionary<string, json>(); }
			if (type == JsonType.Array) { items = new List<json>(); }
		}

		internal static json Integer(long n) {
			// Int and Long both hold a boxed long, so 42 is Int and 3000000000 is Long, yet each
			// is read back with a long cast.
			return new json(n >= int.MinValue && n <= int.MaxValue ? JsonType.Int : JsonType.Long, n);
		}

		public JsonType GetJsonType() { return type; }
		internal object Scalar { get { return scalar; } }

		public Dictionary<string, json> Dictionary() {
			// Only objects and arrays have these collections, so asking an array or a scalar for
			// members throws with its JSON text.
			if (members == null) { throw new JsonException("not a JSON object: " + ToJson()); }
			return members;
		}

		public List<json> List() {
			if (items == null) { throw new JsonException("not a JSON array: " + ToJson()); }
			return items;
		}

		public static explicit operator string(json j) {
			// A null reference or JSON null gives null; any other non-string throws
			// InvalidCastException rather than JsonException.
			if (j == null || j.type == JsonType.None) { return null; }
			if (j.type != JsonType.String) { throw new InvalidCastException("not a JSON string: " + j.ToJson()); }
			return (string)j.scalar;
		}

		/// <summary>
		/// Form text: strings raw, numbers invariant, booleans true/false, null empty, the rest as JSON.
		/// </summary>
		internal string Text() {
			switch (type) {
			case JsonType.None: return string.Empty;
			case JsonType.String: return (string)scalar;
			case JsonType.Boolean: return (bool)scalar ? "true" : "false";
			case JsonType.Double: return ((double)scalar).ToString("R", CultureInfo.InvariantCulture);
			case JsonType.Int: case JsonType.Long: return ((long)scalar).ToString(CultureInfo.InvariantCulture);
			default: return ToJson();
			}
		}

		public Dictionary<string, string> PostData() {
			var data = new Dictionary<string, string>();
			foreach (var member in Dictionary()) {
				// Each member becomes form text through Text, so nested objects and arrays arrive
				// as their JSON.
				data[member.Key] = member.Value.Text();
			}
			return data;
		}

		public string ToJson() {
			var writer = new JsonWriter();
			ToJson(writer);
			return writer.ToString();
		}

		public void ToJson(JsonWriter writer) {
			switch (type) {
			case JsonType.None: writer.WriteNull(); break;
			case JsonType.String: writer.Write((string)scalar); break;
			case JsonType.Boolean: writer.Write((bool)scalar); break;
			case JsonType.Double: writer.Write((double)scalar); break;
			case JsonType.Int: case JsonType.Long: writer.Write((long)scalar); break;
			case JsonType.Array:
				writer.WriteArrayStart();
				foreach (json item in items) { item.ToJson(writer); }
				writer.WriteArrayEnd();
				break;
			case JsonType.Dictionary:
				writer.WriteObjectStart();
				// Each member is written as a name and then its value, and the writer adds the
				// commas.
				foreach (var member in members) {
					writer.WritePropertyName(member.Key);
					member.Value.ToJson(writer);
				}
				writer.WriteObjectEnd();
				break;
			}
		}

		public override string ToString() { return ToJson(); }
	}
}
