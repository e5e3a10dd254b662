/*
 * Provides one shared stopwatch and a logger that prefixes each message with the stopwatch's
 * elapsed milliseconds and the caller's line number.
 */
using UnityEngine;
using System.Diagnostics;
using System.Reflection;

namespace Backbone
{
	public class Common
	{
		public static string debug_log = string.Empty;
		/// <summary>
		/// The stopwatch is created stopped, so every entry shows 0 until reset_performance_timer
		/// runs.
		/// </summary>
		public static Stopwatch stopwatch = new Stopwatch();
		public static void log(string comment = "")
		{
			StackFrame frame = new StackFrame (1, true);
			string method_name = frame.GetMethod ().ToString ();
			int line_number = frame.GetFileLineNumber ();
			
			string log_string = string.Empty
				+ stopwatch.ElapsedMilliseconds.ToString()
				+ " L" + line_number + " : " + comment;
			UnityEngine.Debug.Log (log_string);
		}

		public static void reset_performance_timer()
		{
			stopwatch.Reset ();
			stopwatch.Start ();
		}
	}
}
