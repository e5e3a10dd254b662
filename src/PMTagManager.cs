/*
 * Process-wide registry, created lazily by get_instance, that maps a string tag to a GameObject
 * and a PMComponent registered together by add_tag. Registering an existing tag replaces both
 * entries. Lookups for an unknown tag return null rather than throwing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PMTagManager
{
	public Dictionary<string, GameObject> tagged_objects;
	public Dictionary<string, PMComponent> tagged_components;
	
	private PMTagManager()
	{
		tagged_objects = new Dictionary<string, GameObject>();
		tagged_components = new Dictionary<string, PMComponent>();
	}
	
	#region singleton
	protected static PMTagManager instance = null;
	public static PMTagManager get_instance()
	{
		if (instance == null)
		{
			instance = new PMTagManager();
		}
		
		return instance;
	}
	#endregion
	
	public void clear()
	{
		tagged_objects.Clear();
	}
	
	public void add_tag(string tag, GameObject tagged_object, PMComponent component)
	{
		tagged_objects[tag] = tagged_object;
		tagged_components[tag] = component;
	}
	
	public GameObject get_tag(string tag)
	{
		if (tagged_objects.ContainsKey(tag))
		{
			return tagged_objects[tag];
		}
		
		return null;
	}
	
	public PMComponent get_tag_component(string tag)
	{
		if (tagged_components.ContainsKey(tag))
		{
			return tagged_components[tag];
		}
		
		return null;
	}
}
