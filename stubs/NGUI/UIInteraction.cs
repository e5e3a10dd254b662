// Stand-in for NGUI: buttons, input, checkbox, slider, scroll bar, draggable panels, popup list and Localization.
using UnityEngine;
using System.Collections.Generic;

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
}

public class UIButtonColor : MonoBehaviour { }

public class UIButtonScale : MonoBehaviour { }

public class UIButtonOffset : MonoBehaviour { }

public class UIButtonSound : MonoBehaviour { }

public class UIInput : MonoBehaviour
{
	public UILabel label;

	string mText = "";
	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; if (label != null) label.text = mText; }
	}

	// Typed text replaces the content and is submitted to this object's OnSubmit receivers.
	public void Submit (string value)
	{
		text = value;
		gameObject.SendMessage("OnSubmit", mText, SendMessageOptions.DontRequireReceiver);
	}
}

public class UICheckbox : MonoBehaviour
{
	public UISprite checkSprite;

	bool mChecked = true;
	public bool isChecked
	{
		get { return mChecked; }
		set { if (value != mChecked) Set(value, true); }
	}

	void Start () { Set(mChecked, false); }

	void OnClick () { if (enabled) isChecked = !isChecked; }

	void Set (bool state, bool notify)
	{
		mChecked = state;
		if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
		if (notify) gameObject.SendMessage("OnActivate", state, SendMessageOptions.DontRequireReceiver);
	}
}

public class UISlider : MonoBehaviour
{
	// A unit-size child scaled to the slider's width and centred on it; the thumb rides its fill edge.
	public Transform foreground;
	public Transform thumb;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	float mValue = 1f;
	public float sliderValue
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); UpdateVisuals(); }
	}

	void Start ()
	{
		if (thumb != null)
		{
			UIEventListener listener = UIEventListener.Get(thumb.gameObject);
			listener.onPress += delegate(GameObject go, bool pressed) { if (pressed) SetFromPointer(); };
			listener.onDrag += delegate(GameObject go, Vector2 delta) { SetFromPointer(); };
		}
		UpdateVisuals();
	}

	void OnPress (bool pressed) { if (pressed) SetFromPointer(); }

	void OnDrag (Vector2 delta) { SetFromPointer(); }

	void SetFromPointer ()
	{
		if (!enabled || foreground == null || UICamera.currentCamera == null) return;
		Vector3 local = foreground.InverseTransformPoint(UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition));
		float v = Mathf.Clamp01(local.x + 0.5f);
		if (v == mValue) return;
		sliderValue = v;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
	}

	void UpdateVisuals ()
	{
		if (foreground == null) return;
		UISprite sprite = foreground.GetComponent<UISprite>();
		if (sprite != null) sprite.fillAmount = mValue;
		if (thumb != null)
		{
			Vector3 edge = foreground.TransformPoint(new Vector3(mValue - 0.5f, 0f, 0f));
			thumb.position = new Vector3(edge.x, edge.y, thumb.position.z);
		}
	}
}

public class UIScrollBar : MonoBehaviour
{
	public enum Direction { Horizontal, Vertical }

	public UISprite foreground;
	public UISprite background;
	public Direction direction = Direction.Horizontal;
}

public class UIDraggablePanel : MonoBehaviour
{
	// Axes the contents move along, e.g. (0,1,0) for a vertical list.
	public Vector3 scale = new Vector3(1f, 1f, 0f);
	public float momentumAmount = 35f;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;

	// Moves the panel by a pointer delta in screen pixels, and its clip rect back by the same amount
	// so the clip stays over the same screen area.
	public void Drag (Vector2 delta)
	{
		Camera cam = UICamera.currentCamera;
		if (!enabled || cam == null) return;
		float k = 2f * cam.orthographicSize / Screen.height;
		float wx = delta.x * k * scale.x, wy = delta.y * k * scale.y;
		Vector3 own = transform.lossyScale;
		Vector3 up = transform.parent != null ? transform.parent.lossyScale : Vector3.one;
		transform.localPosition += new Vector3(wx / up.x, wy / up.y, 0f);
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 r = panel.clipRange;
			r.x -= wx / own.x;
			r.y -= wy / own.y;
			panel.clipRange = r;
		}
	}
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void Start () { if (draggablePanel == null) draggablePanel = FindPanel(); }

	void OnDrag (Vector2 delta)
	{
		if (draggablePanel == null) draggablePanel = FindPanel();
		if (enabled && draggablePanel != null) draggablePanel.Drag(delta);
	}

	UIDraggablePanel FindPanel ()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			UIDraggablePanel panel = t.GetComponent<UIDraggablePanel>();
			if (panel != null) return panel;
		}
		return null;
	}
}

// A click opens the list under the popup's box, a label and box per item; a click on an item picks it and
// closes the list.
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public UILabel textLabel;

	GameObject mChild;
	string mSelection;
	// A new selection is shown on textLabel and sent to the receiver's functionName.
	public string selection
	{
		get { return mSelection; }
		set
		{
			if (mSelection == value) return;
			mSelection = value;
			if (textLabel != null) textLabel.text = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mSelection, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick ()
	{
		if (mChild != null) { Close(); return; }
		Vector3 size = GetComponent<BoxCollider>().size;
		mChild = new GameObject("Drop-down List");
		mChild.transform.parent = transform;
		mChild.transform.localPosition = Vector3.zero;
		for (int i = 0; i < items.Count; i++)
		{
			string item = items[i];
			GameObject row = new GameObject(item);
			row.transform.parent = mChild.transform;
			row.transform.localPosition = new Vector3(0f, -(i + 1) * size.y, 0f);
			row.AddComponent<UILabel>().text = item;
			row.AddComponent<BoxCollider>().size = size;
			UIEventListener.Get(row).onClick = delegate { selection = item; Close(); };
		}
	}

	void Close ()
	{
		Destroy(mChild);
		mChild = null;
	}
}

public class Localization : MonoBehaviour
{
	public static Localization instance;

	public TextAsset[] languages;

	string mLanguage;
	// The chosen language's name, the first language until one is chosen; a change is reported on the console.
	public string currentLanguage
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage) && languages != null && languages.Length > 0 && languages[0] != null)
				return languages[0].name;
			return mLanguage;
		}
		set
		{
			if (value == currentLanguage) return;
			mLanguage = value;
			Host.Report("[language] " + value);
		}
	}

	void Awake () { instance = this; }
}
