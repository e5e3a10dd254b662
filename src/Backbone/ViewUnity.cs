using UnityEngine;

namespace Backbone
{
	/// <summary>
	/// View whose panel is a scene object; showing the view activates the object.
	/// </summary>
	public class ViewUnity : View
	{
		public ViewUnity(GameObject panel)
		{
			this.panel = panel;
		}

		public override void set_active(bool active)
		{
			GameObject panel_object = panel as GameObject;
			if (panel_object != null)
			{
				panel_object.SetActive(active);
			}
		}
	}
}
