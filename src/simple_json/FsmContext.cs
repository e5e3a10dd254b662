/*
 * Groups a Lexer with state-machine fields; data only, no logic.
 */
using System;

namespace simple_json {
	internal class FsmContext {
		public    Boolean Return;
		public    int     NextState;
		public    Lexer   L;
		public    int     StateStack;
	}
}
