/*
 * Sends tagged messages to the report endpoint; each one waits for login through
 * user_manager.post, and the reply is ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class reporter {
	public static void info(string message) {
		// For example, "boot" is sent as "boot (info)".
		report(message + " (info)");
	}

	public static void purchase(string message) {
		report(message + " (purchase)");
	}

	public static void error(string message) {
		report(message + " (error)");
	}

	static void report(string message) {

		var post_data = new Dictionary<string, string>();
		post_data["message"] = message;
	
		user_manager.get_instance().post("report/", post_data, done);
	}

	static void done(string result) {

	}
}
