using UnityEngine;
using Backbone;

/// <summary>
/// Put on elements with a command, navigation or popup; a click sends it to the main state.
/// </summary>
public class StateChangeUnity : MonoBehaviour
{
	public string NavigateState = string.Empty;
	public string PopupState = string.Empty;
	public string CommandString = string.Empty;
	public bool active = true;

	void OnClick()
	{
		State main_state = StateManager.get_instance().main_state;
		if (!active || main_state == null) return;

		if (!string.IsNullOrEmpty(CommandString))
		{
			main_state.notify("command " + CommandString);
		}
		if (!string.IsNullOrEmpty(NavigateState))
		{
			main_state.notify("navigate " + NavigateState);
		}
		if (!string.IsNullOrEmpty(PopupState))
		{
			main_state.notify("popup " + PopupState);
		}
	}
}
