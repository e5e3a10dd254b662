using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Process-wide store of values that widgets bind to by path, plus the observers to tell when a
/// path changes.
/// </summary>
public class PMModelManager
{
	public Dictionary<string, PMElement> elements = new Dictionary<string, PMElement>();
	public Dictionary<string, PMLayout> 	layouts = new Dictionary<string, PMLayout>();
	
	protected Dictionary<string, object> bindable_data = new Dictionary<string, object>();
	protected List<PMObserver> observers = new List<PMObserver>();
	
	private PMModelManager() {}
	
	#region singleton
	protected static PMModelManager instance = null;
	public static PMModelManager get_instance()
	{
		if (instance == null)
		{
			instance = new PMModelManager();
		}
		
		return instance;
	}
	#endregion
	
	/// <summary>
	/// Stores the value under the exact key, then tells every observer which key changed.
	/// </summary>
	public void assign_and_notify_bindable_data(string key, object v)
	{
		assign_to_bindable_data(key, v);
		notify_to_observers(key);	
	}
	
	public void assign_to_bindable_data(string key, object v)
	{
		bindable_data[key] = v;
	}
	
	/// <summary>
	/// Writes through a dotted path. The last segment is a list index if it parses as an integer,
	/// otherwise a public field name on the parent. The parent is resolved first with
	/// get_bindable_data. A key stored whole, dotted or not, is overwritten in place, as
	/// get_bindable_data reads it first; a key without dots is only overwritten when already
	/// present, so this never creates a new top-level key, and it never notifies observers.
	/// </summary>
	public void set_bindable_data(string key, object v)
	{
		string[] split = key.Split('.');
		
		if (split.Length > 1 && !bindable_data.ContainsKey(key))
		{
			string child = split[split.Length - 1];
			
			Debug.Log(key + " " + child);
			
			int index = -1;
			
			string parent_key = key.Substring(0, key.Length - child.Length - 1);
			
			object parent_data = get_bindable_data(parent_key);
			
			if (parent_data != null)
			{
				// Example: for "user.settings.2", the parent is "user.settings" and element 2 of
				// that list is replaced.
				if (int.TryParse(child, out index))
				{
					//List
					System.Collections.IList parent = (System.Collections.IList)parent_data;
					parent[index] = v;
				}
				else
				{	
					System.Reflection.FieldInfo finfo = parent_data.GetType().GetField(child);
					
					if (finfo == null)
					{
						Debug.Log("Warning!!!! field is null");
						return;
					}
					
					Debug.Log("set child " + key + " " + parent_key + " " + v + " " + finfo.Name);
					
					finfo.SetValue(parent_data, v);
				}
			}
			else
			{
				Debug.Log("parent data is NULL" + parent_key);
			}
		}
		else if (bindable_data.ContainsKey(key))
		{
			bindable_data[key] = v;
		}
	}
	
	/// <summary>
	/// An exact key match wins before any dotted lookup. Otherwise the path is resolved one segment
	/// at a time by recursion, e.g. "user.settings.0" reads field settings of "user", then element
	/// 0. Returns null when any step fails.
	/// </summary>
	public object get_bindable_data(string key)
	{	
		if (bindable_data.ContainsKey(key))
		{
			return bindable_data[key];
		}
		
		string[] split = key.Split('.');
		
		if (split.Length > 1)
		{
			string child = split[split.Length - 1];
			int index = -1;
			
			string parent_key = key.Substring(0, key.Length - child.Length - 1);
			
			object parent_data = get_bindable_data(parent_key);
			
			if (parent_data != null)
			{
				if (int.TryParse(child, out index))
				{
					//List
					if (parent_data != null)
					{
						System.Collections.IList parent = (System.Collections.IList)parent_data;
						
						// An index at or past the end yields null instead of throwing.
						if (parent != null && parent.Count > index) 
						{
							return parent[index];
						}
					}
				}
				else
				{
					System.Reflection.FieldInfo finfo = parent_data.GetType().GetField(child);
					
					object ret = null;
					
					if (finfo != null)
					{
						ret = finfo.GetValue(parent_data);
					}
					else
					{
						Debug.Log("Warning!!!! field is null");
					}
					
					return ret;
					
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The observers are copied before the loop, so observers added or removed while notifying
	/// do not change this pass. Null entries are skipped.
	/// </summary>
	public void notify_to_observers(string updated_key = "", bool call_newly_added=true)
	{
		foreach (PMObserver observer in observers.ToArray())
		{
			if (observer != null)
			{
				observer.notify(updated_key);
			}
		}
	}
	
	public void add_observer(PMObserver obj)
	{
		observers.Add(obj);	
	}
	
	public void remove_observer(PMObserver obj)
	{
		observers.Remove(obj);
	}
}
