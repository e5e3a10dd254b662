/*
 * Thank-you state that republishes the user record on init and, on OK, clears the stored feedback
 * message and returns to the default state.
 */
using Backbone;

public class pm_feedback_thankyou : StateIdle {
	
	public pm_feedback_thankyou(string state_name) : base(state_name) 
	{
		music_asset_path = application.default_music_path;
	}
	
	public override void init ()
	{
		base.init ();
		
		DataManager dm = DataManager.get_instance();
		PMModelManager pmm = PMModelManager.get_instance();
		
		pmm.assign_to_bindable_data("user", dm.user);
		pmm.notify_to_observers("user.feedback_message", true);
	}
	
	public void on_ok()
	{
		DataManager dm = DataManager.get_instance();
		PMModelManager pmm = PMModelManager.get_instance();
		
		// Clearing the message here means the feedback screen starts empty the next time it binds
		// user.
		dm.user.feedback_message = string.Empty;
		
		navigate(application.default_state);
	}
}
