/*
 * Base touch handler whose Execute returns false; overrides return true when they act on the data.
 */
using UnityEngine;

public class TouchAction {

	public string action_name = string.Empty;

	public TouchAction() {
		
	}

	public virtual bool Execute(TouchData data) {
		return false;
	}
}
