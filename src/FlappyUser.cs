/*
 * Player scores; save writes them as JSON into user_manager's encrypted local file.
 */
using UnityEngine;
using simple_json;

public class FlappyUser : PMUser {
	public int best_score;
	public int latest_score;
	public int latest_tap_count;

	public void save() {
		user_manager.get_instance().save_to_file(to_json_string());
	}
}
