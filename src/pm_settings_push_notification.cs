/*
 * Idle state whose on_default gets the model manager and then navigates to the state named
 * "<next_state_name>".
 */
using UnityEngine;
#pragma warning disable 0414
#pragma warning disable 0162


public class pm_settings_push_notification : StateIdle {

	public pm_settings_push_notification(string state_name) : base(state_name) {}

	public void on_default() {
		PMModelManager model_manager = PMModelManager.get_instance();

		navigate ("<next_state_name>");
	}
}
