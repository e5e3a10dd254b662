/*
 * Recognizes quick swipes on release and sorts them into one of four directions. TouchSystem
 * passes a TouchData to Execute each frame. A release that is short and long enough is normalized
 * and matched by angle in detectFlick. The result goes to the registered callbacks and, when a
 * main state exists, is wrapped in a FlickInfo and handed to that state's notify.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Flick : TouchAction {

	public enum FlickDirection {
		Default,
		Right,
		Left,
		Up,
		Down
	};

	List<Action<FlickDirection, Vector3, Vector3>> actions;
	Vector3 right = new Vector3(1.0f, 0.0f, 0.0f);
	Vector3 left  = new Vector3(-1.0f, 0.0f, 0.0f);
	Vector3 up  = new Vector3(0.0f, 1.0f, 0.0f);
	Vector3 down  = new Vector3(0.0f, -1.0f, 0.0f);
	
	/// <summary>
	/// Each direction cone spans 40 degrees on either side of its axis, which leaves 10-degree gaps
	/// around the diagonals.
	/// </summary>
	float FLICK_THRESHOLD_ANGLE = 40f;
	float FLICK_THRESHOLD_DURATION = 0.2f;
	float FLICK_THRESHOLD_DISTANCE = 1f;
	
	public Flick() {	
		actions = new List<Action<FlickDirection, Vector3, Vector3>>();	
	}
	
	public override bool Execute(TouchData data) {
		if (data.state == TouchState.Release) {
			float distance = (data.position_released - data.position_pressed).magnitude;
			// Fires only for releases under 0.2 seconds that moved more than 1 unit, so a
			// 0.5-second release is ignored whatever its length.
			if (data.duration_time < FLICK_THRESHOLD_DURATION && distance > FLICK_THRESHOLD_DISTANCE) {
				Vector3 swipe_direction = (data.position_released - data.position_pressed).normalized;
				FlickDirection direction = detectFlick(swipe_direction);			
				if(direction != FlickDirection.Default) {
					foreach (Action<FlickDirection, Vector3, Vector3> action in actions) {
						action(direction, data.position_pressed, data.position_released);
					}
					if (Backbone.StateManager.get_instance().main_state != null) {
						FlickInfo info = new FlickInfo(direction, data.position_pressed, data.position_released);
						Backbone.StateManager.get_instance().main_state.notify(info);
					}
				}
				// Returns true even when the angle matched no direction, so TouchSystem still logs
				// the release.
				return true;
			}
		}
		return false;
	}

	FlickDirection detectFlick(Vector3 swipe_direction) {		
		// Axes are tested in the order right, left, up, down; a swipe at 45 degrees is 45 degrees
		// from both right and up, so it returns Default.
		if (Vector3.Angle(right, swipe_direction) < FLICK_THRESHOLD_ANGLE ) {		
			return FlickDirection.Right;
		}
		else if (Vector3.Angle(left, swipe_direction) < FLICK_THRESHOLD_ANGLE ) {
			return FlickDirection.Left;
		}
		else if (Vector3.Angle(up, swipe_direction) < FLICK_THRESHOLD_ANGLE ) {
			return FlickDirection.Up;
		}
		else if (Vector3.Angle(down, swipe_direction) < FLICK_THRESHOLD_ANGLE ) {
			return FlickDirection.Down;
		}
		return FlickDirection.Default;
	}
	
	public void register_callback(Action<FlickDirection, Vector3, Vector3> action) {
		actions.Add(action);
	}
	
	public void deregister_callback(Action<FlickDirection, Vector3, Vector3> action) {
		actions.Remove(action);
	}

	public class FlickInfo {
		public Flick.FlickDirection direction;
		public Vector3 start;
		public Vector3 end;

		public FlickInfo(Flick.FlickDirection _direction, Vector3 _start, Vector3 _end) {
			direction = _direction;
			start = _start;
			end = _end;
		}
	}
}
