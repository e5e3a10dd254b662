/*
 * A single shared TouchSystem turns the Fire1 button and the mouse position into a press, drag,
 * release or idle state each frame. It then offers a fresh TouchData to every registered action in
 * order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public enum TouchState {
	None,
	Press,
	Drag,
	Release
}



public class TouchSystem {
	public Vector3 mouseStart;
	public Vector3 mouseEnd;
	public Vector3 mouseDrag;
	public float timeStart;
	public float timeEnd;
	public float distance;
	public float duration = 1f;
	public TouchState state;
	public int elapsed_time;

	protected List<TouchAction> actions;

	private TouchSystem() {
		actions = new List<TouchAction>();
	}

	private static TouchSystem instance = null;
	public static TouchSystem Instance() {
		instance = instance ?? new TouchSystem ();
		return instance;
	}

	public bool logging;
	public List<TouchData> logs;
	
	public void Execute() {
		// A 0.016-second frame gives 16, because the cast truncates.
		elapsed_time = (int)(Time.deltaTime * 1000f);
		if (Input.GetButtonDown("Fire1")) {
			mouseStart = Input.mousePosition;
			timeStart = Time.time;
			state = TouchState.Press;
		}
		else if (Input.GetButtonUp("Fire1")) {
			mouseEnd = Input.mousePosition;
			timeEnd = Time.time;
			duration = timeEnd - timeStart;
			state = TouchState.Release;
		}
		else {
			// Frames between button down and button up turn Press into Drag; after a Release, the
			// next quiet frame goes back to None.
			if (state == TouchState.Press || state == TouchState.Drag) {
				state = TouchState.Drag;
			} else {
				state = TouchState.None;
			}
			mouseDrag = Input.mousePosition;
		}
		foreach (TouchAction action in actions) {
			// Each action gets its own TouchData, so changes one action makes cannot reach the
			// next.
			TouchData data = new TouchData(mouseStart, mouseEnd, mouseDrag, duration, state, elapsed_time);
			if (action.Execute(data) && logging) {
				logs.Add(data);
			}
		}
	}
	
	public void AddAction(TouchAction action) {
		// Duplicates are ignored, so adding the same action twice still runs it only once per
		// frame.
		if (!actions.Contains(action)) {
			actions.Add(action);
		}
	}
	
	public void RemoveAction(TouchAction action) {
		if (actions.Contains(action)) {
			actions.Remove(action);
		}
	}
}
