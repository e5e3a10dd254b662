/*
 * Notification list state. It plays looping music and asks notification_manager for notifications
 * after base initialization. On selection it marks the chosen item active and opens the message
 * view state.
 */
using Backbone;

using UnityEngine;

public class pm_notification_list : StateIdle
{
	public pm_notification_list(string state_name) : base(state_name)
	{
		music_asset_path = "Sounds/music/relax_05_CST_ARO_pure_luxury_L1";
		music_loop = true;
	}
	
	public override State execute(object data)	
	{
	 	return base.execute(data);
	}
	
	public override void init()
	{
		base.init ();
		notification_manager.get_instance().get_notification();
	}
		
	public void on_selected(string pmm_path)
	{
		// The path is resolved with get_bindable_data; a missing value, or one that is not a
		// BoxBase, reaches set_active_item as null.
		BoxBase item = pmm.get_bindable_data(pmm_path) as BoxBase;
		notification_manager.get_instance().set_active_item(item);

		navigate("pm_notification_show_message");
	}
}
