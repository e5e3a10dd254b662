/*
 * State whose default action gets the model manager and then navigates to a fixed state name.
 */
using Backbone;

using UnityEngine;

public class pm_review_prompt : StateIdle
{
	public pm_review_prompt(string state_name) : base(state_name) 
	{
	}
	
	public void on_default()
	{
		PMModelManager pmm = PMModelManager.get_instance();
		
		navigate("<next_state_name>");
	}
}
