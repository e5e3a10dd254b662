/*
 * Sends a finished run's character and stage level ids, score and tap count to the server as
 * strings, without a callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlappyResult : FlappyBase {
	public int character_level_id;
	public int stage_level_id;
	public int score;
	public int tap_count;
	
	public static void submit( FlappyStage stage ) {
		var parameters = new Dictionary<string,string>();
		// 0 to 3 from the character's seed tier, as computed in get_level_id.
		parameters["character_level_id"] = stage.character.get_level_id().ToString();
		parameters["stage_level_id"] = stage.get_level_id().ToString();
		parameters["score"] = stage.score.ToString();
		parameters["tap_count"] = stage.tap_count.ToString();
		
		Server<FlappyResult>.get_instance().other_dict( "submit", parameters, null, false );
	}
}
