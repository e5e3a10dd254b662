/*
 * Asks the server whether a character level has been discovered, sending its level id and reading
 * back the first returned object in the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FlappyDiscovery : PMBindable {
	public bool discovered;
	/// <summary>
	/// -1 stays as the default until the server supplies a level id.
	/// </summary>
	public int character_level_id = -1;

	public static bool check( int character_level_id ) {
		var parameter_dict = new Dictionary<string,string>();
		parameter_dict["character_level_id"] = character_level_id.ToString();
		return Server<FlappyDiscovery>.get_instance().other_dict( "check", parameter_dict, after_new_character, true );
	}
	
	private static void after_new_character() {
		// FirstOrDefault yields null when the server returned no objects.
		var result = Server<FlappyDiscovery>.get_instance().objects().FirstOrDefault();
		if( result != null && result.discovered ) {
		}
	}
}
