/*
 * Demo component that registers a Flick and a Drag with the shared TouchSystem and drives it from
 * Update. It shows the latest flick direction and drag vectors on screen and draws the drag as a
 * red gizmo line.
 */
using UnityEngine;

public class TouchSystemUsage : MonoBehaviour {

	Vector3 drag_vector;
	Vector3 drag_start_vector;
	Vector3 drag_end_vector;

	string flick_state = "This is state";
	string drag_state = "This is state";

	Flick flick;
	Drag drag;


	void Start() {
		flick_initialize();
		drag_initialize();
	}

	void Update() {
		TouchSystem.Instance().Execute();
	}

	// The touch system outlives this component, so its actions are taken back.
	void OnDestroy() {
		TouchSystem.Instance().RemoveAction(flick);
		TouchSystem.Instance().RemoveAction(drag);
	}

	void OnGUI() {
		GUILayout.Label(flick_state);
		GUILayout.Label(drag_state);
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.red;

		// A fixed reference line from the origin to (1,1,1).
		Gizmos.DrawLine(Vector3.zero, Vector3.one);
		Gizmos.DrawLine(drag_start_vector, drag_end_vector);
	}

	void flick_initialize() {		
		flick = new Flick();
		flick.register_callback(flick_callback);
		TouchSystem.Instance().AddAction (flick);
	}
	
	/// <summary>
	/// Shows the enum name, for example Left.
	/// </summary>
	void flick_callback(Flick.FlickDirection direction, Vector3 start, Vector3 end) {
		flick_state = direction.ToString ();
	}


	void drag_initialize() {
		drag = new Drag();
		drag.register_callback(drag_callback);
		TouchSystem.Instance().AddAction (drag);
	}
	
	/// <summary>
	/// Screen points are turned into world points 10 units in front of the main camera, while
	/// drag_vector stays in screen units.
	/// </summary>
	void drag_callback(Vector3 start, Vector3 end) {
		drag_vector = end - start;
		drag_start_vector = Camera.mainCamera.ScreenToWorldPoint(new Vector3(start.x, start.y, 10f));
		drag_end_vector = Camera.mainCamera.ScreenToWorldPoint(new Vector3(end.x, end.y, 10f));

		drag_state = drag_vector.ToString() + "\n" + drag_start_vector.ToString() + "\n" + drag_end_vector.ToString();
	}
}
