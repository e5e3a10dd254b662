/*
 * Idle state whose on_default fetches the model manager, then navigates to "<next_state_name>".
 */
using UnityEngine;
#pragma warning disable 0414
#pragma warning disable 0162


public class pm_show_user : StateIdle {

	public pm_show_user(string state_name) : base(state_name) {}

	public void on_default() {
		PMModelManager model_manager = PMModelManager.get_instance();

		navigate ("<next_state_name>");
	}
}
