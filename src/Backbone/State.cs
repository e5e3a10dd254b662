/*
 * Serves as the base for screens driven by StateManager. Its actor helpers forward to the shared
 * ActorManager, init gathers actors and colours the main camera, and cleanup clears them again.
 */
using UnityEngine;

namespace Backbone
{
	public class State
	{
		public bool dirty;
		public View view;
		protected DataManager dm;
		protected PMModelManager pmm;
		
		public Color background_color = application.default_background;

		public State()
		{
			dm = DataManager.get_instance ();
			pmm = PMModelManager.get_instance();
		}

		public virtual void init() 
		{
			// The colour step is skipped when no camera is tagged MainCamera.
			update_actors ();
			if (Camera.main != null)
			{
				Camera.main.backgroundColor = background_color;
			}
		}
		public virtual void cleanup() 
		{
			// This empties the shared ActorManager, destroying actors added by any state, not only
			// this one.
			clear_actors ();
		}
		public virtual State execute (object data) 		
		{
			// Returning this keeps the state current, because StateManager.execute stores whatever
			// comes back.
			return this;
		}
		public virtual void notify (object data) 		{}
		
		public virtual void set_active(bool flag)
		{
			if (view != null)
			{
				view.set_active(flag);
			}
		}
		
		public void set_dirty(bool flag = true)
		{
			dirty = flag;
		}
		
		public virtual void update_actors() {}
		
		public void remove_actor(GameObject actor)
		{
			ActorManager.get_instance().remove_actor(actor);
		}
		
		public void clear_actors()
		{
			ActorManager.get_instance().clear_actors();
		}
		
		public void add_actors_by_name(string root_name)
		{
			// GameObject.Find sees only active objects, so an inactive root adds nothing.
			GameObject target = GameObject.Find(root_name);
			if (target != null)
			{
				ActorManager.get_instance().add_actor(target, true);
			}
		}
		
		public void add_actor(GameObject current, bool recursive = true)
		{
			ActorManager.get_instance().add_actor(current, recursive);
		}
		
		public GameObject get_actor_by_name(string actor_name)
		{
			return ActorManager.get_instance().get_actor_by_name(actor_name);
		}
	}
}
