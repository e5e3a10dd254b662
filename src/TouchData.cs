/*
 * Per-frame snapshot handed to each action. position_released and duration_time keep the values
 * from the last release, even while pressing or dragging. elapsed_time is the frame length in
 * milliseconds.
 */
using UnityEngine;

public class TouchData {
	public Vector3 position_pressed;
	public Vector3 position_released;
	public Vector3 position_dragging;
	public float duration_time;
	public TouchState state;
	public int elapsed_time;


	public TouchData(Vector3 position_pressed, Vector3 position_released, Vector3 position_dragging, float duration_time, TouchState state, int elapsed_time) {
		this.position_pressed = position_pressed;
		this.position_released = position_released;
		this.position_dragging = position_dragging;
		this.duration_time = duration_time;
		this.state = state;
		this.elapsed_time = elapsed_time;
	}
}
