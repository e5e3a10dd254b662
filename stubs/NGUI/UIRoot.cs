// Stand-in for NGUI: UIRoot scaling, UIAnchor pinning, UIPanel clipping data and NGUITools.AddChild.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	void Awake () { Apply(); }
	void Start () { Apply(); }
	void Update () { Apply(); }

	// The UI camera's orthographic size is 1, so a height of h units fills the screen at scale 2/h.
	void Apply ()
	{
		float h = scalingStyle == Scaling.PixelPerfect ? Mathf.Clamp(Screen.height, minimumHeight, maximumHeight) : manualHeight;
		if (h <= 0f) return;
		float s = 2f / h;
		transform.localScale = new Vector3(s, s, s);
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera;
	public Side side = Side.Center;

	void Awake () { Apply(); }
	void Start () { Apply(); }
	void Update () { Apply(); }

	// Keeps the object on the chosen screen point as uiCamera sees it; its own z is kept.
	void Apply ()
	{
		if (uiCamera == null) return;
		float x = 0.5f, y = 0.5f;
		if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) x = 0f;
		if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight) x = 1f;
		if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) y = 1f;
		if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) y = 0f;
		Vector3 p = uiCamera.ScreenToWorldPoint(new Vector3(x * Screen.width, y * Screen.height, 0f));
		transform.position = new Vector3(p.x, p.y, transform.position.z);
	}
}

public class UIDrawCall
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	// Centre (x, y) and size (z, w) of the clip rect in the panel's local space.
	public Vector4 clipRange;
	public Vector2 clipSoftness = new Vector2(40f, 40f);

	float mAlpha = 1f;
	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

public static class NGUITools
{
	public static T AddChild<T> (GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	public static GameObject AddChild (GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}
}
