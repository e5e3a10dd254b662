/*
 * Lazily creates one DataManager whose init loads the saved FlappyUser from the local file through
 * user_manager.
 */
using UnityEngine;

#pragma warning disable 0414
#pragma warning disable 0162
public class DataManager {
	public FlappyUser user;
	DataManager(){
		init_levels();
	}
	protected static DataManager instance = null;
	public void init() {
		init_user();
	}

	public void init_user() {
		try {
			user = user_manager.get_instance().load_from_file<FlappyUser>();
		}
		catch {
			user = null;
		}
		
		// A missing file and a caught load error both leave null here, which gives a fresh user.
		if (user == null) {
			user = new FlappyUser();
		}

		user.init();
	}

	public static DataManager get_instance(){
		if (instance==null) {
			instance =  new DataManager();
		}
		return instance;
	}

	public void init_levels(){
		
	}
}
