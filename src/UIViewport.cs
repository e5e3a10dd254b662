using UnityEngine;

/// <summary>
/// Attaching this script to a camera object lets you specify a screen region it should draw into.
/// This is useful when you have a 3D scene that needs to be placed in a specific panel on the screen.
/// Attaching two of these scripts to two cameras lets you create a split-screen layout.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	/// <summary>
	/// Camera whose size and parameters will be used for the top left and bottom right corners of the viewport,
	/// when either of the two corner transforms has not been set yet.
	/// </summary>

	public Camera sourceCamera;

	/// <summary>
	/// Top-left corner of the viewport in screen coordinates.
	/// </summary>

	public Transform topLeft;

	/// <summary>
	/// Bottom-right corner of the viewport in screen coordinates.
	/// </summary>

	public Transform bottomRight;

	/// <summary>
	/// Orthographic camera's used size when the viewport fills the entire screen.
	/// </summary>

	public float fullSize = 1f;

	Camera mCam;

	// Use this for initialization
	void Start ()
	{
		mCam = camera;
		// Corner positions are projected through this camera, so without one the main camera is
		// used.
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	// Update is called once per frame
	void LateUpdate ()
	{
		// Nothing changes until both corners are assigned.
		if (topLeft != null && bottomRight != null)
		{
			Vector3 screenTL = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 screenBR = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen y grows upward, so the bottom-right corner gives the rect's y and top minus
			// bottom its height. On a 1000-pixel screen, y 800 and 200 give y 0.2, height 0.6.
			Rect rect = new Rect(screenTL.x / Screen.width, screenBR.y / Screen.height,
				(screenBR.x - screenTL.x) / Screen.width,
				(screenTL.y - screenBR.y) / Screen.height);

			// Orthographic size scales with the viewport's height fraction, so a half-height
			// viewport uses half of fullSize.
			float orthoSize = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != orthoSize) mCam.orthographicSize = orthoSize;
		}
	}
}
