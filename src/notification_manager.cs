/*
 * Shared object that exchanges notification data with the server through user_manager posts. Every
 * request carries an operation and the current username. get and get_notification parse the reply
 * and pass it on, while add and update send an item turned into post fields. set_active_item
 * publishes the chosen entry to the view model and then starts its read handling.
 */
using UnityEngine;
using System.Collections.Generic;
using simple_json;
using System;

public class notification_manager
{
	static notification_manager instance = null;
	
	/// <summary>
	/// Holds the callback from the latest get; get_received calls it when a reply arrives.
	/// </summary>
	private Action<object> get_action;

	public void get<T>(Action<object> get_action) where T : BoxBase
	{
		this.get_action = get_action;
		var post_data = new Dictionary<string, string>();
		post_data["operation"] = "get";
		post_data["username"] = user_manager.get_instance().get_username();
		user_manager.get_instance().post("notification/", post_data, new Action<string> (get_received<T>));
	}
	
	void get_received <T>(string result) where T : BoxBase
	{
		// Each parsed item is evaluated and numbered by its position, so the third item gets index
		// 2.
		var loaded_list = JsonFill.create<List<T>>(result);
		int index = 0;
		foreach (T item in loaded_list) {
			item.evaluate();
			item.index = index;
			index++;
		}
		get_action(loaded_list);
	}

	private Notification notification;
	private BoxBase active_item;
	public void get_notification ()
	{
		var post_data = new Dictionary<string, string>();
		post_data["operation"] = "get";
		post_data["username"] = user_manager.get_instance().get_username();
		user_manager.get_instance().post("notification/", post_data, get_notification_received);
	}
	
	void get_notification_received (string result)
	{
		notification = JsonFill.create<Notification>(result);
		// Must run before update_view, which publishes combined_box.
		notification.update_combined_box();
		Debug.Log(notification.broadcast_box.Count);
		Debug.Log(notification.message_box.Count);
		notification.update_view();
	}

	public void set_active_item (BoxBase item)
	{
		active_item = item;
		var manager = PMModelManager.get_instance();
		manager.assign_to_bindable_data("notification.active_item", active_item);
		manager.notify_to_observers("notification.active_item", true);
		// Runs after observers are notified; for a MessageBox it sends the read update.
		item.on_read();

	}

	public void add <T>(string url, Action<string> add_action, T item)
	{
		// Item fields become post fields, and the two lines below overwrite any fields named
		// operation or username.
		var post_data = JsonFill.instance_to_json(item).PostData();
		post_data["operation"] = "add";
		post_data["username"] = user_manager.get_instance().get_username();
		user_manager.get_instance().post(url, post_data, add_action);
	}


	public void update <T>(string url, Action<string> update_action, T updated_item)
	{
		var post_data = JsonFill.instance_to_json(updated_item).PostData();
		// Same flow as add; only the operation value differs.
		post_data["operation"] = "update";
		post_data["username"] = user_manager.get_instance().get_username();
		user_manager.get_instance().post(url, post_data, update_action);
	}


	//Singleton
	public static notification_manager get_instance ()
	{
		// Created on first request and reused by every later caller.
		if (instance == null) {
			instance = new notification_manager();
		}
		return instance;
	}
	
}
