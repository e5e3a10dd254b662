// Stand-in for NGUI: widgets (sprite, label, texture) that hold what the game sets; atlas and font are blank (no art here).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = new Color(1f, 1f, 1f, 1f);
	public int depth;
	public Pivot pivot = Pivot.Center;

	public float alpha
	{
		get { return color.a; }
		set { color = new Color(color.r, color.g, color.b, Mathf.Clamp01(value)); }
	}

	// The blank atlas and fonts have no pixel size to give.
	public virtual void MakePixelPerfect () { }
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

	public UIAtlas atlas;
	public string spriteName = "";
	public FillDirection fillDirection = FillDirection.Radial360;
	public float fillAmount = 1f;

	Type mType = Type.Simple;
	public virtual Type type { get { return mType; } set { mType = value; } }
}

public class UISlicedSprite : UISprite { }

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public UIFont font;
	public int lineWidth;
	public int maxLineCount;
	public Effect effectStyle = Effect.None;
	public Color effectColor = new Color(0f, 0f, 0f, 1f);

	string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Shader shader;

	// A texture's own size in pixels becomes the widget's scale.
	public override void MakePixelPerfect ()
	{
		if (mainTexture != null && mainTexture.width > 0 && mainTexture.height > 0)
			transform.localScale = new Vector3(mainTexture.width, mainTexture.height, 1f);
	}
}

public class UIAtlas : MonoBehaviour { }

public class UIFont : MonoBehaviour { }
