// Stand-in for NGUI: UITweener and its position, scale, rotation, alpha and colour tweens, run frame by frame.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }
	public delegate void OnFinished (UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public OnFinished onFinished;

	float mTime;

	// Once ends at exactly 1, disables itself and calls onFinished; Loop restarts; PingPong goes back and forth.
	void Update ()
	{
		mTime += Time.deltaTime;
		float t = mTime - delay;
		if (t < 0f) return;
		float f = duration > 0f ? t / duration : 1f;
		if (style == Style.Once)
		{
			if (f >= 1f)
			{
				OnUpdate(1f, true);
				enabled = false;
				if (onFinished != null) onFinished(this);
				return;
			}
		}
		else if (style == Style.Loop) f = f % 1f;
		else
		{
			f = f % 2f;
			if (f > 1f) f = 2f - f;
		}
		OnUpdate(Ease(f), false);
	}

	float Ease (float f)
	{
		switch (method)
		{
		// The curves here are polynomial (squared for EaseIn, inverted square for EaseOut,
		// smoothstep for EaseInOut), unlike NGUI, whose UITweener shapes these three methods with
		// sine curves.
		case Method.EaseIn: return f * f;
		case Method.EaseOut: return 1f - (1f - f) * (1f - f);
		case Method.EaseInOut: return f * f * (3f - 2f * f);
		}
		return f;
	}

	protected abstract void OnUpdate (float factor, bool isFinished);

	// Always a new tweener, so one that is finishing can be destroyed while the next one starts.
	public static T Add<T> (GameObject go, float duration) where T : UITweener
	{
		T tween = go.AddComponent<T>();
		tween.duration = duration;
		return tween;
	}

	// The object's tweener of that kind (added if missing), restarted.
	protected static T Begin<T> (GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.mTime = 0f;
		tween.duration = duration;
		tween.enabled = true;
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		Vector3 v = from + (to - from) * factor;
		if (worldSpace) transform.position = v;
		else transform.localPosition = v;
	}

	public static TweenPosition Begin (GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.worldSpace = worldSpace;
		tween.from = worldSpace ? go.transform.position : go.transform.localPosition;
		tween.to = pos;
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		transform.localScale = from + (to - from) * factor;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(from + (to - from) * factor);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		SetAlpha(gameObject, from + (to - from) * factor);
	}

	static void SetAlpha (GameObject go, float a)
	{
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null) { widget.alpha = a; return; }
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel != null) panel.alpha = a;
	}

	public static TweenAlpha Begin (GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		UIWidget widget = go.GetComponent<UIWidget>();
		UIPanel panel = go.GetComponent<UIPanel>();
		tween.from = widget != null ? widget.alpha : panel != null ? panel.alpha : 1f;
		tween.to = alpha;
		return tween;
	}
}

public class TweenColor : UITweener
{
	public Color from = new Color(1f, 1f, 1f, 1f);
	public Color to = new Color(1f, 1f, 1f, 1f);

	protected override void OnUpdate (float factor, bool isFinished)
	{
		// Only a UIWidget on this same object is tinted, and nothing happens without one, unlike
		// NGUI's TweenColor, which can also tint a renderer's material or a light.
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.color = from + (to - from) * factor;
	}
}
