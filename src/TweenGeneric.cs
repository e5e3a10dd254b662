using UnityEngine;

/// <summary>
/// Runs a float from `from` to `to` with the tweener's timing and easing, and hands every value to
/// on_update_callback (the score counting up on the result popup).
/// </summary>
public class TweenGeneric : UITweener
{
	public float from;
	public float to;
	public System.Action<float> on_update_callback;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float value = from + (to - from) * factor;
		if (on_update_callback != null)
		{
			on_update_callback(value);
		}
	}
}
