/*
 * Builds JSON text piece by piece in a StringBuilder: the caller opens and closes objects and
 * arrays and writes property names and values in order, as json.ToJson does. Each value write
 * first calls Separate, which uses a stack of first-member flags to decide where commas go.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace simple_json {
	/// <summary>
	/// Writes compact JSON text; commas between members and items are put in by the writer.
	/// </summary>
	public class JsonWriter {
		readonly StringBuilder output = new StringBuilder();
		// One entry per open object or array: true until its first member is written.
		readonly Stack<bool> first = new Stack<bool>();
		bool after_property_name;

		void Separate() {
			// The value right after a property name takes no comma, since the name already counted
			// as the member.
			if (after_property_name) { after_property_name = false; return; }
			if (first.Count > 0) {
				// A member after the first gets a comma; in {"a":1,"b":2}, the name b finds false
				// on top of the stack and writes ','.
				if (!first.Pop()) { output.Append(','); }
				first.Push(false);
			}
		}

		public void WriteObjectStart() { Separate(); output.Append('{'); first.Push(true); }
		public void WriteObjectEnd() { first.Pop(); output.Append('}'); }
		public void WriteArrayStart() { Separate(); output.Append('['); first.Push(true); }
		public void WriteArrayEnd() { first.Pop(); output.Append(']'); }

		public void WritePropertyName(string name) {
			Write(name);
			output.Append(':');
			after_property_name = true;
		}

		public void Write(string s) {
			if (s == null) { WriteNull(); return; }
			Separate();
			output.Append('"');
			foreach (char c in s) {
				switch (c) {
				case '"': output.Append("\\\""); break;
				case '\\': output.Append("\\\\"); break;
				case '\n': output.Append("\\n"); break;
				case '\r': output.Append("\\r"); break;
				case '\t': output.Append("\\t"); break;
				case '\b': output.Append("\\b"); break;
				case '\f': output.Append("\\f"); break;
				default:
					if (c < 0x20) { output.Append("\\u").Append(((int)c).ToString("x4")); }
					else { output.Append(c); }
					break;
				}
			}
			output.Append('"');
		}

		public void Write(long n) { Separate(); output.Append(n.ToString(CultureInfo.InvariantCulture)); }
		public void Write(double n) { Separate(); output.Append(n.ToString("R", CultureInfo.InvariantCulture)); }
		public void Write(bool b) { Separate(); output.Append(b ? "true" : "false"); }
		public void WriteNull() { Separate(); output.Append("null"); }

		public override string ToString() { return output.ToString(); }
	}
}
