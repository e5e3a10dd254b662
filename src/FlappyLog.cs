/*
 * Sends a single string key to the server's "log" endpoint with no completion callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlappyLog : PMBindable {
	public static void log( string key ) {
		var parameter_dict = new Dictionary<string,string>();
		parameter_dict["key"] = key;
		
		Server<FlappyLog>.get_instance().other_dict( "log", parameter_dict, null, false );
	}
}
