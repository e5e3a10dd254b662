using UnityEngine;

namespace Backbone
{
	/// <summary>
	/// Transition between two panels: the next panel fades in while the current one fades out, then the
	/// next state is initialised and returned.
	/// </summary>
	public class StateClosing : State
	{
		string current_state_name;
		string next_state_name;
		float elapsed = 0f;
		public float duration = 0.3f;

		public StateClosing(string current_state_name, string next_state_name)
		{
			this.current_state_name = current_state_name;
			this.next_state_name = next_state_name;
		}

		public override State execute(object data)
		{
			StateManager manager = StateManager.get_instance();
			elapsed += Time.deltaTime;
			float t = Mathf.Clamp01(elapsed / duration);
			manager.set_panel_active_status(next_state_name, true, t);
			if (t < 1f)
			{
				manager.set_panel_active_status(current_state_name, true, 1f - t);
				return this;
			}
			manager.set_panel_active_status(current_state_name, false);
			State next = manager.get_state(next_state_name);
			next.init();
			return next;
		}
	}
}
