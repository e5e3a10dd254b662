/*
 * Keeps one shared list of scene objects, the actors, which states register and later look up by
 * name or destroy together. Registration can walk a whole hierarchy depth first, adding each
 * object before its children.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Backbone
{
	public class ActorManager
	{
		public List<GameObject> actors;
		private ActorManager()
		{
			actors = new List<GameObject>();
		}

		static ActorManager instance = null;
		public static ActorManager get_instance()
		{
			if (instance == null)
			{
				instance = new ActorManager();
			}
			return instance;
		}

		/// <summary>
		/// Nothing checks for duplicates, so registering the same object twice lists it twice.
		/// </summary>
		public void add_actor(GameObject current, bool recursive = true)
		{
			actors.Add(current);
			if (recursive)
			{
				foreach (Transform child in current.transform)
				{
					add_actor(child.gameObject, recursive);
				}
			}
		}

		public void remove_actor(GameObject actor)
		{
			// The object and its descendants, which are destroyed with it, are removed from the
			// list before it is destroyed, so get_actor_by_name cannot return any of them afterwards.
			foreach (Transform part in actor.GetComponentsInChildren<Transform>(true))
			{
				// List.Remove deletes only the first occurrence, so an object registered twice
				// still leaves one entry behind.
				actors.Remove(part.gameObject);
			}
			GameObject.Destroy(actor);
		}

		public void clear_actors()
		{
			// Destroy is deferred to the end of the frame, so the objects still exist while the
			// list is cleared. Parents and their listed children are each passed to Destroy.
			for (int i = 0; i < actors.Count; i++)
			{
				GameObject.Destroy(actors[i]);
			}
			actors.Clear();
		}

		public void add_actors_by_name(string root_name)
		{
			GameObject target = GameObject.Find(root_name);
			if (target != null)
			{
				add_actors_recursively(target);
			}
		}

		/// <summary>
		/// Behaves like add_actor with recursive left true.
		/// </summary>
		public void add_actors_recursively(GameObject current)
		{
			actors.Add(current);
			foreach (Transform child in current.transform)
			{
				add_actors_recursively(child.gameObject);
			}
		}

		public GameObject get_actor_by_name(string actor_name)
		{
			// Returns the first match in registration order, or null when no actor has that name.
			return actors.FirstOrDefault(a => a.name == actor_name);
		}
	}
}
