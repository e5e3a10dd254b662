/*
 * Holds a user's profile, counters and settings as bindable data, taking the username from
 * user_manager at construction. init fills the settings and then the quit entry, and publishes
 * each through the model manager under "user.settings" and "user.quit" so bound observers can
 * update. to_json_string serializes the whole object through JsonFill.
 */
using Backbone;
using simple_json;
using System.Collections.Generic;
using System.Linq;

public class PMUser : PMBindable {
	public string username = string.Empty;
	public string nickname = "{{default_nick_name}}";
	public string profile_text = string.Empty;
	public string profile_image_url = string.Empty;
	public string feedback_message = string.Empty;
	public bool reviewed = false;
	public bool can_like = false;
	public int like_incoming_count = 0;
	public int like_outgoing_count = 0;
	
	public int gem_amount = 0;
	
	public List<PMSetting> settings;
	
	public PMQuit quit;

	public PMUser() {
		username = user_manager.get_instance().get_username();
	}
	
	public string to_json_string() {
		return JsonFill.instance_to_json_string(this);
	}
	
	public virtual void init() {
		init_settings();
		init_quit();
	}
	
	/// <summary>
	/// Music is added only when no setting has that name, and its index is the count before the
	/// add, so a loaded list of 2 settings gets music at index 2, which is the position it is
	/// appended at.
	/// </summary>
	public virtual void init_settings() {
		if (settings == null) {
			settings = new List<PMSetting>();
		}
		
		// init music
		PMSetting music_setting = settings.FirstOrDefault(s => s.name == "music");
		if (music_setting == null) {
			settings.Add(new PMSetting("music", true, "icon_sound_on", "icon_sound_off", settings.Count, "update_music"));
		}
		
		PMModelManager model_manager = PMModelManager.get_instance();
		model_manager.assign_and_notify_bindable_data("user.settings", this.settings);
	}
	
	public virtual void init_quit() {
		// Unlike the settings, quit is always replaced with a new PMQuit, discarding any value
		// that was already present.
		quit = new PMQuit();
		
		PMModelManager model_manager = PMModelManager.get_instance();
		model_manager.assign_and_notify_bindable_data("user.quit", this.quit);
	}

}
