/*
 * Holds the named states, tracks which one is the main state, and keeps a stack of visited route
 * names. navigate activates one state and deactivates all the others, back steps to the previous
 * route, and execute lets the main state hand over to the state its execute returns. init must run
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Backbone
{
	public class StateManager
	{
		public State main_state = null;
		public State popup_state = null;
		public Dictionary<string, State> states;
		Stack<string> history;

		private StateManager() {}
		
		static StateManager instance = null;
		public static StateManager get_instance()
		{
			if (instance == null)
			{
				instance = new StateManager();
			}
			return instance;
		}

		/// <summary>
		/// This must run before add_state or navigate, because the state table and the history are
		/// null until it does.
		/// </summary>
		public void init()
		{
			states = new Dictionary<string, State>();
			history = new Stack<string>();
		}

		public void execute()
		{
			if (main_state != null)  
			{
				// A state that returns another state from execute makes that one the main state,
				// bypassing navigate and the history.
				main_state = main_state.execute(null);
			}
		}

		public void add_state(string name, State state)
		{
			states.Add (name, state);
		}

		public State navigate(string route_name, bool trigger = true)
		{
			// For an unknown route nothing changes, but the current main state still receives
			// "change" when trigger is true.
			if (states.ContainsKey(route_name))
			{
				foreach (string name in states.Keys)
				{
					if (name == route_name)
					{
						states[name].set_active(true);
						main_state = states[name];
						history.Push(route_name);
					}
					else
					{
						states[name].set_active(false);
					}
				}
			}
			
			if (trigger)
				notify ("change");

			// The result is always null; callers read main_state instead.
			return null;
		}

		public string get_previous()
		{
			// Both entries are removed without navigating, and Stack.Pop throws
			// InvalidOperationException when fewer than two remain.
			string current = history.Pop();
			string previous = history.Pop();
			return previous;
		}

		public void back(bool trigger = true)
		{
			if (history.Count > 1)
			{
				// For example, a history of A, B, C with C on top pops C and B, then navigate
				// pushes B again, leaving A, B.
				string current = history.Pop();
				string previous = history.Pop();
				navigate(previous, trigger);
			}
		}

		public void notify(string event_name)
		{
			if (main_state != null)
				main_state.notify (event_name);
		}

		public void notify_all(string event_name)
		{
			foreach (State state in states.Values)
			{
				state.notify (event_name);
			}
		}

		public State get_state(string state_name)
		{
			if (states.ContainsKey(state_name))
			{
				return states[state_name];
			}
			return null;
		}

		public GameObject get_panel(string state_name)
		{
			if (states.ContainsKey(state_name))
			{
				// The as cast yields null when the view's panel is not a GameObject.
				return states[state_name].view.panel as GameObject;
			}
			return null;
		}

		public State goto_next_panel(string current_state_name, string next_state_name, bool use_transition = true)
		{
			State closing = null;

			if (use_transition)
			{
				closing = new StateClosing(current_state_name, next_state_name);
			}
			else
			{
				set_panel_active_status(current_state_name, false);
				// Alpha 1 makes the next panel fully visible immediately, since no transition
				// runs.
				set_panel_active_status(next_state_name, true, 1f, true);

				// Indexing throws KeyNotFoundException for an unregistered name. Both branches
				// push the next name onto the history.
				closing = states[next_state_name];
			}

			history.Push(next_state_name);
			return closing;
		}

		/// <summary>
		/// The default alpha is 0, so activating a panel without passing an alpha leaves its
		/// UIPanel invisible.
		/// </summary>
		public GameObject set_panel_active_status(string panel_name, bool activate, float alpha = 0f, bool set_alpha = true)
		{
			GameObject target_panel = get_panel(panel_name);
			if (target_panel != null)
			{
				target_panel.SetActive (activate);
				UIPanel ui_panel = target_panel.GetComponent<UIPanel>();
				if (ui_panel != null && set_alpha)
				{
					ui_panel.alpha = alpha;
				}
			}
			return target_panel;
		}
	}
}
