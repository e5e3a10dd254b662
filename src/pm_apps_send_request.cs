/*
 * State whose default action gets the model manager and navigates to a fixed state name.
 */
using Backbone;

public class pm_apps_send_request : StateIdle
{
	public pm_apps_send_request(string state_name) : base(state_name) 
	{
	}
	
	public void on_default()
	{
		PMModelManager pmm = PMModelManager.get_instance();
		
		navigate("<next_state_name>");
	}
}
