/*
 * Backs a data object whose public fields mirror a JSON resource. fetch requests urlRoot through
 * CommunicatorAsync, after a login POST when login_required asks for one. The callback parses the
 * reply, copies values into matching fields by reflection, then renders every registered view. The
 * constructor records each public field's name and FieldInfo so attributes can later be read by
 * name, as typed values or as strings.
 */
using UnityEngine;
using System.Collections.Generic;
using simple_json;
using System;
using System.Reflection;

namespace Backbone
{
	public class Model
	{
		public string urlRoot = string.Empty;
		/// <summary>
		/// Built from application.endpoint once per instance, when the model is constructed.
		/// </summary>
		public string login_url = application.endpoint + "api/login/";
		
		public List<View> observers = new List<View>();
		public List<string> attributes = new List<string>();
		public Dictionary<string, FieldInfo> attribute_info = new Dictionary<string, FieldInfo>();

		public Model()
		{
			// This runs in the base constructor but reflects on the runtime type, so public fields
			// declared in subclasses are recorded too.
			initialize_attributes ();
		}

		public string url()
		{
			return urlRoot;
		}

		public void fetch()
		{
			if (CommunicatorAsync.login_required())
			{
				login_and_fetch();
			}
			else
			{
				fetch_only();
			}
		}

		public void login_and_fetch()
		{
			Dictionary<string, string> post_data = new Dictionary<string, string>();
			post_data["username"] = "YOUR_USERNAME";
			post_data["password"] = "YOUR_PASSWORD";
			CommunicatorAsync.post (login_url, post_data, after_login_callback); 
		}

		public void after_login_callback(string text)
		{
			Debug.Log (text);
			fetch_only ();
		}

		public void fetch_only()
		{
			CommunicatorAsync.get (this.url (), fetch_callback);
		}

		public void fetch_callback(string text)
		{
			Debug.Log(text);
			json json = JsonMapper.loads(text);
			// Fields are filled by reflection from the parsed JSON, and "changed" is then raised.
			JsonFill.fill(this, json);
			trigger("changed");
		}
		
		public void add_observer(View observer)
		{
			observers.Add (observer);
		}

		public void trigger(string event_name)
		{
			foreach (View observer in observers)
			{
				// Each view's model is overwritten before rendering, so a view shared by several
				// models shows whichever one triggered last.
				observer.model = this;
				observer.render(event_name);
			}
		}
		
		protected void initialize_attributes()
		{
			Type this_class = this.GetType();
			// GetFields returns only public fields, including urlRoot, login_url and the
			// bookkeeping lists themselves.
			foreach (FieldInfo field in this_class.GetFields())
			{
				attributes.Add(field.Name);
				attribute_info.Add(field.Name, field);
			}
		}

		public T get_attribute<T>(string attr_name)
		{
			Type this_class = this.GetType();
			// GetField returns null for an unknown name, and the unboxing cast needs the exact
			// field type: get_attribute<long> on an int field throws InvalidCastException.
			return (T)this_class.GetField(attr_name).GetValue(this);
		}

		public string get_attribute_as_string(string attr_name)
		{
			FieldInfo info = attribute_info[attr_name];
			// Only int, float, bool and string fields are converted; other types give an empty
			// string, and an unknown name throws KeyNotFoundException.
			if (info.FieldType.Name == "Int32")
			{
				return ((int)info.GetValue(this)).ToString();
			}
			else if (info.FieldType.Name == "Single")
			{
				// ToString uses the current culture, so 2.5 can appear as "2,5".
				return ((float)info.GetValue(this)).ToString();
			}
			else if (info.FieldType.Name == "Boolean")
			{
				return ((bool)info.GetValue(this)).ToString();
			}
			else if (info.FieldType.Name == "String")
			{
				return ((string)info.GetValue(this));
			}
			return string.Empty;
		}
	}
}
