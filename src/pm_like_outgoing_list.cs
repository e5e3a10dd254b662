/*
 * State whose execute defers unchanged to the base and whose default action navigates to a fixed
 * state name.
 */
using Backbone;
using UnityEngine;

public class pm_like_outgoing_list : StateIdle
{
	public pm_like_outgoing_list(string state_name) : base(state_name) 
	{
	}
	
	public override State execute(object data)
	{
		return base.execute(data);
	}
	
	public void on_default()
	{
		PMModelManager pmm = PMModelManager.get_instance();
		
		navigate("<next_state_name>");
	}
}
