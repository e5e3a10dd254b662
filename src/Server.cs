/*
 * Per-type singleton client that sends get, add, update and custom operations for records of type
 * T, and keeps the last reply. Each request builds string post data, sets an operation key,
 * records its fill flag and completion action, and posts through user_manager with the username
 * added, to a path ending in T's type name. The matching callback stores the raw reply, optionally
 * parses it into result_objects with running indexes, and then runs the stored action.
 */
using System;
using System.Collections.Generic;
using simple_json;

public class Server<T> where T : PMBindable
{
	/// <summary>
	/// Set once by get_instance to typeof(T); its Name forms the last path segment.
	/// </summary>
	public Type storage_type;
	public List<T> result_objects;
	public string result_string = string.Empty;
	/// <summary>
	/// Shared by all calls. A second request issued before the first reply arrives replaces this
	/// flag, and one of the same operation also replaces the pending callback.
	/// </summary>
	private bool fill_enabled;
	
	public Action get_final;
	public Action add_final;
	public Action update_final;
	public Action other_final;
	
	private Server() { }
	
	#region singleton
	protected static Server<T> instance = null;
	
	public List<T> objects()
	{
		return result_objects;
	}
	
	/// <summary>
	/// A non-null query dictionary is used as is, so the caller's own dictionary gains operation
	/// and username keys. Returns whatever user_manager.post returns.
	/// </summary>
	public bool get(Dictionary<string, string> query, Action callback, bool fill=true)
	{
		fill_enabled = fill;
		get_final = callback;
		
		Dictionary<string, string> post_data;
		
		if (query != null)
		{
			post_data = query;
		}
		else
		{
			post_data = new Dictionary<string, string>();
		}
		
		post_data["operation"] = "get";
		
		return post(post_data, new Action<string>(get_callback));
	}
	
	public virtual void get_callback(string result)
	{
		fill(result);
		
		if (get_final != null)
		{
			get_final();
		}
	}
	
	public bool add(T instance, Action callback, bool fill=true)
	{
		fill_enabled = fill;
		add_final = callback;
		
		json j = JsonFill.instance_to_json(instance);
		Dictionary<string, string> post_data = JsonFill.json_to_post_data(j);
		
		post_data["operation"] = "add";
		
		return post(post_data, new Action<string>(add_callback));
	}
	
	public virtual void add_callback(string result) 
	{
		fill(result);
		
		if (add_final != null)
		{
			add_final();
		}
	}
	
	public bool update(T instance, Action callback, bool fill=true)
	{
		fill_enabled = fill;
		update_final = callback;
		
		json j = JsonFill.instance_to_json(instance);
		Dictionary<string, string> post_data = JsonFill.json_to_post_data(j);
		
		post_data["operation"] = "update";
		
		return post(post_data, new Action<string>(update_callback));
	}
	
	public virtual void update_callback(string result)
	{		
		fill(result);
		
		if (update_final != null)
		{
			update_final();
		}
	}
	
	/// <summary>
	/// A null instance sends no record fields, only operation and username.
	/// </summary>
	public bool other(string operation, T instance, Action callback, bool fill=true)
	{
		Dictionary<string, string> post_data;
		
		if (instance != null)
		{
			json j = JsonFill.instance_to_json(instance);
			post_data = JsonFill.json_to_post_data(j);
		}
		else
		{
			post_data = new Dictionary<string, string>();
		}
		
		return other_dict(operation, post_data, callback, fill);
	}
	
	/// <summary>
	/// Treats query the same way as get; the operation string is sent exactly as given.
	/// </summary>
	public bool other_dict(string operation, Dictionary<string, string> query, Action callback, bool fill=true)
	{
		fill_enabled = fill;
		other_final = callback;
		
		Dictionary<string, string> post_data;
		
		if (query != null)
		{
			post_data = query;
		}
		else
		{
			post_data = new Dictionary<string, string>();
		}
		
		post_data["operation"] = operation;
		
		return post(post_data, new Action<string>(other_callback));
	}
	
	public virtual void other_callback(string result) 
	{
		fill(result);
		
		if (other_final != null)
		{
			other_final();
		}
	}
	
	/// <summary>
	/// With fill set, the reply is parsed as a JSON list of T and each item gets its position as
	/// index, so three items get 0, 1 and 2. With fill off, result_objects keeps the previous list
	/// while result_string still changes.
	/// </summary>
	private void fill(string result)
	{
		result_string = result;
		
		if (fill_enabled)
		{
			result_objects = JsonFill.create<List<T>>(result);
			
			int i = 0;
			
			foreach (T o in result_objects)
			{
				o.index = i;
				i++;
			}
		}
	}
	
	private bool post(Dictionary<string, string> post_data, Action<string> callback)
	{
		// Overwrites any username key already present in the data.
		post_data["username"] = user_manager.get_instance().get_username ();
		
		// For a T named Item, the path is server_component_name followed by /Item/.
		return user_manager.get_instance().post(application.server_component_name + "/" + storage_type.Name + "/", post_data, callback);
	}
	
	public static Server<T> get_instance()
	{
		if (instance == null)
		{
			instance = new Server<T>();
			instance.storage_type = typeof(T);
		}
		
		return instance;
	}
	#endregion
}
