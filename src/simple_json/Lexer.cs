/*
 * Splits JSON text into tokens for JsonMapper and reports malformed text with a JsonException that
 * gives the character position. NextToken runs a small state machine. Start skips whitespace and
 * emits structural chars, or else switches to the string, number or word state. Each of those
 * states consumes chars into a shared buffer until Emit sets the token, stores its text and
 * returns the machine to Start.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace simple_json {
	/// <summary>
	/// Thrown for malformed JSON text and for values that do not fit the requested type.
	/// </summary>
	public class JsonException : Exception {
		public JsonException(string message) : base(message) {}
	}

	/// <summary>
	/// Reads JSON text one token at a time. A token is a structural char ({ } [ ] : ,) or a
	/// ParserToken (CharSeq for a string, Number, True, False, Null, End); the text of strings and
	/// numbers is in StringValue. Each state handles one char and picks the next state.
	/// </summary>
	internal class Lexer {
		delegate void StateHandler(FsmContext ctx);
		/// <summary>
		/// The order of the handlers must match the constants below, because NextState indexes this
		/// array.
		/// </summary>
		static readonly StateHandler[] handlers = { Start, InString, Escape, Number, Word };
		const int START = 0, STRING = 1, ESCAPE = 2, NUMBER = 3, WORD = 4;
		/// <summary>
		/// Number only gathers chars that can occur in a number, and this pattern then decides:
		/// -01, 1. and 1-2 are refused, while -0.5e+3 passes.
		/// </summary>
		static readonly Regex number_format = new Regex(@"^-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?$");

		readonly string text;
		int pos;
		readonly FsmContext context;
		readonly StringBuilder buffer = new StringBuilder();

		public int Token;
		public string StringValue;

		public Lexer(string text) {
			if (text == null) { throw new JsonException("no JSON text"); }
			this.text = text;
			context = new FsmContext { L = this, NextState = START };
		}

		public bool NextToken() {
			context.Return = false;
			// Handlers run until one of them calls Emit; whitespace and each char of a string or
			// number are handled in passes that do not return.
			while (!context.Return) {
				handlers[context.NextState](context);
			}
			// At the end of the text, each further call gives End again, because Peek stays at -1.
			return Token != (int)ParserToken.End;
		}

		int Peek() { return pos < text.Length ? text[pos] : -1; }

		JsonException Error(string what) {
			return new JsonException(what + " at " + pos);
		}

		void Emit(int token, string value = null) {
			Token = token;
			StringValue = value;
			context.Return = true;
			context.NextState = START;
		}

		static void Start(FsmContext ctx) {
			Lexer l = ctx.L;
			int c = l.Peek();
			if (c == -1) { l.Emit((int)ParserToken.End); return; }
			l.pos++;
			switch (c) {
			// Whitespace and a byte-order mark are skipped by staying in Start.
			case ' ': case '\t': case '\r': case '\n': case '\uFEFF':
				return;
			case '{': case '}': case '[': case ']': case ':': case ',':
				l.Emit(c); return;
			case '"':
				l.buffer.Clear();
				ctx.NextState = STRING; return;
			}
			if (c == '-' || (c >= '0' && c <= '9')) { ctx.NextState = NUMBER; }
			else if (c >= 'a' && c <= 'z') { ctx.NextState = WORD; }
			else { throw l.Error("unexpected '" + (char)c + "'"); }
			// The first char of a number or word has already been consumed, so it starts the
			// buffer; a string's opening quote is not kept.
			l.buffer.Clear().Append((char)c);
		}

		static void InString(FsmContext ctx) {
			Lexer l = ctx.L;
			int c = l.Peek();
			// A raw control char inside a string is refused with the same message as the end of
			// the text.
			if (c == -1 || c < 0x20) { throw l.Error("unterminated string"); }
			l.pos++;
			if (c == '"') { l.Emit((int)ParserToken.CharSeq, l.buffer.ToString()); }
			else if (c == '\\') { ctx.StateStack = STRING; ctx.NextState = ESCAPE; }
			else { l.buffer.Append((char)c); }
		}

		static void Escape(FsmContext ctx) {
			Lexer l = ctx.L;
			int c = l.Peek();
			l.pos++;
			switch (c) {
			case '"': case '\\': case '/': l.buffer.Append((char)c); break;
			case 'b': l.buffer.Append('\b'); break;
			case 'f': l.buffer.Append('\f'); break;
			case 'n': l.buffer.Append('\n'); break;
			case 'r': l.buffer.Append('\r'); break;
			case 't': l.buffer.Append('\t'); break;
			case 'u':
				int code;
				if (l.pos + 4 > l.text.Length || !int.TryParse(l.text.Substring(l.pos, 4), NumberStyles.AllowHexSpecifier,
					CultureInfo.InvariantCulture, out code)) { throw l.Error("bad \\u escape"); }
				l.buffer.Append((char)code);
				l.pos += 4;
				break;
			default: throw l.Error("bad escape");
			}
			ctx.NextState = ctx.StateStack;
		}

		static void Number(FsmContext ctx) {
			Lexer l = ctx.L;
			int c = l.Peek();
			if ((c >= '0' && c <= '9') || c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-') {
				l.buffer.Append((char)c);
				l.pos++;
				return;
			}
			string s = l.buffer.ToString();
			if (!number_format.IsMatch(s)) { throw l.Error("bad number " + s); }
			l.Emit((int)ParserToken.Number, s);
		}

		static void Word(FsmContext ctx) {
			Lexer l = ctx.L;
			int c = l.Peek();
			if (c >= 'a' && c <= 'z') { l.buffer.Append((char)c); l.pos++; return; }
			switch (l.buffer.ToString()) {
			case "true": l.Emit((int)ParserToken.True); break;
			case "false": l.Emit((int)ParserToken.False); break;
			case "null": l.Emit((int)ParserToken.Null); break;
			default: throw l.Error("unknown word " + l.buffer);
			}
		}
	}
}
