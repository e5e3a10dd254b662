// Stand-in for NGUI: UICamera hit-tests BoxColliders under the pointer and sends OnPress/OnClick/OnDrag; UIEventListener.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	// Set by a click; UIInput reads its typed text through Type.
	public static GameObject selectedObject;
	// The camera of the last UICamera that ran, for components that convert the pointer.
	public static Camera currentCamera;

	// Pointer travel in pixels beyond which a release is a drag, not a click.
	const float clickThreshold = 4f;

	Camera mCam;
	GameObject mPressed;
	Vector3 mLastPos;
	float mTravel;

	// Host side: the selected UIInput takes the typed text and sends OnSubmit.
	public static bool Type (string text)
	{
		if (selectedObject == null) return false;
		UIInput input = selectedObject.GetComponent<UIInput>();
		if (input == null) return false;
		input.Submit(text);
		return true;
	}

	void Update ()
	{
		if (mCam == null) mCam = GetComponent<Camera>();
		if (mCam == null) return;
		currentCamera = mCam;
		Vector3 pos = Input.mousePosition;

		if (Input.GetMouseButtonDown(0))
		{
			mPressed = Raycast(pos);
			mLastPos = pos;
			mTravel = 0f;
			if (mPressed != null) mPressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}
		else if (mPressed != null && pos != mLastPos)
		{
			Vector2 delta = new Vector2(pos.x - mLastPos.x, pos.y - mLastPos.y);
			mTravel += delta.magnitude;
			mLastPos = pos;
			mPressed.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}

		if (Input.GetMouseButtonUp(0))
		{
			GameObject pressed = mPressed;
			mPressed = null;
			if (pressed == null) return;
			pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (mTravel <= clickThreshold && Raycast(pos) == pressed)
			{
				selectedObject = pressed;
				pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	// The enabled BoxCollider of an active object under the screen point, nearest (smallest z) first and
	// the smaller box on a tie, skipping what a clipping panel above it cuts away.
	GameObject Raycast (Vector3 screen)
	{
		Vector3 p = mCam.ScreenToWorldPoint(screen);
		GameObject best = null;
		float bestZ = float.MaxValue, bestArea = 0f;
		foreach (GameObject go in Host.AllObjects())
		{
			if (!go.activeInHierarchy) continue;
			BoxCollider box = go.GetComponent<BoxCollider>();
			if (box == null || !box.enabled) continue;
			Bounds b = box.bounds;
			if (p.x < b.min.x || p.x > b.max.x || p.y < b.min.y || p.y > b.max.y) continue;
			float z = b.center.z, area = b.size.x * b.size.y;
			if (z > bestZ + 1e-5f || (z > bestZ - 1e-5f && area >= bestArea) || IsClipped(go.transform, p)) continue;
			best = go;
			bestZ = z;
			bestArea = area;
		}
		return best;
	}

	static bool IsClipped (Transform t, Vector3 world)
	{
		for (; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel == null || panel.clipping == UIDrawCall.Clipping.None) continue;
			Vector3 local = t.InverseTransformPoint(world);
			Vector4 r = panel.clipRange;
			if (Mathf.Abs(local.x - r.x) > r.z * 0.5f || Mathf.Abs(local.y - r.y) > r.w * 0.5f) return true;
		}
		return false;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate (GameObject go);
	public delegate void BoolDelegate (GameObject go, bool state);
	public delegate void VectorDelegate (GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	void OnClick () { if (onClick != null) onClick(gameObject); }
	void OnPress (bool pressed) { if (onPress != null) onPress(gameObject, pressed); }
	void OnDrag (Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	public static UIEventListener Get (GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
