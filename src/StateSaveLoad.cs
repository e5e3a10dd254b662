/*
 * Idle state that saves and loads the player's data, marking communication around server calls and
 * copying a fetched save into the local file.
 */
using UnityEngine;
using Backbone;
using simple_json;

public class StateSaveLoad : StateIdle {
	public StateSaveLoad(string state_name) : base(state_name) {}

	public void save_to_file(string contents) {
		user_manager.get_instance().save_to_file(contents);
	}

	public virtual void save_to_server(string contents) {
		start_communicate();
		user_manager.get_instance().save_to_server(contents, after_user_save);
	}

	public virtual void after_user_save(string result){
		end_communicate ();
	}

	/// <summary>
	/// Empty here; after_user_load calls it after the server reply, so subclasses override it to
	/// read the file.
	/// </summary>
	public virtual void load_from_file() {

	}
	
	public void load_from_server() {

		// ロードの嘘待ち
		TimeManager.get_instance().add_event(3000, end_communicate);

		// end_communicate may therefore run twice, once from the timer and once from
		// after_user_load.
		start_communicate();
		user_manager.get_instance().load_from_server(after_user_load);
	}

	public void after_user_load(string result) {
		// Only saved data replaces the local file; a failure status or an empty reply keeps the
		// player's stored progress.
		json reply = JsonMapper.loads(result);
		if (reply.Dictionary().Count > 0 && !reply.Dictionary().ContainsKey("status")) {
			save_to_file(result);
		}
		load_from_file();
		end_communicate();
	}
}
