/*
 * Links states into a chain through next_state and dispatches named events to handlers stored in
 * events.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Backbone
{
	public class ViewState
	{
		protected ViewState next_state;
		public Dictionary<string, Action<string>> events = new Dictionary<string, Action<string>>();

		public ViewState()
		{

		}

		public virtual ViewState execute()
		{
			if (next_state != null)
			{
				return next_state;
			}
			return this;
		}

		public virtual void set_next(ViewState given_state)
		{
			next_state = given_state;
		}

		public virtual ViewState next()
		{
			return next_state;
		}

		public virtual void notify(string event_name)
		{
			if (events.ContainsKey(event_name))
			{
				// Unregistered event names are ignored.
				events[event_name](event_name);
			}
		}

		public virtual void append(ViewState given_state)
		{
			if (next_state != null)
			{
				// Appending walks to the end of the chain: for A to B, appending C gives A, B, C.
				next_state.append(given_state);
			}
			else
			{
				next_state = given_state;
			}
		}
	}
}
