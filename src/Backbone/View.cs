/*
 * Renders by passing the panel and model to an optional renderer delegate; the event name given to
 * render is unused.
 */
using UnityEngine;
using System;

namespace Backbone
{
	public class View
	{
		public Model model;
		public object panel;
		public Action<object, Model> renderer;

		public View()
		{
		}

		public virtual void render(string class_string)
		{
			if (renderer != null)
			{
				renderer (this.panel, this.model);
			}
		}

		public virtual void set_active(bool active)
		{
			
		}
	}
}
