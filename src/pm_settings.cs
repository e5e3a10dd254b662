/*
 * Settings state. A toggle flips a PMSetting found by its model path, sends its command through
 * notify, and republishes user.settings to observers.
 */
using Backbone;

using UnityEngine;

public class pm_settings : StateIdle
{
	public pm_settings(string state_name) : base(state_name) 
	{
		music_asset_path = application.default_music_path;
		music_loop = true;
	}
	
	public void on_setting_toggle(string pmm_path)
	{
		DataManager dm = DataManager.get_instance();
		PMModelManager pmm = PMModelManager.get_instance();
		
		// A path that resolves to null or to another type leaves setting null, and the next line
		// throws.
		PMSetting setting = pmm.get_bindable_data(pmm_path) as PMSetting;
		setting.enabled = !setting.enabled;
		
		notify("command " + setting.command);
		
		// Stores and notifies in one call, so views bound under user.settings refresh with the new
		// value.
		pmm.assign_and_notify_bindable_data("user.settings", dm.user.settings);
	}
}
