using UnityEngine;

/// <summary>
/// Always reports Tiled, whatever type the sliced sprite base holds.
/// </summary>
[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite
{
	//Constructor
	public UITiledSprite() {}

	//Change to report as a Tiled sprite no matter what
	public override UISprite.Type type { get { return UISprite.Type.Tiled; } }
}
