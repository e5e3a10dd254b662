/*
 * Turns JSON text into a json tree by recursive descent over the tokens the Lexer gives. loads
 * reads one value and requires the text to end after it. ReadValue handles objects and arrays by
 * calling itself for each member or item.
 */
using System.Globalization;

namespace simple_json {
	/// <summary>
	/// Parses JSON text into json values.
	/// </summary>
	public static class JsonMapper {
		public static json loads(string text) {
			var lexer = new Lexer(text);
			lexer.NextToken();
			json value = ReadValue(lexer);
			if (lexer.Token != (int)ParserToken.End) { throw new JsonException("text after the JSON value"); }
			return value;
		}

		// Reads the value starting at the current token and leaves the lexer on the token after it.
		static json ReadValue(Lexer lexer) {
			json value;
			switch (lexer.Token) {
			case '{':
				value = new json(JsonType.Dictionary);
				lexer.NextToken();
				// An empty object ends at once; the NextToken after the switch moves past its
				// closing brace.
				if (lexer.Token == '}') { break; }
				while (true) {
					Expect(lexer, (int)ParserToken.CharSeq, "a property name");
					string name = lexer.StringValue;
					lexer.NextToken();
					Expect(lexer, ':', "':'");
					lexer.NextToken();
					// A repeated key keeps the last value.
					value.Dictionary()[name] = ReadValue(lexer);
					// Without a comma the loop ends and the closer must follow. A trailing comma
					// is refused, because the next token is then a closer where a name or a value
					// is expected.
					if (lexer.Token != ',') { break; }
					lexer.NextToken();
				}
				Expect(lexer, '}', "'}'");
				break;
			case '[':
				value = new json(JsonType.Array);
				lexer.NextToken();
				if (lexer.Token == ']') { break; }
				while (true) {
					value.List().Add(ReadValue(lexer));
					if (lexer.Token != ',') { break; }
					lexer.NextToken();
				}
				Expect(lexer, ']', "']'");
				break;
			case (int)ParserToken.CharSeq: value = new json(JsonType.String, lexer.StringValue); break;
			case (int)ParserToken.True: value = new json(JsonType.Boolean, true); break;
			case (int)ParserToken.False: value = new json(JsonType.Boolean, false); break;
			case (int)ParserToken.Null: value = new json(JsonType.None); break;
			case (int)ParserToken.Number: value = Number(lexer.StringValue); break;
			default: throw new JsonException("expected a value");
			}
			lexer.NextToken();
			return value;
		}

		static void Expect(Lexer lexer, int token, string what) {
			if (lexer.Token != token) { throw new JsonException("expected " + what); }
		}

		static json Number(string text) {
			long n;
			// Text without '.', 'e' or 'E' that fits a long becomes an integer, so 12 gives Int,
			// while 1e3, 2.5 or an integer past the long range give Double.
			if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 &&
				long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n)) {
				return json.Integer(n);
			}
			return new json(JsonType.Double, double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
		}
	}
}
