/*
 * Reports a press-and-hold movement to the registered callbacks on each frame it lasts, once the
 * pointer has moved beyond a threshold from the press point.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Drag : TouchAction {
	float DRAG_THRESHOLD = 1f;

	List<Action<Vector3, Vector3>> actions;

	public Drag() {	
		actions = new List<Action<Vector3, Vector3>>();	
	}

	public override bool Execute(TouchData data) {
		if (data.state == TouchState.Drag) {
			float distance = (data.position_dragging - data.position_pressed).magnitude;
			// Distance is in Input.mousePosition units, so a move of 0.5 stays silent while a move
			// of 3 fires every callback and returns true.
			if (distance > DRAG_THRESHOLD) {
				foreach (Action<Vector3, Vector3> action in actions) {
					action (data.position_pressed, data.position_dragging);
				}
				return true;
			}
		}
		return false;
	}

	public void register_callback(Action<Vector3, Vector3> action) {
		actions.Add(action);
	}

	public void deregister_callback(Action<Vector3, Vector3> action) {
		actions.Remove(action);
	}
}
